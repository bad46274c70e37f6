/*
 * Turns a touch steering wheel and two pedal buttons into vehicle input. Start hooks the wheel's
 * press and drag events and the pedals' press events; these handlers only set flags and the wheel
 * angle. Update eases the throttle and brake values toward 1 while held and toward 0 when
 * released, and turns the wheel back to centre when it is let go. GetInput then reads these
 * values.
 */
using UnityEngine;

public class WheelPlayerInput : PlayerInput {
	public GameObject WheelObject;
	public GameObject AccelObject;
	public GameObject BrakeObject;
	public float MaxSteerAngle = 500f;

	protected float _accelValue;
	protected float _brakeValue;

	protected bool _accelActive;
	protected bool _brakeActive;
	protected bool _wheelActive;

	/// <summary>
	/// Unsigned angle between up and the last touch point, so each drag event adds only the change
	/// since the previous one.
	/// </summary>
	protected float _prevWheelAngle;
	protected float _wheelAngle;

	protected Transform _wheelTransf;
	protected UIWidget _wheelWidget;

	protected override void Start() {
		base.Start();

		UIEventListener.Get(WheelObject).onDrag += OnWheelDrag;
		UIEventListener.Get(WheelObject).onPress += OnWheelPress;
		UIEventListener.Get(AccelObject).onPress += OnAccelPress;
		UIEventListener.Get(BrakeObject).onPress += OnBrakePress;

		_wheelTransf = WheelObject.transform;
		_wheelWidget = WheelObject.GetComponent<UIWidget>();
	}

	public override void Initialize() {
		base.Initialize();

		UIHelper.Instance.Add(WheelObject);
		UIHelper.Instance.Add(AccelObject);
		UIHelper.Instance.Add(BrakeObject);
	}

	public override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput) {
		throttleInput = 0f;
		steerInput = 0f;
		brakeInput = 0f;
		handbrakeInput = 0f;

		brakeInput += _brakeValue;

		// Positive wheel angles give negative steer. For example, 250 with MaxSteerAngle 500 gives
		// Lerp(0,-1,0.5) = -0.5, and -250 gives +0.5.
		steerInput += _wheelAngle > 0f ? Mathf.Lerp(0, -1, _wheelAngle / MaxSteerAngle) :
		                                 Mathf.Lerp(0, 1, _wheelAngle / -MaxSteerAngle);

        throttleInput += _accelValue;
	}

	protected override void Update() {
		base.Update();

		// Throttle rises at 2 per second, reaching full in 0.5 s, and falls at 4 per second. Brake
		// rises at 1.25 per second, taking 0.8 s, and falls at 2 per second.
		if (!_accelActive)
        {
        	_accelValue = Mathf.MoveTowards(_accelValue, 0, Time.deltaTime * 4f);
        }
        else {
			_accelValue = Mathf.MoveTowards(_accelValue, 1, Time.deltaTime * 2f);
        }

        if (!_brakeActive)
        {
        	_brakeValue = Mathf.MoveTowards(_brakeValue, 0, Time.deltaTime * 2f);
        }
        else {
			_brakeValue = Mathf.MoveTowards(_brakeValue, 1, Time.deltaTime * 1.25f);
        }

        // While the wheel is held, drag events own its rotation and no self-centring happens.
        if (_wheelActive) {
        	return;
        }

        // The wheel returns at 270 degrees per second and is clamped at zero so it never swings
        // past centre; from 500 it takes about 1.85 s.
        var diff = Time.deltaTime * 270f;

        if (_wheelAngle > 0) {
        	_wheelAngle -= diff;
        	if (_wheelAngle < 0) {
        		_wheelAngle = 0;
        	}
        }
        else {
        	_wheelAngle += diff;
        	if (_wheelAngle > 0) {
        		_wheelAngle = 0;
        	}
        }

      	_wheelTransf.rotation = Quaternion.Euler(new Vector3(0,0,_wheelAngle));
	}

	void OnAccelPress(GameObject go, bool state) {
		_accelActive = state;
	}

	void OnBrakePress(GameObject go, bool state) {
		_brakeActive = state;
	}

	void OnWheelPress(GameObject go, bool state) {
		_wheelActive = state;

		if (state) {
			var widget = _wheelWidget;
			var hit = UICamera.lastHit;
			// RaycastHit is a struct, so this zeroes the depth of a local copy only.
			hit.point.z = 0;

			// Touches within 0.1 units of the centre give an unstable direction. They keep the
			// previous reference angle.
			if ((hit.point - widget.worldCenter).sqrMagnitude > 0.01f) {
				_prevWheelAngle = Vector3.Angle(Vector3.up, hit.point - widget.worldCenter);
			}
		}
	}

	void OnWheelDrag(GameObject go, Vector2 delta) {
		UIWidget widget = _wheelWidget;
		RaycastHit hit = UICamera.lastHit;
		hit.point.z = 0;

		Debug.Log(hit.point + ", " + widget.worldCenter);
		var pos = hit.point - widget.worldCenter;

		if (pos.sqrMagnitude > 0.01f) {
			var angle = Vector3.Angle(Vector3.up, hit.point - widget.worldCenter);

			// Vector3.Angle has no sign, so the side of the centre picks the direction. On the
			// right side a growing angle lowers the wheel angle; on the left side it raises it.
			if (hit.point.x > widget.worldCenter.x) {
				_wheelAngle -= (angle - _prevWheelAngle) * _local.SSensitivity;
			
			}
			else {
				_wheelAngle += (angle - _prevWheelAngle) * _local.SSensitivity;
			}

			_prevWheelAngle = angle;

			if (_wheelAngle > MaxSteerAngle) {
				_wheelAngle = MaxSteerAngle;
			}

			if (_wheelAngle < -MaxSteerAngle) {
				_wheelAngle = -MaxSteerAngle;
			}
			
			_wheelTransf.rotation = Quaternion.Euler(new Vector3(0, 0, _wheelAngle));
		}
	}

	public override void Show(bool show)
    {
        base.Show(show);

		// Showing the controls starts from neutral pedals and a centred wheel.
		if (show) {
			_wheelAngle = 0;
			_prevWheelAngle = 0;
			_brakeActive = false;
			_brakeValue = 0;
			_accelActive = false;
			_accelValue = 0;
		}
    }
}
