/*
 * Shows an upgrade on three labels: its name, a description of its engine, gearbox and fuel-tank
 * changes, and the item it depends on. GetDescription appends each part that is present to one
 * string and puts a comma in front of a part only when the string is already non-empty.
 */
using UnityEngine;

public class LCDUpgrade : MonoBehaviour
{
	public UILabel Property1;

	public UILabel Property2;

	public UILabel Property3;

	public void Set(UpgradeProperties p, VehicleProperties vp)
	{
		if (p)
		{
			this.Property1.text = p.Name;
			this.Property2.text = this.GetDescription(p, vp);
			if (p.DependsOn != null)
			{
				this.Property3.text = "需要'" + p.DependsOn.Name + "'";
			}
			else
			{
				this.Property3.text = string.Empty;
			}
		}
		else
		{
			this.Property1.text = string.Empty;
			this.Property2.text = string.Empty;
			this.Property3.text = string.Empty;
		}
	}

	private string GetDescription(UpgradeProperties p, VehicleProperties vp)
	{
		string text = string.Empty;
		if (p.Engine != null)
		{
			if (p.Engine.TorqueCurve != null)
			{
				int power;
				int rpm;
				// GetMaxPower yields the curve's peak power and the rpm at that peak; the plus
				// sign goes in front only when the power is positive.
				EngineData.GetMaxPower(p.Engine.TorqueCurve, out power, out rpm);
				if (power > 0)
				{
					text += "+";
				}
				text = text + power.ToString() + "生命";
				text = text + " @" + rpm.ToString() + "每分钟转速";
			}
			if (p.Engine.FuelConsumption != 0f)
			{
				if (text.Length > 0)
				{
					text += ", ";
				}
				text = ((p.Engine.FuelConsumption <= 0f) ? (text + "-") : (text + "+"));
				// The change is shown as a percentage of the vehicle's fuel consumption, with the
				// sign dropped and added back above; e.g. -0.5 against 2.0 gives -25, shown as
				// "-25%".
				text = text + Mathf.Abs(Mathf.RoundToInt(p.Engine.FuelConsumption * 100f / vp.GetFuelConsumption())).ToString() + "% 燃油率";
			}
		}
		if (p.Gearbox != null)
		{
			if (p.Gearbox.Gears.Length > 2)
			{
				if (text.Length > 0)
				{
					text += ", ";
				}
				// The count leaves out two entries of Gears, so a five-entry array reports 3.
				text = text + (p.Gearbox.Gears.Length - 2).ToString() + " 齿轮比";
			}
			if (text.Length > 0)
			{
				text += ", ";
			}
			text = string.Concat(new string[]
			{
				text,
				p.Gearbox.FinalDrive.ToString(),
				" 最后转速, ",
				p.Gearbox.ShiftTime.ToString(),
				" 班次时间"
			});
		}
		if (p.FuelTank != 0f)
		{
			if (text.Length > 0)
			{
				text += ", ";
			}
			text = text + "+" + p.FuelTank.ToString() + "升";
		}
		return text;
	}
}
