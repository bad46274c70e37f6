/*
 * Fills the vehicle summary labels from a vehicle and its drivetrain: peak power, peak torque,
 * gear count, patient capacity, life-support bonus and mileage. If either input is missing, the
 * labels show placeholder dashes or are cleared instead.
 */
using UnityEngine;

public class LCDVehicle : MonoBehaviour
{
	public UILabel VehicleName;

	public UILabel EnginePower;

	public UILabel Property1;

	public UILabel Property2;

	public UILabel Property3;

	public UILabel Property4;

	public UILabel Mileage;

	public void SetVehicle(VehicleProperties vp, Drivetrain drive)
	{
		if (vp && drive)
		{
			TorqueCurveData[] torqueCurve = vp.GetTorqueCurve();
			int peak;
			int rpm;
			// peak and rpm are reused. Power must be shown before GetMaxTorque overwrites them
			// below.
			EngineData.GetMaxPower(torqueCurve, out peak, out rpm);
			this.VehicleName.text = vp.Name;
			this.EnginePower.text = peak + "生命";
			EngineData.GetMaxTorque(torqueCurve, out peak, out rpm);
			this.Property1.text = peak + "娜姆";
			// Two entries of gearRatios are left out of the gear count.
			this.Property2.text = (drive.gearRatios.Length - 2).ToString() + " 齿轮";
			this.Property3.text = vp.Patients.ToString() + ((vp.Patients != 1) ? " 病人" : " 病人");
			this.Property4.text = "+" + vp.GetLifeSupport() + "% 生命支持";
			// Mileage is divided by 1000 for the kilometre label.
			this.Mileage.text = (vp.Mileage / 1000).ToString() + " 千米";
		}
		else
		{
			this.VehicleName.text = "-";
			this.EnginePower.text = "-hp";
			this.Property1.text = string.Empty;
			this.Property2.text = string.Empty;
			this.Property3.text = string.Empty;
			this.Property4.text = string.Empty;
			this.Mileage.text = "-km";
		}
	}
}
