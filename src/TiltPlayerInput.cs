/*
 * Turns two on-screen buttons and device tilt into vehicle control inputs. Button presses only set
 * flags. Update then moves throttle and brake toward 1 while their button is held and back to 0
 * once it is released. GetInput returns those values, plus steering read directly from the
 * accelerometer. Show zeroes them so the controls start from rest.
 */
using UnityEngine;

public class TiltPlayerInput : PlayerInput {

	public GameObject AccelObject;
	public GameObject BrakeObject;

	protected float _accelValue;
	protected float _brakeValue;
	protected float[] _steerVals = new float[10];
	protected int _steerIdx ;
	protected bool _accelActive;
	protected bool _brakeActive;

	protected override void Start(){
		base.Start ();
		UIEventListener.Get(AccelObject).onPress += OnAccelPress;
		UIEventListener.Get(BrakeObject).onPress += OnBrakePress;
	}

	public override void Initialize(){
		base.Initialize ();
		UIHelper.Instance.Add (AccelObject);
		UIHelper.Instance.Add (BrakeObject);
	}

	public override void GetInput (out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput)
	{
		throttleInput = 0f;
		steerInput = 0;
		brakeInput = 0f;
		handbrakeInput = 0;
		
		brakeInput += _brakeValue ;
		throttleInput += _accelValue ;
		// Tilt is doubled, scaled by sensitivity and clamped. With SSensitivity 1, a reading of
		// 0.3 gives 0.6, and anything past 0.5 saturates at ±1.
		steerInput += Mathf.Clamp (_local.SSensitivity * Input.acceleration.x *2 , -1f , 1f);
	}

	protected override void Update(){
		base.Update ();
		if (!_accelActive) {
			// Release decays at 4 per second, faster than the rises. Full throttle drops to zero
			// in 0.25 s but takes 0.5 s to reach 1, and brake takes 0.8 s.
			_accelValue = Mathf.MoveTowards (_accelValue, 0f , Time.deltaTime * 4);
		} else {
			_accelValue = Mathf.MoveTowards (_accelValue, 1f , Time.deltaTime * 2);
		}

		if (!_brakeActive) {
			_brakeValue = Mathf.MoveTowards (_brakeValue, 0f , Time.deltaTime * 4);
		} else {
			_brakeValue = Mathf.MoveTowards (_brakeValue, 1f , Time.deltaTime * 1.25f);
		}
	}

	void OnAccelPress(GameObject go, bool state){
		_accelActive = state;
	}

	void OnBrakePress(GameObject go, bool state){
		_brakeActive = state;
	}

	public override void Show (bool show)
	{
		base.Show (show);

		if (show) {
			_accelActive = false;
			_accelValue = 0f;
			_brakeActive = false;
			_brakeValue = 0f;
		}
	}

}
