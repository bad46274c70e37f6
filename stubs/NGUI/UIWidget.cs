// Stand-in for the NGUI UI library (UIWidget): a centred rectangle with colour and size, kept as data.
using UnityEngine;

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	/// <summary>
	/// The widget is centred on its transform, so its centre is the transform's position.
	/// </summary>
	public Vector3 worldCenter
	{
		get { return transform.TransformPoint(Vector3.zero); }
	}

	/// <summary>
	/// Bottom-left, top-left, top-right and bottom-right corners in world space.
	/// </summary>
	public Vector3[] worldCorners
	{
		get
		{
			float x = width * 0.5f;
			float y = height * 0.5f;
			Transform t = transform;
			return new Vector3[]
			{
				t.TransformPoint(new Vector3(-x, -y, 0f)),
				t.TransformPoint(new Vector3(-x, y, 0f)),
				t.TransformPoint(new Vector3(x, y, 0f)),
				t.TransformPoint(new Vector3(x, -y, 0f)),
			};
		}
	}
}
