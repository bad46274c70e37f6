// Stand-in for the NGUI UI library (NGUIText): colours written as and read from RRGGBB hex text.
using UnityEngine;

public static class NGUIText
{
	/// <summary>
	/// The colour as six hex digits, RRGGBB; alpha is left out.
	/// </summary>
	public static string EncodeColor(Color c)
	{
		return ToByte(c.r).ToString("X2") + ToByte(c.g).ToString("X2") + ToByte(c.b).ToString("X2");
	}

	/// <summary>
	/// Reads six hex digits RRGGBB starting at offset; alpha is 1.
	/// </summary>
	public static Color ParseColor(string text, int offset)
	{
		int r = System.Convert.ToInt32(text.Substring(offset, 2), 16);
		int g = System.Convert.ToInt32(text.Substring(offset + 2, 2), 16);
		int b = System.Convert.ToInt32(text.Substring(offset + 4, 2), 16);
		return new Color(r / 255f, g / 255f, b / 255f, 1f);
	}

	private static int ToByte(float channel)
	{
		return System.Math.Max(0, System.Math.Min(255, Mathf.RoundToInt(channel * 255f)));
	}
}
