/*
 * Plays the patient job and the road services through the example's input lines and reads the
 * results from labels, the vehicle and the local player. Each test here makes a new device, so
 * funds start at the 500 the expected sums build on. StartGame can first write a spawn cell into
 * vehicle 0's saved properties, then waits for the vehicle. The last test sends the patient
 * request directly to check the pay formula case by case.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 22 to 27: the patient job and the services on the road (fuel, toll, car wash, help, depot),
/// played with the example's input lines in the world of the shipped map; then the rules they rest
/// on: the patient's pay and the refusals when the funds are short. The ambulance starts in the cell
/// the vehicle's save names, as after an earlier game (first run: at the hospital, with the tutorial
/// patient next door in 1_2).
/// </summary>
public class RoadTests
{
	private static IWGameManager Game
	{
		get { return GameManager.Instance() as IWGameManager; }
	}

	/// <summary>
	/// Vehicle 0 in the menu's game data; tests change its saved fields before StartGame so the
	/// ambulance starts with them.
	/// </summary>
	private static VehicleProperties Vehicle
	{
		get { return MenuGameManager.Instance.GameData.GetVehicle(0); }
	}

	/// <summary>
	/// From the main menu into the world, the ambulance in the saved cell when one is given.
	/// </summary>
	private static void StartGame(string spawn = null)
	{
		// The spawn names a cell and a facing, such as "2_2 IWEast", and InDepot is cleared along
		// with it.
		if (spawn != null)
		{
			Vehicle.SpawnCell = spawn;
			Vehicle.InDepot = false;
		}
		Play.Do("click Start", "frames 60", "click Tilt");
		for (int i = 0; i < 2000 && (Game == null || Game.VIM == null); i++)
			Play.Do("frames 1");
		Play.Do("frames 60");
	}

	private static int Funds
	{
		get { return LocalPlayer.Instance().Funds; }
	}

	[Fact]
	public void APatientIsPickedUpKeptAliveDeliveredAndPaid()
	{
		Play.NewDevice();
		Play.Do("click Ok");
		StartGame();
		AmbulanceVehicle ambulance = Game.VIM as AmbulanceVehicle;

		// Entering the PickUp trigger and clicking the patient button takes the patient aboard and
		// removes its model from the cell.
		Play.Do("enter 1_2/Patient(Clone)/PickUp", "frames 5", "click PatientBtn", "frames 120");
		Assert.True(ambulance.IsPatient());
		Assert.Null(Program.Find("1_2/Patient(Clone)/Patient"));
		// The label reads seconds with an "s" suffix; over 90 frames (three seconds) it must drop
		// by 2 to 4, allowing for frame timing.
		int left = int.Parse(Play.Label("LifeSupportAmount").TrimEnd('s'));
		Play.Do("frames 90");
		Assert.InRange(int.Parse(Play.Label("LifeSupportAmount").TrimEnd('s')), left - 4, left - 2);

		Play.Do("enter Hospital(Clone)/Entrance", "frames 90", "click RewardBonus", "frames 30");
		// The reward label starts with a currency sign, which Substring(1) drops.
		int pay = int.Parse(Play.Label("Reward/Funds").Substring(1));
		Assert.InRange(pay, 38, 80);
		Play.Do("click RewardOk", "frames 60");
		// The HUD shows the starting 500 plus the pay, and patient 146 is no longer offered.
		Assert.Equal((500 + pay).ToString(), GameMenuHelper.Instance.Funds.text);
		Assert.False(ambulance.IsPatient());
		Assert.False(Game.GameData.GetPatientObjectDataNum(146).IsAvailable());
	}

	[Fact]
	public void FuelIsBoughtAtTheStationUpToTheChosenAmount()
	{
		Play.NewDevice();
		// The big tank leaves 40 litres of room above the 100 the tank holds.
		Play.Do("click Ok", "click Garage", "frames 60", "click GarageSheet/Panel/Upgrades", "frames 60",
			"click Upgrades/Panel/Upgrade4", "click Upgrades/Panel/Buy", "frames 30", "click Upgrades/Panel/Back", "frames 60",
			"click GarageSheet/Panel/Back", "frames 60");
		StartGame("2_2 IWEast");

		Play.Do("enter 2_2/Fuel station(Clone)", "click FuelBtn", "frames 60");
		// The slider starts at the 100 litres in the tank over the 140-litre capacity, about 0.71.
		Assert.Equal(100f / 140f, Program.Find("BuyFuel/Tank").GetComponent<UISlider>().value, 2);
		Play.Do("slide BuyFuel/Tank 0.9", "frames 1");
		// 0.9 of 140 is 126; less the 100 already in the tank, 26 litres are bought.
		Assert.Equal("26", Play.Label("BuyFuel/Liters"));
		Play.Do("click BuyFuel/BuyMoney", "frames 30");

		Assert.Equal("Fuel added!", Play.Label("Notification/Text"));
		Assert.Equal(126f, Game.VIM.GetFuelLevel(), 0);
		// The upgrade left 250 in funds; the fuel costs the price per litre times 26, truncated to
		// an int.
		Assert.Equal(250 - (int)(LocalPlayer.Instance().FuelPrice * 26), Funds);
	}

	[Fact]
	public void TheTollIsPaidAndTheGateOpens()
	{
		Play.NewDevice();
		Play.Do("click Ok");
		StartGame("1_1 IWWest");
		IWTollGate gate = Program.Find("1_1/Toll gate(Clone)").GetComponent<IWTollGate>();

		Play.Do("enter 1_1/Toll gate(Clone)", "click TollBtn", "frames 60");
		Assert.Equal("To continue on highway you have to pay toll fee!", Play.Label("Toll/Description"));
		Assert.Equal("Pay $10", Play.Label("Toll/TollPay/Label"));
		Play.Do("click TollPay", "frames 30");

		// Paying $10 takes 500 to 490, opens the gate by disabling its collider, and gives no
		// ticket on the highway.
		Assert.Equal(490, Funds);
		Assert.False(gate.GateCollider.enabled);
		Assert.Null(Program.Find("HUD/TollBtn"));
		Assert.False(Vehicle.Ticket);
	}

	[Fact]
	public void TheCarWashTakesTheDirtOff()
	{
		Play.NewDevice();
		Play.Do("click Ok");
		// Dirt is set in the save before the start; after the wash both the live vehicle and its
		// saved properties read 1.
		Vehicle.Dirt = 0.4f;
		StartGame("2_3 IWSouth");

		Play.Do("enter 2_3/Car wash(Clone)", "click CarwashBtn", "frames 60");
		Assert.Equal("Pay $100", Play.Label("Carwash/WashPay/Label"));
		Play.Do("click WashPay", "frames 60");

		Assert.Equal(1f, Game.VIM.Dirt);
		Assert.Equal(1f, Vehicle.Dirt);
		Assert.Equal(400, Funds);
	}

	[Fact]
	public void HelpPutsTheAmbulanceBackOnTheRoadWithFuel()
	{
		Play.NewDevice();
		Play.Do("click Ok");
		StartGame();
		// Drives, brakes and waits so the ambulance has moved off its spawn before help is called.
		Play.Do("press Tilt/Accelerator", "frames 90", "release Tilt/Accelerator", "press Tilt/Brake", "frames 60", "release Tilt/Brake", "frames 90");
		float fuel = Game.VIM.GetFuelLevel();

		Play.Do("click HelpButton", "frames 30", "click HelpPay", "frames 60");

		// The road's entry on the side the ambulance came in by (the spawn's, "0_2 IWNorth").
		Vector3 off = Game.VIM.transform.position - IWPlayer.Instance.Cell.TrafficNorthEntries[0].transform.position;
		// Help places the ambulance within 0.1 units of the cell's first north traffic entry on x
		// and z; height isn't checked.
		Assert.True(Mathf.Abs(off.x) < 0.1f && Mathf.Abs(off.z) < 0.1f);
		// Help adds 20 litres, allowing for float error just under that, and costs 100.
		Assert.InRange(Game.VIM.GetFuelLevel(), fuel + 19.99f, fuel + 20f);
		Assert.Equal(400, Funds);
	}

	[Fact]
	public void TheDepotShowsItsWorkshopAndHoldsTheClockWhileTheAmbulanceIsIn()
	{
		Play.NewDevice();
		Play.Do("click Ok", "click Depot", "frames 60", "click DepotSheet/Panel/Buy", "frames 30", "click DepotSheet/Panel/Back", "frames 60");
		StartGame("3_1 IWNorth");
		IWDepot depot = Program.Find("3_1/Depot(Clone)").GetComponent<IWDepot>();
		Transform ambulance = Game.VIM.transform;
		Vector3 road = ambulance.position;
		float time = IWClimate.Instance.TimeOfDay;

		// Parked on the depot floor, then back on the road.
		ambulance.position = depot.transform.Find("DepotGround").position + Vector3.up;
		Play.Do("frames 40");
		Assert.True(depot.InternalObjects[0].activeSelf);
		Assert.True(depot.DepConf.transform.Find("Burner").gameObject.activeSelf);
		Assert.False(depot.DepConf.transform.Find("Workbench").gameObject.activeSelf);
		Assert.False(IWManager.Instance.IsCellVisible("3_2"));
		Play.Do("frames 90");
		// Inside the depot the clock is held at 0.5.
		Assert.Equal(0.5f, IWClimate.Instance.TimeOfDay);

		ambulance.position = road;
		Play.Do("frames 40");
		Assert.False(depot.InternalObjects[0].activeSelf);
		// Back on the road the clock resumes from the time it had before, within 0.01, and then
		// advances again.
		Assert.InRange(IWClimate.Instance.TimeOfDay, time, time + 0.01f);
		float back = IWClimate.Instance.TimeOfDay;
		Play.Do("frames 90");
		Assert.True(IWClimate.Instance.TimeOfDay > back);
	}

	[Fact]
	public void AFerryGivesItsTicketAndAGateWithNoPriceOpensAtOnce()
	{
		Play.NewDevice();
		Play.Do("click Ok");
		StartGame("3_2 IWNorth");
		IWTollGate gate = Program.Find("3_2/Toll gate(Clone)").GetComponent<IWTollGate>();

		Play.Do("enter 3_2/Toll gate(Clone)", "click TollBtn", "frames 60");
		Assert.Equal("To continue on ferry you have to pay ticket fee!", Play.Label("Toll/Description"));
		Play.Do("click TollPay", "frames 30", "exit 3_2/Toll gate(Clone)");
		// The ferry fee leaves 480 and sets the vehicle's ticket.
		Assert.True(Vehicle.Ticket);
		Assert.Equal(480, Funds);

		// The custom data gives this gate no price, and Close plus 40 frames lets the ambulance
		// enter it again.
		gate.DeSerializeCustom(new List<object> { false, 0.0, true });
		gate.Close();
		Play.Do("frames 40", "enter 3_2/Toll gate(Clone)", "frames 5");
		// The gate opens on entry with no button and no charge.
		Assert.False(gate.GateCollider.enabled);
		Assert.Null(Program.Find("HUD/TollBtn"));
		Assert.Equal(480, Funds);
	}

	[Fact]
	public void ARunDryTankAsksForHelpWhichRefuelsWhereTheAmbulanceStands()
	{
		Play.NewDevice();
		Play.Do("click Ok");
		// An empty tank in the save brings up the message box as soon as the world starts.
		Vehicle.Fuel = 0f;
		StartGame();
		Assert.Equal("你没有油了，呼叫帮助", Play.Label("MessageBox/Message"));
		Vector3 stand = Game.VIM.transform.position;

		Play.Do("click MessageBox/Ok", "frames 60", "click HelpPay", "frames 60");
		// Help on an empty tank gives 20 litres and leaves the ambulance within 1 unit of where it
		// stood.
		Assert.Equal(20f, Game.VIM.GetFuelLevel());
		Assert.True((Game.VIM.transform.position - stand).magnitude < 1f);

		// The check is armed again: an empty tank asks once more.
		Game.VIM.AddFuel(-20f);
		// AddFuel(-20) empties the tank again, and within 30 frames the message appears once more.
		Play.Do("frames 30");
		Assert.Equal("你没有油了，呼叫帮助", Play.Label("MessageBox/Message"));
	}

	[Fact]
	public void FuelAndHelpAreRefusedWhenTheFundsAreShort()
	{
		Play.NewDevice();
		Play.Do("click Ok");
		Vehicle.Fuel = 60f;
		StartGame("2_2 IWEast");
		// Both the server-side and the local funds are set to 30, below the price of the fuel and
		// of help.
		APIManager.Instance.Funds = 30;
		LocalPlayer.Instance().Funds = 30;

		Play.Do("enter 2_2/Fuel station(Clone)", "click FuelBtn", "frames 60", "slide BuyFuel/Tank 1", "click BuyFuel/BuyMoney", "frames 30");
		Assert.Equal("Not enough money!", Play.Label("Notification/Text"));
		// The refused purchase leaves the tank at 60 within 1 litre.
		Assert.Equal(60f, Game.VIM.GetFuelLevel(), 1);

		Vector3 stand = Game.VIM.transform.position;
		Play.Do("frames 90", "click HelpButton", "frames 30", "click HelpPay", "frames 60");
		Assert.Equal("钱不够", Play.Label("Notification/Text"));
		Assert.True((Game.VIM.transform.position - stand).magnitude < 1f);
		Assert.Equal(30, Funds);
		Assert.Equal(30, APIManager.Instance.Funds);
	}

	[Fact]
	public void APatientPaysByCategoryAndDistanceWithABonusForTheLifeSupportLeft()
	{
		Play.NewDevice();
		GameDataProperties data = MenuGameManager.Instance.GameData;
		// Patient, distance in km, life support left in seconds.
		int[][] cases = { new[] { 146, 2, 10 }, new[] { 301, 2, 10 }, new[] { 146, 10, 0 } };

		// Each case sets distance and life support on the patient record, sends the patient
		// request and waits two frames for the answer.
		foreach (int[] c in cases)
		{
			PatientObjectData pod = data.GetPatientObjectDataNum(c[0]);
			pod.LastGPSDistance = c[1];
			pod.LifeSupport = c[2];
			// With the booster on, both bonus and pay are doubled.
			int factor = APIManager.Instance.Booster ? 2 : 1;
			int before = APIManager.Instance.Funds;
			APIResponse answer = null;
			APIManager.Instance.SendRequest("/patient/", new Dictionary<string, object> { { "id", 0 }, { "vid", 0 }, { "nr", c[0] } }, r => answer = r);
			Play.Do("frames 2");

			// Bonus = round(seconds × (0.4 + 0.2 × category)) × factor; for a category of 1 and 10
			// seconds: round(10 × 0.6) = 6.
			int bonus = Mathf.RoundToInt(c[2] * (0.4f + pod.Category * 0.2f)) * factor;
			Assert.Equal(bonus, SSTools.GetDictInt("bonus", answer.Dict));
			// The rest of the gain is the base pay: 45 to 54 per category plus 6 per km, times
			// 75/100 with integer division; for a category of 1 and 2 km that is 4275/100 = 42 to
			// 4950/100 = 49.
			Assert.InRange(APIManager.Instance.Funds - before - bonus,
				(45 * pod.Category + 6 * c[1]) * 75 / 100 * factor, (54 * pod.Category + 6 * c[1]) * 75 / 100 * factor);
		}
	}
}
