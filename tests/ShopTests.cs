/*
 * Plays the garage and depot shops through simulated taps and frame waits, then checks the funds
 * labels, sheet texts and the garage model's parts. Each test starts from Play.NewDevice and buys
 * one item. Most then call Play.Restart to confirm the purchase was stored and loaded again. The
 * private helpers read state shared with the game: vehicle data from the scene's
 * GameDataProperties, the garage sheet's vehicle model and the name of the active sheet. The last
 * test also sends a purchase request to the server path directly and reads the reply through a
 * callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 3 to 10: the garage and its shop sheets, played with the example's input lines. The player
/// starts with $500; item ids are the example catalogue's (Ambulance 10xx, Rescue Van 11xx).
/// </summary>
public class ShopTests
{
	/// <summary>
	/// Reads vehicle data from the GameDataProperties object found in the scene, so after
	/// Play.Restart it gives what was loaded.
	/// </summary>
	private static VehicleProperties Vehicle(int id)
	{
		return Object.FindObjectOfType<GameDataProperties>().GetVehicle(id);
	}

	/// <summary>
	/// The vehicle model the garage sheet shows; tests read its parts to see what was fitted, apart
	/// from the saved data.
	/// </summary>
	private static VehicleInputManager GarageVehicle()
	{
		return MenuGameManager.Instance.GarageSheet.VIM;
	}

	/// <summary>
	/// Name of the sheet now open, used to tell whether a button left the garage and whether Back
	/// returned to it.
	/// </summary>
	private static string ActiveSheet()
	{
		return MenuGameManager.Instance.SheetManager.ActiveSheet.name;
	}

	[Fact]
	public void ABoughtVehicleBecomesTheActiveOneAndStaysAfterARestart()
	{
		Play.NewDevice();
		Play.Do("click Garage", "frames 60", "click GarageSheet/Panel/Upgrades", "frames 60", "click Upgrades/Panel/Back", "frames 60",
			"click GarageSheet/Panel/Vehicles", "frames 60",
			"center Vehicles/Panel/Grid/Rescue Van", "click Vehicles/Panel/Buy", "frames 30");

		// Starting from $500, $50 left means the van cost $450, and VehicleID 1 shows the bought
		// van became the active one.
		Assert.Equal("$50", Play.Label("Vehicles/Panel/Funds"));
		Assert.Equal(1, LocalPlayer.Instance().VehicleID);
		// The upgrades reopened show the new vehicle's first upgrade and what it costs.
		Play.Do("click Vehicles/Panel/Back", "frames 60", "click GarageSheet/Panel/Upgrades", "frames 60");
		Assert.Equal("$600", Play.Label("Upgrades/Panel/ItemPrice"));
		// With $50 in hand the $600 upgrade is locked, and the locked text carries the $550 still
		// missing (600 − 50).
		Assert.Equal("$550 需要", Play.Label("Upgrades/Panel/Locked/Text"));

		// Name, engine figure and funds must all survive the restart.
		Play.Restart();
		Play.Do("click Garage", "frames 60");
		Assert.Equal("Rescue Van", Play.Label("GarageSheet/Panel/LCD/VehicleName"));
		Assert.Equal("169生命", Play.Label("GarageSheet/Panel/LCD/EnginePower"));
		Assert.Equal("$50", Play.Label("GarageSheet/Panel/Funds"));
	}

	[Fact]
	public void ABoughtUpgradeRaisesTheVehicleFiguresAndIsKept()
	{
		Play.NewDevice();
		Play.Do("click Garage", "frames 60", "click GarageSheet/Panel/Upgrades", "frames 60");
		// Before anything is picked, the sheet shows the first upgrade's figures.
		Assert.Equal("+11生命 @5500每分钟转速, +4% 燃油率", Play.Label("Upgrades/Panel/LCD/Property2"));
		// The eco kit changes no power, only the fuel use.
		Play.Do("click Upgrades/Panel/Upgrade5");
		Assert.StartsWith("-", Play.Label("Upgrades/Panel/LCD/Property2"));
		// Upgrade1 is selected last, so it is the one Buy acts on.
		Play.Do("click Upgrades/Panel/Upgrade1");

		Play.Do("click Upgrades/Panel/Buy", "frames 30", "click Upgrades/Panel/Back", "frames 60");
		// $200 left from $500: the bought upgrade cost $300, and the engine figure on the garage
		// LCD rises with it.
		Assert.Equal("$200", Play.Label("GarageSheet/Panel/Funds"));
		Assert.Equal("151生命", Play.Label("GarageSheet/Panel/LCD/EnginePower"));

		Play.Restart();
		Play.Do("click Garage", "frames 60");
		Assert.Equal("151生命", Play.Label("GarageSheet/Panel/LCD/EnginePower"));
	}

	[Fact]
	public void BoughtWheelsAreFittedToTheGarageVehicleAndKept()
	{
		Play.NewDevice();
		Play.Do("click Garage", "frames 60", "click GarageSheet/Panel/Wheels", "frames 60",
			"center Wheels/Panel/Grid/Alloy wheels", "click Wheels/Panel/Buy", "frames 30",
			"click Wheels/Panel/Back", "frames 60");
		// $150 left: the wheels cost $350.
		Assert.Equal("$150", Play.Label("GarageSheet/Panel/Funds"));

		Play.Restart();
		// The saved wheel choice and the garage model's first front wheel must hold the same mesh;
		// Assert.Same compares references, not contents.
		WheelProperties alloy = Vehicle(0).GetWheel();
		Assert.Equal("Alloy wheels", alloy.Name);
		Assert.Same(alloy.FrontMesh, GarageVehicle().GetComponent<Axles>().frontAxle.wheels[0].model.GetComponent<MeshFilter>().mesh);
	}

	[Fact]
	public void ABoughtPaintIsOnTheGarageVehicleAndKept()
	{
		Play.NewDevice();
		Play.Do("click Garage", "frames 60", "click GarageSheet/Panel/Paints", "frames 60",
			"center Paints/Panel/Grid/Red", "click Paints/Panel/Buy", "frames 30",
			"click Paints/Panel/Back", "frames 60");
		// $350 left: the paint cost $150, and the first paint target is shown on the garage model.
		Assert.Equal("$350", Play.Label("GarageSheet/Panel/Funds"));
		Assert.True(GarageVehicle().PaintDirtTargets[0].gameObject.activeInHierarchy);

		Play.Restart();
		// After the restart, the target's first material carries the paint's name.
		Assert.Equal("Red", GarageVehicle().PaintDirtTargets[0].sharedMaterials[0].name);
	}

	[Fact]
	public void BoughtBeaconsAreEquippedGiveTheirAchievementAndAreKept()
	{
		Play.NewDevice();
		Play.Do("click Garage", "frames 60", "click GarageSheet/Panel/AccessoryTypes", "frames 60",
			"click Accessories/Panel/Beacons", "frames 60",
			"center AccessoryItems/Panel/Grid/LED beacons", "click AccessoryItems/Panel/Buy", "frames 30",
			"click AccessoryItems/Panel/Back", "frames 60", "click Accessories/Panel/Back", "frames 60");
		// $100 left: the beacons cost $400, and buying them also sets the "beacons" entry of the
		// achievement data.
		Assert.Equal("$100", Play.Label("GarageSheet/Panel/Funds"));
		Assert.Equal(true, AchievementManager.Instance.Serialize()["beacons"]);

		Play.Restart();
		// 1041 lies in the Ambulance's 10xx id range, so the beacons were stored on vehicle 0.
		Assert.Equal(1041, Vehicle(0).GetAccessory(AccessoryType.eBeacons));
		Transform accessories = GarageVehicle().AccessoryRoot.transform;
		// Only the bought beacon set is shown on the model; the standard set is hidden.
		Assert.True(accessories.Find("LED beacons").gameObject.activeSelf);
		Assert.False(accessories.Find("Standard beacons").gameObject.activeSelf);
	}

	[Fact]
	public void BoughtLifeSupportIsInTheGarageVehicleAndKept()
	{
		Play.NewDevice();
		Play.Do("click Garage", "frames 60", "click GarageSheet/Panel/LifeSupportBtn", "frames 60");
		// The life-support bonus is shown on the sheet before buying.
		Assert.Equal("+10% 生命支持", Play.Label("LifeSupport/Panel/LCD/Property2"));

		Play.Do("click LifeSupport/Panel/Buy", "frames 30", "click LifeSupport/Panel/Back", "frames 60");
		// $300 left: life support cost $200, and the garage LCD then lists the bonus as its fourth
		// property.
		Assert.Equal("$300", Play.Label("GarageSheet/Panel/Funds"));
		Assert.Equal("+10% 生命支持", Play.Label("GarageSheet/Panel/LCD/Property4"));

		Play.Restart();
		Play.Do("click Garage", "frames 60");
		// The stretcher under the model's Interior shows that the life support was kept.
		Assert.True(GarageVehicle().transform.Find("Interior/Stretcher").gameObject.activeSelf);
	}

	[Fact]
	public void ABoughtDepotPartStandsInTheDepotAndIsKept()
	{
		Play.NewDevice();
		Play.Do("click Depot", "frames 60", "click DepotSheet/Panel/Buy", "frames 30");
		// No part is chosen before Buy; $200 left means the part bought cost $300.
		Assert.Equal("$200", Play.Label("DepotSheet/Panel/Funds"));

		Play.Restart();
		Assert.NotNull(Program.Find("Depot/Burner"));
		Assert.Null(Program.Find("Depot/Workbench"));
	}

	[Fact]
	public void TheGarageOpensEachSheetAndWashesTheVehicleThroughTheWashOffer()
	{
		Play.NewDevice();
		// Dirty from a drive: the garage shows it so, and offers a wash now and then.
		Vehicle(0).Dirt = 0.05f;
		// The first start's notice stops the game clock until it is closed.
		Play.Do("click Ok", "click Garage", "frames 60");
		// The garage model takes its dirt from the saved vehicle.
		Assert.Equal(0.05f, GarageVehicle().Dirt);
		// Each garage button must open another sheet, and Back must return to the garage sheet
		// before the next button is tried.
		foreach (string button in new[] { "Vehicles", "Upgrades", "Wheels", "Paints", "AccessoryTypes", "LifeSupportBtn" })
		{
			Play.Do("click GarageSheet/Panel/" + button, "frames 60");
			Assert.NotEqual("GarageSheet", ActiveSheet());
			Play.Do("click Back", "frames 60");
			Assert.Equal("GarageSheet", ActiveSheet());
		}

		// Waits up to 300 rounds of 150 frames (45,000 frames) for the dirt to reach 1, and stops
		// early once it does.
		for (int i = 0; i < 300 && Vehicle(0).Dirt < 1f; i++)
		{
			Play.Do("frames 150");
			// Whichever of the two offers is on screen is taken; if neither shows, the round just
			// waits.
			string offer = Program.Find("OfferWash") != null ? "OfferWash" : Program.Find("OfferFunds") != null ? "OfferFunds" : null;
			if (offer != null)
			{
				// The offer is confirmed, then ShowVideo plays the video through, and five frames
				// pass before the next round.
				Play.Do("click " + offer, "frames 15", "click OfferOk", "frames 15");
				// The player watches the video to its end: the ad's own call.
				MFADManager.ShowVideo();
				Play.Do("frames 5");
			}
		}
		// The saved data and the garage model must both end at 1.
		Assert.Equal(1f, Vehicle(0).Dirt);
		Assert.Equal(1f, GarageVehicle().Dirt);
	}

	[Fact]
	public void APurchaseBeyondTheFundsIsRefused()
	{
		Play.NewDevice();
		// Two quick taps: the ECU ($300), then the big tank ($250) before the first answer is in.
		Play.Do("click Garage", "frames 60", "click GarageSheet/Panel/Upgrades", "frames 60",
			"click Upgrades/Panel/Buy", "click Upgrades/Panel/Upgrade4", "click Upgrades/Panel/Buy", "frames 120");

		// $500 − $300 leaves $200, less than the tank's $250, so the second buy is refused with a
		// notice and the funds stay at $200.
		Assert.Equal("Not enough funds!", Play.Label("Notification/Text"));
		Assert.Equal("$200", Play.Label("Upgrades/Panel/Funds"));
		Assert.False(Vehicle(0).Upgrades[3].Owned);

		APIResponse answer = null;
		// A direct request for vehicle 2; the reply comes back through the callback.
		Dictionary<string, object> buy = new Dictionary<string, object> { { "itemid", 2 }, { "id", 0 } };
		APIManager.Instance.SendRequest("/buyvehicle/", buy, r => answer = r);
		// Two frames let the reply arrive; until then answer stays null, so reading Error any
		// earlier would throw.
		Play.Do("frames 2");
		// With $200, the server refuses vehicle 2 with errNoFunds and the vehicle stays unowned.
		Assert.Equal("errNoFunds", answer.Error);
		Assert.False(Vehicle(2).Owned);
	}
}
