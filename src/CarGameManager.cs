using UnityEngine;

/// <summary>
/// Game manager of a scene where the player drives: owns the main camera and spawns the local
/// vehicle from the catalogue. Subclasses choose the spawn point and answer the world's events
/// (fuel stations, toll gates).
/// </summary>
public class CarGameManager : GameManager
{
	// Vehicle id to spawn; set to -1 once the vehicle has been spawned.
	public int LocalTestVehicle = 0;
	public Camera MainCamera;

	protected GameObject _localVehicle;

	public GameObject LocalVehicle
	{
		get { return _localVehicle; }
	}

	/// <summary>
	/// Far clip plane of the main camera when the game runs at low quality.
	/// </summary>
	protected virtual float GetLowQualityCameraFarClip()
	{
		return 150.0f;
	}

	/// <summary>
	/// Where the vehicle is placed. Null puts it at the world origin.
	/// </summary>
	protected virtual Transform GetSpawnPoint(int vehicleid)
	{
		GameObject spawn = GetLocalSpawnPoint();

		if (spawn != null)
			return spawn.transform;

		return null;
	}

	/// <summary>
	/// Instantiates the catalogue prefab of the vehicle at the spawn point.
	/// </summary>
	protected virtual void SpawnLocalVehicle(int vehicleID)
	{
		VehicleProperties vp = GameData.GetVehicle(vehicleID);
		Transform spawn = GetSpawnPoint(vehicleID);

		Vector3 pos = Vector3.zero;
		Quaternion rot = Quaternion.identity;

		if (spawn != null)
		{
			pos = spawn.position;
			rot = spawn.rotation;
		}

		_localVehicle = (GameObject)Instantiate(vp.Prefab, pos, rot);
		_localVehicle.name = vp.Prefab.name;
	}

	public virtual TrafficWaypoint GetPlayerVehicleWaypoint()
	{
		if (_localVehicle)
		{
			VehicleInputManager vim = _localVehicle.GetComponent<VehicleInputManager>();

			if (vim)
				return vim.Waypoint;
		}

		return null;
	}

	public override void OnAutoLowQuality()
	{
		base.OnAutoLowQuality();

		if (MainCamera)
			MainCamera.farClipPlane = GetLowQualityCameraFarClip();
	}

	/// <summary>
	/// The player's vehicle entered (true) or left (false) a fuel station.
	/// </summary>
	public virtual void OnFuelStation(bool entered)
	{
	}

	/// <summary>
	/// The player's vehicle reached (true) or left (false) a toll gate that asks for payment.
	/// </summary>
	public virtual void OnTollGate(bool entered, IWTollGate tg)
	{
	}
}
