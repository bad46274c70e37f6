using UnityEngine;

/// <summary>
/// Base of the driver's input devices (tilt, wheel, gamepad). The vehicle reads the pedals and
/// steering through GetInput and hands in its turn-signal, horn and gearbox actions.
/// </summary>
public abstract class PlayerInput : MonoBehaviour
{
	protected LocalPlayer _local;

	protected SSTools.Callback _DirLeftAction;
	protected SSTools.Callback _DirRightAction;
	protected SSTools.CallbackArg _HornAction;

	// Gear shown by the device, as last synced from the drivetrain.
	protected int _gear;
	// Gearbox mode: 0 automatic with auto-reverse, 1 automatic, 2 and above manual.
	protected int _gearbox;
	protected Drivetrain _drivetrain;

	protected bool _dirLeft;
	protected bool _dirRight;

	private SSTools.CallbackArg _gearboxAction;

	public int Gear
	{
		get { return _gear; }
	}

	/// <summary>
	/// Called with object[]{ true, gear } to select a gear, or object[]{ false, direction } to go
	/// forward (direction above 0) or into reverse.
	/// </summary>
	public SSTools.CallbackArg GearboxAction
	{
		get { return _gearboxAction; }
		set { _gearboxAction = value; }
	}

	protected virtual void Start()
	{
		_local = LocalPlayer.Instance();
	}

	protected virtual void Update()
	{
	}

	/// <summary>
	/// Called when the game starts driving. Devices register their widgets here.
	/// </summary>
	public virtual void Initialize()
	{
		if (_local == null)
			_local = LocalPlayer.Instance();
	}

	public virtual void Show(bool show)
	{
		gameObject.SetActive(show);
	}

	public abstract void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput);

	public virtual void BindCallbacks(SSTools.Callback dirleft, SSTools.Callback dirright, SSTools.CallbackArg horn)
	{
		_DirLeftAction = dirleft;
		_DirRightAction = dirright;
		_HornAction = horn;
	}

	public virtual void SetGear(int gear)
	{
		_gear = gear;
	}

	public virtual void SetGearbox(int mode, Drivetrain drivetrain)
	{
		_gearbox = mode;
		_drivetrain = drivetrain;
	}

	/// <summary>
	/// Turn-signal state for the device's indicators; on is the blink phase.
	/// </summary>
	public virtual void SetDirLights(bool left, bool right, bool on)
	{
		_dirLeft = left && on;
		_dirRight = right && on;
	}
}
