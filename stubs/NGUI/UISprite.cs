// Stand-in for the NGUI UI library (UISprite): the atlas sprite's name and fill, kept as data.
using UnityEngine;

public class UISprite : UIWidget
{
	public string spriteName;

	private float _fillAmount = 1f;

	public float fillAmount
	{
		get { return _fillAmount; }
		set { _fillAmount = Mathf.Clamp01(value); }
	}
}
