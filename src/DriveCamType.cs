/// <summary>
/// Driving camera; the value is the index into VehicleInputManager.DrivingCameras that
/// LocalPlayer.DriveCam starts with.
/// </summary>
public enum DriveCamType
{
	eRover = 0
}
