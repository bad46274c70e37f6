using UnityEngine;

/// <summary>
/// Simple script that will assign the specified color, taking its Animation into consideration.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(UIWidget))]
public class AnimatedColor : MonoBehaviour
{
    public Color color = Color.white;

    UIWidget mWidget;

    void OnEnable()
    {
        mWidget = GetComponent<UIWidget>();
        LateUpdate();
    }

    void LateUpdate()
    {
		// No null check; RequireComponent keeps a UIWidget on this object.
		mWidget.color = color;
    }
}
