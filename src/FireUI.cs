/*
 * Drives an on-screen joystick knob and turns its deflection into two signed axis values, with
 * touch and water-button state exposed for other code to poll. Show resets the knob and subscribes
 * three NGUI drag handlers on it, and Hide or OnClose removes them. While a drag is under way,
 * OnDrag moves and clamps the knob and recomputes ValueX and ValueY. OnDragEnd zeroes both values.
 * While no drag is active, Update eases the knob back to its rest position and records the first
 * touch point.
 */
using UnityEngine;

public class FireUI : MonoBehaviour
{
	public GameObject JoyKnob;
	public GameObject WaterBtn;
    public UIFollowTarget[] HealthTarget;
    public HUDText[] HealthText;
	public UILabel ProgressLbl;

	private bool _done;
	private SSTools.Callback _onCloseCallback;
	private int _knobRadius;
	private int _knobRadiusSq;
	private Vector3 _defaultKnobPos;
	private Transform _knobTransf;

	private bool _drag;

	private Vector2 _touchPosition;

    private float _valueX;

    private float _valueY;


    public float ValueX { get { return _valueX; } }
    public float ValueY { get { return _valueY; } }

	private bool _waterpressed = false;

	public bool WaterPressed
	{
	    get { return _waterpressed; }
	}

	public bool Drag
	{
		get { return _drag; }
	}

	/// <summary>
	/// True only for a screen touch that is not steering the knob.
	/// </summary>
	public bool IsTouch
	{
		get { return !_drag && Input.touchCount > 0; }
	}

	public Vector2 TouchPosition
	{
		get { return _touchPosition; }
	}

	void Awake()
	{
        _knobTransf = JoyKnob.transform;
	}

    void Start()
    {
        UIWidget widget = _knobTransf.parent.GetComponent<UIWidget>();

        // This is integer division, so a widget 101 wide gives a radius of 50. The squared radius
        // is kept for the distance test in OnDrag.
        _knobRadius = widget.width / 2;
        _knobRadiusSq = _knobRadius * _knobRadius;
		// The rest position captured here is the centre that OnDrag measures offsets from and that
		// Update returns the knob to.
		_defaultKnobPos = _knobTransf.localPosition;
    }

	public void SetProgress(float current, float max)
	{
		// For current 3 and max 4, the label reads 75%.
		ProgressLbl.text = Mathf.RoundToInt((current / max) * 100).ToString() + "%";
    }

    public void Hide()
    {
        _done = true;
        UIEventListener.Get(JoyKnob).onDragStart -= OnDragStart;
        UIEventListener.Get(JoyKnob).onDragEnd -= OnDragEnd;
        UIEventListener.Get(JoyKnob).onDrag -= OnDrag;
        gameObject.SetActive(false);
    }

	public void OnClose()
	{
        // After Hide, OnClose does nothing, so the close callback runs only for a panel closed
        // without Hide; Hide has already undone the subscriptions.
        if (!_done)
		{
			UIEventListener.Get(JoyKnob).onDragStart -= OnDragStart;
			UIEventListener.Get(JoyKnob).onDragEnd -= OnDragEnd;
			UIEventListener.Get(JoyKnob).onDrag -= OnDrag;

			if (_onCloseCallback != null)
			{
				_onCloseCallback();
			}
		}
	}

	public void Show(SSTools.Callback closeCallback)
	{
		_done = false;
		_onCloseCallback = closeCallback;

		gameObject.SetActive(true);
    	_knobTransf.localPosition = _defaultKnobPos;
       _drag = false;

    	// NGUI delegates stack, so each subscription here is undone in Hide or OnClose.
    	UIEventListener.Get(JoyKnob).onDragStart += OnDragStart;
    	UIEventListener.Get(JoyKnob).onDragEnd += OnDragEnd;
    	UIEventListener.Get(JoyKnob).onDrag += OnDrag;
	}

	private void OnDragStart(GameObject go)
    {
        if (go != JoyKnob)
        {
            return;
        }

        _drag = true;

    }
    private void OnDragEnd(GameObject go)
    {
        if (go != JoyKnob)
        {
            return;
        }

        _drag = false;
        // The knob springs back, and the steering with it.
        _valueX = 0f;
        _valueY = 0f;

    }
    private void OnDrag(GameObject go, Vector2 delta)
    {
        if (go != JoyKnob)
        {
            return;
        }

		Vector3 pos = _knobTransf.localPosition;
		pos.x += delta.x;
		pos.y += delta.y;

        // Past the radius, the position is rescaled so its length from the parent's local origin
        // equals _knobRadius, then rounded to whole units.
        if ((_defaultKnobPos - pos).sqrMagnitude > _knobRadiusSq)
        {
			float y = _knobRadius * pos.y / pos.magnitude;
            float x = _knobRadius * pos.x / pos.magnitude;

			pos.x = Mathf.RoundToInt(x);
			pos.y = Mathf.RoundToInt(y);
		}

		_knobTransf.localPosition = pos;

        float value;

        // Each axis is the squared offset divided by the squared radius, so the response grows
        // non-linearly. With radius 50, a knob 25 units right gives 625/2500 = 0.25, and 25 units
        // left gives -0.25 after the sign step below.
        value = pos.x - _defaultKnobPos.x;
        value *= value;
        _valueX = value / _knobRadiusSq;

        value = pos.y - _defaultKnobPos.y;
        value *= value;
        _valueY = value / _knobRadiusSq;


        if (pos.x < _defaultKnobPos.x)
        {
		    _valueX = -_valueX;
		}
		if (pos.y < _defaultKnobPos.y)
		{
		    _valueY = -_valueY;
		}
    }

	private void OnPressWater(GameObject go, bool pressed)
	{
		if (go != WaterBtn)
		{
			return;
		}

		_waterpressed = pressed;
	}

    void Update()
    {
		if (!_drag)
		{
		    // The speed is twice the radius per second, so from full deflection the knob gets home
		    // in about half a second.
		    _knobTransf.localPosition = Vector3.MoveTowards(
		        _knobTransf.localPosition, _defaultKnobPos,
		        Time.deltaTime * _knobRadius * 2);

			if (Input.touchCount > 0)
			{
				Touch touch = Input.touches[0];

				_touchPosition = touch.position;
			}
		}
    }
}
