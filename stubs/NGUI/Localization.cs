// Stand-in for the NGUI UI library (Localization): the languages named in the "Localization" CSV resource and the chosen one.
using UnityEngine;

public static class Localization
{
	private static bool _loaded;
	private static string[] _languages;
	private static string _language;

	/// <summary>
	/// The languages of the CSV's header line after the KEY column, or null when the resource is
	/// missing.
	/// </summary>
	public static string[] knownLanguages
	{
		get
		{
			Load();
			return _languages;
		}
	}

	/// <summary>
	/// The chosen language, kept in PlayerPrefs under "Language"; English at first.
	/// </summary>
	public static string language
	{
		get
		{
			if (string.IsNullOrEmpty(_language))
			{
				_language = PlayerPrefs.GetString("Language", "English");
			}
			return _language;
		}
		set
		{
			if (language != value)
			{
				_language = value;
				PlayerPrefs.SetString("Language", value);
			}
		}
	}

	private static void Load()
	{
		if (_loaded)
		{
			return;
		}
		_loaded = true;
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset == null || string.IsNullOrEmpty(asset.text))
		{
			return;
		}
		string header = asset.text.Split('\n')[0].TrimEnd('\r');
		string[] columns = header.Split(',');
		if (columns.Length < 2)
		{
			return;
		}
		_languages = new string[columns.Length - 1];
		for (int i = 1; i < columns.Length; i++)
		{
			_languages[i - 1] = columns[i].Trim();
		}
	}
}
