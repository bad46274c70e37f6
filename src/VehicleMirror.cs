/*
 * Renders a mirror's child camera by hand while the mirror is on screen, at most once every
 * UpdateRate frames and only when the main camera faces the mirror; on low quality the mirror
 * object is switched off.
 */
using UnityEngine;

public class VehicleMirror : MonoBehaviour
{
	public int UpdateRate = 1;
	public int CameraStartSeed = 1;
	
	private bool _initialized = false;
	private int _nextFrame;
	private bool _visible = false;
	
	private Camera _camera;
	private Transform _transf;
	
	void Start()
	{
		_camera = GetComponentInChildren<Camera>();
		_camera.enabled = false;
		_transf = transform;
	}
	
	void Update()
	{
		if(_visible == false)
			return;
		
		if(LocalPlayer.Instance().GameQuality == Quality.eLow)
		{
			gameObject.SetActive(false);
			return;
		}

		// The schedule starts only on a frame count divisible by CameraStartSeed; with seed 3, a
		// mirror that becomes visible at frame 10 starts its schedule at frame 12.
		if(_initialized == false && Time.frameCount % CameraStartSeed == 0)
		{
			_initialized = true;
			_nextFrame = Time.frameCount + UpdateRate;
		}
		
		if(Time.frameCount == _nextFrame)
		{
			if(Vector3.Angle(_transf.up, Camera.main.transform.forward) > 110.0f)
			{	
				_camera.Render();
			}
			
			_nextFrame = Time.frameCount + UpdateRate;
		}
	}
	
	void OnBecameVisible()
	{
		_visible = true;
		_initialized = false;
	}
	
	void OnBecameInvisible()
	{
		_visible = false;
	}
}
