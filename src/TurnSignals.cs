/*
 * Blinks the left and right signal materials by ramping their _Intensity up and down in
 * FixedUpdate, plays a sound at each peak and reports each state change through an optional
 * callback. SetDirLights starts blinking, and the signals switch off by themselves once steering
 * has swung away and come back.
 */
using UnityEngine;

public class TurnSignals : MonoBehaviour	
{
	[HideInInspector]
	public CarController		_controller;
	
	public Material				DirLeftMat;	
	public Material				DirRightMat;	
	public float				InitialIntensity = 0.01f;
	public AudioClip			BlinkAudio;
	private float				startValue;
	private float				intensityValue;
	private bool				_left;
	private bool				_right;
	/// <summary>
	/// True while waiting to ramp up, false while holding at the peak or ramping down.
	/// </summary>
	private bool				_onphase;
	private float 				_turnStart;
	private bool				_autooff;
	private float				_phaseTime;
	private bool				_phaseEventDone;
	private SSTools.CallbackArg _phaseCallback;	

	public bool	Left
	{
		get { return _left; }
	}

	public bool Right
	{
		get { return _right; }
	}

	void Awake()
	{
		_controller = GetComponent( typeof( CarController ) ) as CarController;
		startValue = intensityValue = InitialIntensity;
		DirLeftMat.SetFloat("_Intensity", startValue);
		DirRightMat.SetFloat("_Intensity", startValue);
	}
	
	public void	SetSignalsCallback(SSTools.CallbackArg phaseOnCallback)
	{
		_phaseCallback = phaseOnCallback;
	}

	public void Initialize(Material matL, Material matR)
	{
		DirLeftMat = matL;
		DirRightMat = matR;
		DirLeftMat.SetFloat("_Intensity", intensityValue);
		DirRightMat.SetFloat("_Intensity", intensityValue);
	}
	
	public void SetDirLights(bool left, bool right)
	{
		_left = left;
		_right = right;
		// Steering at activation is the reference for the automatic switch-off, which arms anew.
		_turnStart = _controller.steerInput;
		_autooff = false;
		_phaseTime = Time.time;
		
		DirLeftMat.SetFloat("_Intensity", InitialIntensity);
		DirRightMat.SetFloat("_Intensity", InitialIntensity);

		// Callback arguments are left, right, and whether the light has just reached its peak.
		if (_phaseCallback != null) _phaseCallback(new object[] { _left, _right, false });
	}
	
	void FixedUpdate()
	{
		if (!_left && !_right) return;

		if (_onphase == true)
		{
			if (_phaseTime < Time.time)
			{
				// At 5 per second, the ramp from startValue to startValue + 1 takes about 0.2
				// seconds. A full cycle is ramp up, 0.2 seconds at the peak, ramp down and a
				// 0.2-second pause.
				if (intensityValue < startValue + 1)
				{
					intensityValue += Time.deltaTime * 5;
					if (DirLeftMat != null && _left) DirLeftMat.SetFloat("_Intensity",intensityValue);
					if (DirRightMat != null && _right) DirRightMat.SetFloat("_Intensity",intensityValue);
				}
				else
				{
					_onphase = false;
					_phaseTime = Time.time + 0.2f;
					
					if (_phaseCallback != null) _phaseCallback(new object[] { _left, _right, true });
					_phaseEventDone = false;
					NGUITools.PlaySound(BlinkAudio, 0.3f);
				}
			}
		}
		else
		{
			if (_phaseTime < Time.time)
			{
				// The off event fires once, when the peak hold ends.
				if (_phaseEventDone == false)
				{
					_phaseEventDone = true;
					if (_phaseCallback != null) _phaseCallback(new object[] { _left, _right, false });
				}
				if (intensityValue > startValue)
				{
					intensityValue -= Time.deltaTime * 5;
					if (DirLeftMat != null && _left) DirLeftMat.SetFloat("_Intensity",intensityValue);
					if (DirRightMat != null && _right) DirRightMat.SetFloat("_Intensity",intensityValue);
				}
				else
				{
					_onphase = true;
					_phaseTime = Time.time + 0.2f;
				}
			}
		}
		
		if (!_left && !_right) return;

		if (!_autooff)
		{
			// For example, starting at 0, steering past 0.4 arms the switch-off, and coming back
			// under 0.2, such as to 0.1, turns the signals off.
			if (Mathf.Abs(_turnStart - _controller.steerInput) > 0.4f)
				_autooff = true;
		}
		else
		{
			if (Mathf.Abs(_turnStart - _controller.steerInput) < 0.2f)
			{
				_autooff = false;
				_left = false;
				_right = false;
				DirLeftMat.SetFloat("_Intensity",InitialIntensity);
				DirRightMat.SetFloat("_Intensity",InitialIntensity);

                if (_phaseCallback != null) _phaseCallback(new object[] { _left, _right, false });
            }
		}
	}
}
