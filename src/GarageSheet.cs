/*
 * Shows the player's selected vehicle in the garage and sends the garage buttons to their
 * sub-sheets. OnFadeInStarted spawns the vehicle for the local player's id. The wheels, paints and
 * accessories handlers read that vehicle's VehicleInputManager, so a vehicle must already be
 * spawned when they run. Camera moves come in two parts: a path animation that plays only when the
 * manager accepts the sheet, and a coroutine that sets the camera directly after a fixed delay.
 */
using UnityEngine;
using System.Collections;

public class GarageSheet : SSMenuSheet
{
	public Camera cam;

	public LCDVehicle		LCD;
	public MenuSheet		VehiclesSheet;
	public MenuSheet		LifeSupport;
	public MenuSheet		Upgrades;
	public WheelsSheet		Wheels;
	public PaintsSheet		Paints;
	public AccessoriesSheet Accessories;

	public Transform		VehicleSpawnLocation;

	public CameraPathAnimator ToWheelsAnim;
	public CameraPathAnimator ToAccessoriesAnim;
	public CameraPathAnimator ToLifeSupportAnim;

	private GameObject _activeVehicle = null;
	public VehicleInputManager VIM {
		get {
			if (_activeVehicle)
				return _activeVehicle.GetComponent<VehicleInputManager> ();
			return null;
		}
	}
	private int _spawnedid = -1;

	/// <summary>
	/// Replaces the shown vehicle with a new instance of the prefab for this id and shows it as a
	/// static model, with input disabled and its exterior and interior objects hidden. A repeated
	/// id returns early, so the current instance keeps its state.
	/// </summary>
	public void SpawnVehicle( int id )
	{
		if (_spawnedid == id)
			return;
		
		if (_activeVehicle) 
		{
			Destroy (_activeVehicle);
		}

		_activeVehicle = null;
		VehicleProperties vp = _data.GetVehicle (id);

		// The id is recorded before the null check, so an id with no properties leaves no vehicle,
		// and later calls with that id also do nothing.
		_spawnedid = id;

		if (vp != null) 
		{
			_activeVehicle = Instantiate (vp.Prefab, VehicleSpawnLocation.position, VehicleSpawnLocation.rotation);

			VehicleInputManager VIM = _activeVehicle.GetComponent<VehicleInputManager> ();

			VIM.enabled = false;

			foreach( GameObject obj in VIM.ExteriorObjects )
				obj.SetActive (false);

			foreach( GameObject obj in VIM.InteriorObjects )
				obj.SetActive (false);

			_activeVehicle.GetComponent<Drivetrain> ().canStall = true;

			SetProperties (vp);
			VIM.SetSuspensionProperties (VIM.GetComponent<Rigidbody> ().mass, 0.9f, 1.1f);

		}

	}
	public void OnVehicles()
	{
		_manager.ActivateSheet (VehiclesSheet, false, 0.6f);
	}
	public void OnLifeSupport()
	{
		if (_manager.ActivateSheet (LifeSupport, false,ToLifeSupportAnim.animationDuration)) {
			ToLifeSupportAnim.PlayForward ();
		}
		
	}
	public void OnUpgrades()
	{
		_manager.ActivateSheet (Upgrades, false, 0.6f);
	}

	public void OnWheels()
	{
		Wheels.VIM = _activeVehicle.GetComponent<VehicleInputManager>();

		if (_manager.ActivateSheet(Wheels, false, ToWheelsAnim.animationDuration))
		{
			ToWheelsAnim.PlayForward();
		}

		// 延迟执行的协程
		StartCoroutine(SetCameraZAfterDelay());
	}

	/// <summary>
	/// Runs whether or not the sheet activated. After 1.5 seconds it moves the camera to z = 18 and
	/// keeps its current x and y.
	/// </summary>
	private IEnumerator SetCameraZAfterDelay()
	{
		yield return new WaitForSeconds(1.5f);
		cam.transform.position = new Vector3(
			cam.transform.position.x,   
			cam.transform.position.y,   
			18f
			);

		Debug.Log("协程已经执行");
	}
		

	public void OnPaints()
	{
		Paints.VIM = _activeVehicle.GetComponent<VehicleInputManager>();
		_manager.ActivateSheet (Paints, false, 1.0f);
	}

	public void OnAccessories()
	{
		Accessories.VIM = _activeVehicle.GetComponent<VehicleInputManager>();

		if (_manager.ActivateSheet(Accessories, false, ToAccessoriesAnim.animationDuration))
		{
			ToAccessoriesAnim.PlayForward();
		}

		// 延迟执行的协程
		StartCoroutine(SetAccessoriesCameraAfterDelay());
	}

	/// <summary>
	/// After one second, puts the camera at the fixed point (-15, 2, 20) with a yaw of -60 degrees,
	/// overriding whatever position it had.
	/// </summary>
	private IEnumerator SetAccessoriesCameraAfterDelay()
	{
		yield return new WaitForSeconds(1f);
		cam.transform.position = new Vector3(
			-15, 
			2,
			20f
		);
		cam.transform.rotation = Quaternion.Euler(0, -60, 0);

		Debug.Log("协程已经执行");
	}

	public void ResetProperties()
	{
		VehicleProperties vp = _data.GetVehicle( _spawnedid);
		SetProperties (vp);
	}
	/// <summary>
	/// Does nothing when no vehicle is spawned or vp is null. Otherwise it pushes vp to the
	/// vehicle's input manager, and to the LCD together with the Drivetrain if an LCD is assigned.
	/// </summary>
	private void SetProperties( VehicleProperties vp  )
	{
		if( _activeVehicle != null && vp != null )
		{
			Drivetrain dt = _activeVehicle.GetComponent<Drivetrain> ();

			_activeVehicle.GetComponent<VehicleInputManager> ().SetProperties (vp);

			if (LCD) {
				LCD.SetVehicle (vp, dt);
			}
		}
	}

	public override void OnFadeInStarted()
	{
		base.OnFadeInStarted ();

		// Properties are applied again below because SpawnVehicle returns early when the id is
		// unchanged, which happens when the player comes back to this sheet with the same vehicle.
		SpawnVehicle (_local.VehicleID);
		VehicleProperties vp = _data.GetVehicle (_spawnedid);
		if( _activeVehicle != null && vp != null )
		{
			SetProperties (vp);
		}
	}

	public void WashVehicle()
	{
		VehicleInputManager vim = _activeVehicle.GetComponent<VehicleInputManager> ();
		VehicleProperties vp = _data.GetVehicle (_spawnedid);

		// Dirt is set on both the stored properties and the live vehicle, so a later SetProperties
		// from vp keeps the same value.
		vp.Dirt = 1.0f;
		vim.Dirt = 1.0f;
	}

	public override void OnPrevButton()
	{
		base.OnPrevButton();
		// 延迟执行的协程
		StartCoroutine(SetCameraRotationAfterDelay());
	}

	/// <summary>
	/// Started after the base back handling, this sets the camera yaw to -122 degrees after 1.7
	/// seconds.
	/// </summary>
	private IEnumerator SetCameraRotationAfterDelay()
	{
		yield return new WaitForSeconds(1.7f);
		cam.transform.rotation = Quaternion.Euler(new Vector3( 0 , -122 , 0 ));

		Debug.Log("协程已经执行");
	}
}
