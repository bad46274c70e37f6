/*
 * Flashes a blue and a red beacon in alternation by ramping one shared intensity value up and
 * down. The blue material and light follow that value and the red ones follow its complement.
 * Initialize must run first to set the base intensity and switch the lights off. Activate starts
 * or stops the flashing and turns the lights on or off, and Update advances the ramp each frame
 * only while active, optionally tinting a UI button.
 */
using UnityEngine;

public class AlarmBeacons : MonoBehaviour
{
    public Material BlueBeacon;
    public Material RedBeacon;

    public Light BlueLight;
    public Light RedLight;

    public float InitialIntensity = 0.01f;

    private float _startValue;
    /// <summary>
    /// Blue follows this value and red follows one minus it, so the two beacons are in opposite
    /// phases.
    /// </summary>
    private float _intensityValue;
    private bool _onphase;
    private bool _active;
    /// <summary>
    /// The ramp waits until this time; each phase flip sets it 0.2 seconds ahead, giving a short
    /// hold at each end.
    /// </summary>
    private float _phaseTime;
    private UIButton _ui;

    public bool IsActive { get { return _active; } }

    public void Initialize(UIButton ui = null)
    {
        _ui = ui;

        _startValue = InitialIntensity;
        _intensityValue = InitialIntensity;

        if (BlueBeacon)
            BlueBeacon.SetFloat("_Intensity", _startValue);

        if (RedBeacon)
            RedBeacon.SetFloat("_Intensity", _startValue);

        if (BlueLight)
        {
            BlueLight.intensity = _startValue;
            BlueLight.enabled = false;
        }

        if (RedLight)
        {
            RedLight.intensity = _startValue;
            RedLight.enabled = false;
        }
    }

    public void SetFirstPersonCamera(bool set)
    {
        // Bit 11 of each light's culling mask is cleared when set is true and set otherwise, so
        // the beacon lights stop or resume lighting layer 11.
        if (BlueLight)
        {
            if(!set)
                BlueLight.cullingMask |= (1 << 11);
            else
                BlueLight.cullingMask &= ~(1 << 11);
        }

        if (RedLight)
        {
            if (!set)
                RedLight.cullingMask |= (1 << 11);
            else
                RedLight.cullingMask &= ~(1 << 11);
        }
    }

    void Update()
    {
        if (!_active)
            return;

        if (_onphase)
        {
            if (_phaseTime < Time.time)
            {
                // At 5 units per second, the climb from the default 0.01 to 1.01 takes about 0.2
                // seconds.
                if (_intensityValue < _startValue + 1.0f)
                {
                    _intensityValue += Time.deltaTime * 5.0f;

                    if (BlueBeacon != null && _active)
                        BlueBeacon.SetFloat("_Intensity", _intensityValue);

                    if (RedBeacon != null && _active)
                        RedBeacon.SetFloat("_Intensity", 1.0f - _intensityValue);

                    if (_ui)
                    {
                        _ui.defaultColor = Color.Lerp(Color.red, Color.blue, _intensityValue);
                        _ui.UpdateColor(true);
                    }
                }
                else
                {
                    _onphase = false;
                    _phaseTime = Time.time + 0.2f;
                }
            }
        }
        else
        {
            if (_phaseTime < Time.time)
            {
                // On the first update after Initialize the value equals _startValue, so this test
                // fails and the code flips to the rising phase with a 0.2 second hold.
                if (_intensityValue > _startValue)
                {
                    _intensityValue -= Time.deltaTime * 5.0f;

                    if (BlueBeacon != null && _active)
                        BlueBeacon.SetFloat("_Intensity", _intensityValue);

                    if (RedBeacon != null && _active)
                        RedBeacon.SetFloat("_Intensity", 1.0f - _intensityValue);

                    if (_ui)
                    {
                        _ui.defaultColor = Color.Lerp(Color.red, Color.blue, _intensityValue);
                        _ui.UpdateColor(true);
                    }
                }
                else
                {
                    _onphase = true;
                    _phaseTime = Time.time + 0.2f;
                }
            }
        }

        // The lights are refreshed every active frame, including during holds; at a value of 0.5,
        // both lights sit at 1.0.
        if (RedLight)
            RedLight.intensity = (1.0f - _intensityValue) * 2.0f;

        if (BlueLight)
            BlueLight.intensity = _intensityValue * 2.0f;
    }

    public void Activate(bool active)
    {
        _active = active;

        // Stopping resets materials and lights to the base intensity but keeps _intensityValue and
        // the phase, so reactivating resumes the ramp where it stopped.
        if (!_active)
        {
            if (BlueBeacon)
                BlueBeacon.SetFloat("_Intensity", _startValue);

            if (RedBeacon)
                RedBeacon.SetFloat("_Intensity", _startValue);

            if (BlueLight)
                BlueLight.intensity = _startValue;

            if (RedLight)
                RedLight.intensity = _startValue;
        }

        // Enables or disables beacons light
        if (BlueLight)
            BlueLight.enabled = active;

        if (RedLight)
            RedLight.enabled = active;
    }
}
