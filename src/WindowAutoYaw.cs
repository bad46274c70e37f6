/*
 * Yaws the object by its horizontal screen position: viewport x 0 gives -yawAmount, 0.5 gives none
 * and 1 gives +yawAmount.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Window Auto-Yaw")]
public class WindowAutoYaw : MonoBehaviour
{
    public int updateOrder = 0;
    public Camera uiCamera;
    public float yawAmount = 20f;

    Transform mTrans;

    void OnDisable()
    {
        // Restores the rotation using the transform stored in OnEnable.
        mTrans.localRotation = Quaternion.identity;
    }

    void OnEnable()
    {
        if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        mTrans = transform;
    }

    void Update()
    {
        if (uiCamera != null)
        {
            Vector3 pos = uiCamera.WorldToViewportPoint(mTrans.position);
            mTrans.localRotation = Quaternion.Euler(0f, (pos.x * 2f - 1f) * yawAmount, 0f);
        }
    }
}
