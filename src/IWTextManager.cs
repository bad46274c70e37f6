/*
 * Renders text into a material's texture, one request at a time. RenderText loads the shared label
 * and camera and defers the capture to the end of the frame. DoRenderText then renders into a
 * temporary 256 by 64 target, copies it into a texture and assigns the material to the renderer.
 */
using UnityEngine;
using System.Collections;

public class IWTextManager : MonoBehaviour {

	public Camera TextCamera;
	public UILabel TextLabel;
	
	private static IWTextManager _instance;
	public static IWTextManager Instance { get { return _instance; } }
	
	/// <summary>
	/// Callers check IsBusy first, because a second request would overwrite the shared label before
	/// the pending capture.
	/// </summary>
	private bool _busy;
	
	void Awake()
	{
		_instance = this;
	}
	
	public bool IsBusy()
	{
		return _busy;
	}
	
	public void RenderText(string text, int size, Color backColor, Material mat, Renderer r)
	{
		TextLabel.text = text;
		TextLabel.fontSize = size;
		TextCamera.backgroundColor = backColor;
		
		// indicate busy state
		_busy = true;
		
		StartCoroutine(_RenderText(mat, r));
	}
	
	
	IEnumerator _RenderText(Material mat, Renderer r)
	{
		yield return new WaitForEndOfFrame();
		DoRenderText(mat, r);
		
		_busy = false;
		
		yield break;
	}

	private void DoRenderText(Material mat, Renderer r)
	{
		RenderTexture rt = RenderTexture.GetTemporary(256, 64, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 1);
		TextCamera.targetTexture = rt;
		TextCamera.Render();
		
		RenderTexture.active = rt;
		// An existing Texture2D on the material is reused, so repeated renders overwrite it.
		// ReadPixels reads from RenderTexture.active, which is why rt is made active first.
		Texture2D ast2D = mat.mainTexture as Texture2D;
		
		if (ast2D == null)
			ast2D = new Texture2D(256, 64, TextureFormat.ARGB32, false);
		
		ast2D.ReadPixels(new Rect(0, 0, 256, 64), 0, 0);
		ast2D.Apply();
		
		RenderTexture.active = null;
		TextCamera.targetTexture = null;
		RenderTexture.ReleaseTemporary(rt);
		
		mat.mainTexture = ast2D;
		r.material = mat;
		_busy = false;
	}
}
