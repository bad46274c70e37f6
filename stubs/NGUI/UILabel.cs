// Stand-in for the NGUI UI library (UILabel): a label's text kept as data, optionally printed when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : UIWidget
{
	/// <summary>
	/// When on, every label prints "[path] text" whenever its text changes, so a run shows what the
	/// screen says.
	/// </summary>
	public static bool PrintChanges = false;

	public int fontSize = 16;

	private string _text = "";

	public string text
	{
		get { return _text; }
		set
		{
			string newText = value ?? "";
			if (newText == _text)
			{
				return;
			}
			_text = newText;
			if (PrintChanges)
			{
				System.Console.WriteLine("[" + PathOf(transform) + "] " + _text);
			}
		}
	}

	internal static string PathOf(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent)
		{
			path = p.name + "/" + path;
		}
		return path;
	}

	/// <summary>
	/// Returns the target of the [url=...] link under the world position, or null. With no font to
	/// measure, the visible characters of each line are spread evenly over the label's width and
	/// the lines evenly over its height.
	/// </summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		Vector3 local = transform.InverseTransformPoint(worldPos);
		float fx = local.x / width + 0.5f;
		float fy = 0.5f - local.y / height;
		if (fx < 0f || fx >= 1f || fy < 0f || fy >= 1f || string.IsNullOrEmpty(_text))
		{
			return null;
		}

		// Each visible character with the link it belongs to, line by line.
		List<List<string>> lines = new List<List<string>>();
		List<string> line = new List<string>();
		lines.Add(line);
		string url = null;
		int i = 0;
		while (i < _text.Length)
		{
			char c = _text[i];
			int close = c == '[' ? _text.IndexOf(']', i) : -1;
			if (close > i)
			{
				string tag = _text.Substring(i + 1, close - i - 1);
				if (tag.StartsWith("url="))
				{
					url = tag.Substring(4);
					i = close + 1;
					continue;
				}
				if (tag == "/url")
				{
					url = null;
					i = close + 1;
					continue;
				}
				if (IsStyleTag(tag))
				{
					i = close + 1;
					continue;
				}
			}
			if (c == '\n')
			{
				line = new List<string>();
				lines.Add(line);
			}
			else
			{
				line.Add(url);
			}
			i++;
		}

		List<string> hitLine = lines[(int)(fy * lines.Count)];
		if (hitLine.Count == 0)
		{
			return null;
		}
		return hitLine[(int)(fx * hitLine.Count)];
	}

	private static bool IsStyleTag(string tag)
	{
		string name = tag.StartsWith("/") ? tag.Substring(1) : tag;
		switch (name)
		{
			case "-":
			case "b":
			case "i":
			case "u":
			case "s":
			case "c":
			case "sub":
			case "sup":
				return true;
		}
		if (tag.Length != 6 && tag.Length != 8)
		{
			return false;
		}
		foreach (char h in tag)
		{
			if (!System.Uri.IsHexDigit(h))
			{
				return false;
			}
		}
		return true;
	}
}
