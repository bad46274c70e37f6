using UnityEngine;

/// <summary>
/// Simple script that will apply the specified width and height, taking its Animation into consideration.
/// </summary>

[ExecuteInEditMode]
public class AnimatedWidget : MonoBehaviour
{
	public float width = 1f;
	public float height = 1f;

	UIWidget mWidget;

	void OnEnable()
	{
		mWidget = GetComponent<UIWidget>();
		LateUpdate();
	}

	void LateUpdate()
	{
		if (mWidget != null)
		{
			// Animated floats are rounded, since widget sizes are ints.
			mWidget.width = Mathf.RoundToInt(width);
			mWidget.height = Mathf.RoundToInt(height);
		}
	}
}
