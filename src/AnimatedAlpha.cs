using UnityEngine;

/// <summary>
/// Simple script that will apply the specified alpha, taking its Animation into consideration.
/// </summary>

[ExecuteInEditMode]
public class AnimatedAlpha : MonoBehaviour
{
	[Range(0f, 1f)]
	public float alpha = 1f;

	UIWidget mWidget;
	UIPanel mPanel;

	void OnEnable()
	{
		mWidget = GetComponent<UIWidget>();
		mPanel = GetComponent<UIPanel>();
		// Applied at once, so the value shows before the first LateUpdate, also in edit mode.
		LateUpdate();
	}

	/// <summary>
	/// Runs after animation each frame, so the animated field overrides the widget and panel.
	/// </summary>
	void LateUpdate()
	{
		if (mWidget != null) mWidget.alpha = alpha;
		if (mPanel != null) mPanel.alpha = alpha;
	}
}
