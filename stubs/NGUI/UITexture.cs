// Stand-in for the NGUI UI library (UITexture): a widget showing a texture, kept as data.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;

	/// <summary>
	/// Sizes the widget to its texture on screen; nothing is laid out here.
	/// </summary>
	public void MakePixelPerfect()
	{
	}
}
