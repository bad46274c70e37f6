// Stand-in for the NGUI UI library (UIPanel): a panel's alpha and clip region, kept as data.
using UnityEngine;

public class UIPanel : UIRect
{
	/// <summary>
	/// Clip rectangle in the panel's local space: centre x, y and size z (width), w (height).
	/// A zero size means the panel does not clip.
	/// </summary>
	public Vector4 baseClipRegion;

	private float _alpha = 1f;

	public override float alpha
	{
		get { return _alpha; }
		set { _alpha = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// Anchors are not laid out by the stand-in, so there is nothing to recompute.
	/// </summary>
	public void UpdateAnchors()
	{
	}

	/// <summary>
	/// True when the widget's rectangle overlaps the panel's clip region, or the panel does not clip.
	/// </summary>
	public bool IsVisible(UIWidget w)
	{
		if (baseClipRegion.z <= 0f || baseClipRegion.w <= 0f)
		{
			return true;
		}
		float minX = float.MaxValue;
		float minY = float.MaxValue;
		float maxX = float.MinValue;
		float maxY = float.MinValue;
		foreach (Vector3 corner in w.worldCorners)
		{
			Vector3 p = transform.InverseTransformPoint(corner);
			minX = Mathf.Min(minX, p.x);
			minY = Mathf.Min(minY, p.y);
			maxX = Mathf.Max(maxX, p.x);
			maxY = Mathf.Max(maxY, p.y);
		}
		float halfW = baseClipRegion.z * 0.5f;
		float halfH = baseClipRegion.w * 0.5f;
		return maxX >= baseClipRegion.x - halfW && minX <= baseClipRegion.x + halfW &&
			maxY >= baseClipRegion.y - halfH && minY <= baseClipRegion.y + halfH;
	}
}
