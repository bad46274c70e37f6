using UnityEngine;

/// <summary>
/// 从NGUI里直接复制过来的Script~
/// </summary>
public class OpenURLOnClick : MonoBehaviour
{
    void OnClick()
    {
        UILabel lbl = GetComponent<UILabel>();
        if (lbl != null)
        {
            // Since the labels are expected to use dynamic fonts, we can use this functionality
            string url = lbl.GetUrlAtPosition(UICamera.lastWorldPosition);
            // Empty or missing url means the click landed off any link, so nothing opens.
            if (!string.IsNullOrEmpty(url)) Application.OpenURL(url);
        }
    }
}
