/*
 * Maps raw gamepad axes to throttle, brake and steering values in GetInput. Update fires the base
 * class's indicator and horn actions on button presses.
 */
using UnityEngine;
using static SSTools;

// Driver input read from gamepad axes and buttons.
public class GamepadPlayerInput : PlayerInput
{
    /// <summary>
    /// Each flag turns true the first time its axis leaves the ±0.1 band and is never cleared here,
    /// so that pedal outputs 0 until then.
    /// </summary>
    bool _brake;
    bool _throttle;

    public override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput)
    {
        // Initialise...
        throttleInput = 0f;
        steerInput = 0f;
        brakeInput = 0f;
        handbrakeInput = 0f;

        // The brake input is detected separately from the throttle, this allows all useful
        // combinations of forward and reverse...
        float k = Input.GetAxisRaw("ThrottleAxis");

        if (Mathf.Abs(k) > 0.1f)
        {
            _throttle = true;
        }
        // Shifts the raw -1..1 range to 0..2, so halving it gives 0..1. For example, a raw -0.5
        // becomes 0.5, then 0.25 throttle.
        k += 1f;

        if (_throttle)
        {
            throttleInput = Mathf.Lerp(0f, 1f, k / 2f);
        }

        k = Input.GetAxisRaw("BrakeAxis");
        if ((Mathf.Abs(k) > 0.1f))
        {
            _brake = true;
        }
        k += 1f;

        if (_brake)
        {
            brakeInput = Mathf.Lerp(0f, 1f, k / 2f);
        }

        steerInput += Input.GetAxisRaw("SteeringAxis");
        // Dead zone: raw steering within ±0.2 is zeroed, so 0.15 reads 0 while 0.25 passes
        // unchanged.
        if (Mathf.Abs(steerInput) < 0.2f)
        {
            steerInput = 0f;
        }
    }

    public override void BindCallbacks(Callback dirleft, Callback dirright, CallbackArg horn)
    {
        base.BindCallbacks(dirleft, dirright, horn);
    }

    protected override void Update()
    {
        base.Update();

        if (Input.GetButtonDown("DirLeft"))
        {
            _DirLeftAction();
        }

        if (Input.GetButtonDown("DirRight"))
        {
            _DirRightAction();
        }

        if (Input.GetButtonDown("Horn"))
        {
            _HornAction(true);
        }

        if (Input.GetButtonUp("Horn"))
        {
            _HornAction(false);
        }
    }
}
