/*
 * Drives a vehicle's cockpit gauges from the parent Drivetrain every frame. Start records each
 * needle's resting rotation. Update adds a z offset in proportion to rpm, speed and the first fuel
 * tank's level, and writes the rounded speed to an optional NumberDisplay. Initialize places
 * turn-signal materials into renderer slots, and ShowNeedles hides the needles and stops the
 * per-frame updates.
 */
using UnityEngine;


public class VehicleDashboard : MonoBehaviour
{
    public Transform    TachNeedle;
    public Transform    SpeedoNeedle;
    public Transform    FuelNeedle;

    public float        TachMaxRot;
    public float        SpeedoMaxRot;
    public float        FuelMaxRot;

    public float        TachMax         = 6000f;
    public float        SpeedoMax       = 120f;

    public int          LeftTurnSignalSlot;
    public int          RightTurnSignalSlot;

    Drivetrain          _drivetrain;

    Vector3             _TachRot;
    Vector3             _SpeedoRot;
    Vector3             _FuelRot;

    NumberDisplay       _lcd;


    public void     Initialize(Material left, Material right)
    {
        // A negative slot index leaves that slot untouched. The edited array has to be assigned
        // back for the renderer to use it.
        Material[] materials    = GetComponent<Renderer>().sharedMaterials;

        if (LeftTurnSignalSlot >= 0)
            materials[LeftTurnSignalSlot] = left;

        if (RightTurnSignalSlot >= 0)
            materials[RightTurnSignalSlot] = right;

        GetComponent<Renderer>().sharedMaterials = materials;
    }



    void Start()
    {
        // Update reads rpm, speed and fuel tanks from this component every frame.
        _drivetrain = GetComponentInParent<Drivetrain>();

        if (TachNeedle)
            _TachRot = TachNeedle.localEulerAngles;

        if (SpeedoNeedle)
            _SpeedoRot = SpeedoNeedle.localEulerAngles;

        if (FuelNeedle)
            _FuelRot = FuelNeedle.localEulerAngles;

        _lcd = GetComponent<NumberDisplay>();
    }
	

	void Update()
    {
	    if (TachNeedle)
        {
            // Each frame starts from the stored resting angle, so offsets don't pile up. With
            // TachMaxRot -240 and 3000 rpm out of 6000, the needle turns -120 degrees. Mathf.Lerp
            // clamps, so values over the maximum pin the needle.
            Vector3         curRot = _TachRot;

            curRot.z            += Mathf.Lerp(0f, TachMaxRot, _drivetrain.rpm / TachMax);
            TachNeedle.localEulerAngles = curRot;
        }

        if (SpeedoNeedle)
        {
            Vector3         curRot = _SpeedoRot;

            curRot.z += Mathf.Lerp(0f, SpeedoMaxRot, _drivetrain.FakeVeloKmh / SpeedoMax);
            SpeedoNeedle.localEulerAngles = curRot;
        }

        if (FuelNeedle && _drivetrain.fuelTanks.Length > 0)
        {
            Vector3     curRot = _FuelRot;
            FuelTank    tank = _drivetrain.fuelTanks[0];

            // The fraction of the tank that is full maps linearly onto FuelMaxRot.
            curRot.z += Mathf.Lerp(0f, FuelMaxRot, tank.currentFuel / tank.tankCapacity);
            FuelNeedle.localEulerAngles = curRot;
        }


        if (_lcd)
        {
            _lcd.Number = Mathf.RoundToInt(_drivetrain.FakeVeloKmh);
        }
	}



    public void     ShowNeedles(bool show)
    {
        if (TachNeedle)
            TachNeedle.gameObject.SetActive(show);

        if (SpeedoNeedle)
            SpeedoNeedle.gameObject.SetActive(show);

        if (FuelNeedle)
            FuelNeedle.gameObject.SetActive(show);

        // Disabling the component also stops Update, so hidden needles aren't driven.
        enabled = show;
    }
}
