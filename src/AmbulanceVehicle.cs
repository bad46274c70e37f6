/*
 * Extends the vehicle input manager with patient loading and driving statistics. LoadPatient
 * stores a patient and a completion callback. StartPatientLoading then shows the interior patient
 * model, swings the rear doors shut and, after a delay, hands the patient to the callback, and
 * FinishPatientLoading turns the loading camera and light off. While a patient is stored, GetInput
 * forces the handbrake on. Each physics step reports speed, sudden speed drops, whole kilometres
 * and fuel use to AchievementManager.
 */
using UnityEngine;

public class AmbulanceVehicle : VehicleInputManager
{
	public GameObject AccidentCamera;
	public HingeJoint[] DoorHinges;
	public GameObject Patient;
	public GameObject InteriorLight;
	SSTools.CallbackArg _onCompleted;
	PatientUI _pui;
	vp_Timer _loadingTimer;
	IWPatient _patient;
	float _prevspeed;
	int _prevDistance;
	float _prevFuelConsumed;
	Animator _anim;

	void SetDoorSpring(float spring)
	{
		// Only the spring strength changes; target positions stay as they were.
		for(int i = 0; i < DoorHinges.Length; ++i)
		{
			JointSpring sp = DoorHinges[i].spring;
			sp.spring = spring;
			DoorHinges[i].spring = sp;
		}
	}
	public void OpenDoors()
	{
		// Snaps the first hinge's door to 109 degrees on z and the others to -109, then targets
		// those angles with a weak spring of 10.
		for(int i = 0; i < DoorHinges.Length; ++i)
		{
			HingeJoint door = DoorHinges[i];
			if(i == 0)
				door.transform.localEulerAngles = new Vector3(0, 0, 109);
			else
				door.transform.localEulerAngles = new Vector3(0, 0, -109);
			JointSpring sp = DoorHinges[i].spring;
			sp.spring = 10;
			sp.targetPosition = i == 0 ? 109 : -109;
			DoorHinges[i].spring = sp;
		}
	}
	public void CloseDoors()
	{
		for(int i = 0; i < DoorHinges.Length; ++i)
		{
			HingeJoint door = DoorHinges[i];
			JointSpring sp = door.spring;
			sp.spring = 10;
			sp.targetPosition = 0;
			door.spring = sp;
		}
	}
	protected override void Awake()
	{
		base.Awake();
		_anim = Patient.GetComponent<Animator>();
		// A stiff spring of 800 holds the doors at their target.
		SetDoorSpring(800);
	}
	public bool IsPatient()
	{
		return Patient.activeSelf;
	}
	public void LoadPatient(IWPatient p, PatientUI pui, SSTools.CallbackArg onCompleted)
	{
		// Must be called before StartPatientLoading, which dereferences _patient.
		_patient = p;
		_onCompleted = onCompleted;
		_pui = pui;
	}
	public void StartPatientLoading()
	{
		AccidentCamera.SetActive(true);
		InteriorLight.SetActive(true);
		_patient.HidePatient();
		ShowPatient(true);
		if(_patient.PatientRenderer)
			Patient.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterials = _patient.PatientRenderer.sharedMaterials;
		// Opening and then closing at once leaves the doors open, with a spring of 10 pulling them
		// shut.
		OpenDoors();
		CloseDoors();
		// After the delay of 2, the doors stiffen again and _patient is cleared, which releases
		// the handbrake in GetInput.
		_loadingTimer = vp_Timer.In(2, delegate()
		{
			_patient.EnableTrigger = false;
			SetDoorSpring(800);
			_onCompleted(_patient);
			_patient = null;
		}, 1, 0f);
	}
	public void FinishPatientLoading()
	{
		InteriorLight.SetActive(false);
		AccidentCamera.SetActive(false);
	}
	public void ShowPatient(bool show)
	{
		Patient.SetActive(show);
		if(_anim != null && show)
		{
			// Integer Random.Range excludes the top value, so Number is 1 to 4.
			_anim.SetInteger("Number", Random.Range(1, 5));
			_anim.SetTrigger("Activate");
		}
	}
	protected override void FixedUpdate()
	{
		base.FixedUpdate();
		AchievementManager.Instance.Report("speed", Mathf.RoundToInt(drivetrain.FakeVeloKmh));
		Rigidbody rb = GetComponent<Rigidbody>();
		// A drop of more than 50 km/h within one physics step counts as a crash and loosens the
		// door springs to 60.
		if(_prevspeed - drivetrain.FakeVeloKmh > 50)
		{
			AchievementManager.Instance.Report("crash", Mathf.RoundToInt(_prevspeed - drivetrain.FakeVeloKmh));
			SetDoorSpring(60);
		}
		_prevspeed = drivetrain.FakeVeloKmh;
		int df = TravelDistance - _prevDistance;
		// Whole kilometres are reported and the remainder is kept: starting from 0, a distance of
		// 2350 reports 2 and moves _prevDistance to 2000.
		if(df >= 1000)
		{
			int d = df / 1000;
			_prevDistance = TravelDistance - (df - d * 1000);
			AchievementManager.Instance.Report("distance", d + Mathf.RoundToInt(LocalPlayer.Instance().TotalMileage / 1000));
		}
		// Fuel is reported in tenths once consumption has grown by more than 0.1 since the last
		// report.
		if(FuelTank.FuelConsumed - _prevFuelConsumed > 0.1f)
		{
			_prevFuelConsumed = FuelTank.FuelConsumed;
			AchievementManager.Instance.Report("fuel", Mathf.RoundToInt(FuelTank.FuelConsumed * 10 + LocalPlayer.Instance().TotalFuelConsumed * 10));
		}
	}
	#region inputs (AI & PLAYER)
	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
	{
		base.GetInput(out throttleInput, out brakeInput, out steerInput, out handbrakeInput, out clutchInput, out startEngineInput, out targetGear);
		if(_patient != null) {
			handbrakeInput = 1f;
		}
	}
	#endregion
}
