using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class IWText : IWAsset
{
	[SerializeField, HideInInspector]
	public string Text = "IWText";
	[SerializeField, HideInInspector]
	public int FontSize = 24;
	[SerializeField, HideInInspector]
	public Color BackColor;
	[SerializeField, HideInInspector]
	public float Scale = 1f;
	public Material BaseMaterial;
	
	private bool _update = false;
	private Material _mat;
	public Material Mat { get { return _mat; } }
	
	private Vector3 _scale;
	
	/// <summary>
	/// The starting scale is captured once, so repeated DeSerializeCustom calls scale from it and
	/// do not compound.
	/// </summary>
	void Awake()
	{
		_scale = Transf.localScale;
	}
	
	void OnDestroy()
	{
		// The material and the texture the text was rendered into are this object's own.
		if (_mat != null)
		{
			DestroyImmediate(_mat.mainTexture);
			DestroyImmediate(_mat);
		}
	}
	
	/// <summary>
	/// The layout must match SerializeCustom: text, font size, [r,g,b,a], scale.
	/// </summary>
	public override void DeSerializeCustom(object custom)
	{
		IList clist = custom as IList;
		// text, font size, color, scale
		Text = clist[0] as string;
		FontSize = Convert.ToInt32(clist[1]);
		IList colI = clist[2] as IList;
		BackColor.r = (float)Convert.ToDouble(colI[0]);
		BackColor.g = (float)Convert.ToDouble(colI[1]);
		BackColor.b = (float)Convert.ToDouble(colI[2]);
		BackColor.a = (float)Convert.ToDouble(colI[3]);
		Scale = (float)Convert.ToDouble(clist[3]);
		
		// set accordingly
		Transf.localScale = _scale * Scale;
		
		_update = true;
	}
	
	public override object SerializeCustom()
	{
		return new List<object>() { Text, FontSize, new List<float>() { BackColor.r, BackColor.g, BackColor.b, BackColor.a }, Scale };
	}
	
	protected void Update()
	{
		if (_update)
			UpdateText();
	}
	
	private void UpdateText()
	{
		if (!_update)
			return;
			
		if (IWTextManager.Instance == null)
			return;
		
		if (BaseMaterial == null)
			return;
			
		IWTextManager im = IWTextManager.Instance;
		
		// The manager renders one text at a time. While it is busy, _update stays set and this
		// retries next frame.
		if (im.IsBusy())
			return;
		
		_update = false;
			
		// Each text gets its own material instance, created once and reused on later renders,
		// with its own texture: the base material's is not drawn over.
		if (_mat == null)
		{
			_mat = new Material(BaseMaterial);
			_mat.mainTexture = null;
		}
		
		im.RenderText(Text, FontSize, BackColor, _mat, GetComponent<Renderer>());
	}
}
