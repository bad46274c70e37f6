using UnityEngine;
using System.Collections;


/// <summary>
/// Downloads an image from url when the object starts and shows it on this object's UITexture,
/// optionally sized pixel-perfect. The downloaded texture is destroyed together with the component.
/// </summary>
[RequireComponent(typeof(UITexture))]
public class DownloadTexture : MonoBehaviour {
    public string url = "http://www.yourwebsite.com/logo.png";
    public bool pixelPerfect = true;

	IEnumerator  Start ()
	{
        WWW www = new WWW(url);
        // The coroutine waits here until the download finishes.
        yield return www;
        mTex = www.texture;

        if (mTex != null) {
            UITexture tex = GetComponent<UITexture>();
            tex.mainTexture = mTex;
            if (pixelPerfect) tex.MakePixelPerfect();
        }
        www.Dispose();
	}

    private void OnDestroy() {
        // Textures created at runtime are not freed with the object, so this one is destroyed
        // here.
        if (mTex != null) Object.Destroy(mTex);
    }

    private Texture2D mTex;
}
