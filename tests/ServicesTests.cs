/*
 * Checks options, store purchases, offers, achievements and stats by playing input lines from the
 * main menu on a new device and reading the player's fields, labels and PlayerPrefs. Tests that
 * restart show that values outlive the app on the same device. The last four tests start no
 * device: they add achievement objects to AchievementManager and report named values, and
 * unlocking follows from those values, including ones reported before an achievement was added.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Jobs 11 and 13 to 16: options, in-app purchases, offers and ads, achievements and stats, played
/// with the example's input lines; then the achievement rules they rest on. Sign-in never succeeds,
/// so the game registers no achievement itself: the rule tests register them as a sign-in would.
/// </summary>
public class ServicesTests
{
	[Fact]
	public void OptionsAreAppliedAndKeptAfterARestart()
	{
		Play.NewDevice();
		Play.Do("click Ok", "click Options", "frames 60", "click Options/Panel/Advanced", "frames 60",
			"slide AdvOptions/Panel/Sensitivity 0.75", "click AdvOptions/Panel/DayNight", "click AdvOptions/Panel/Rain",
			"click AdvOptions/Panel/Shadows", "click AdvOptions/Panel/Mirrors", "click AdvOptions/Panel/Back", "frames 60",
			"slide Options/Panel/Music 0.8", "slide Options/Panel/SoundFx 0.25", "click Options/Panel/Wheel",
			"click Options/Panel/Low", "click Options/Panel/Automatic", "click Options/Panel/TrafficOff",
			"select Options/Panel/Language Chinese", "click Options/Panel/Back", "frames 60");

		// The music slider's 0.8 becomes the game manager's AudioSource volume, and Low is quality
		// level 0.
		Assert.Equal(0.8f, GameObject.Find("_GameManager_").GetComponent<AudioSource>().volume);
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.Equal(LightShadows.Soft, GameObject.Find("Directional Light").GetComponent<Light>().shadows);
		Assert.Equal("Chinese", Localization.language);

		Play.Restart();
		LocalPlayer p = LocalPlayer.Instance();
		// After a restart the profile holds every option; the sensitivity slider's 0.75 is stored
		// as 1.5, and each Advanced toggle clicked once reads 1.
		Assert.Equal(new object[] { 0.8f, 0.25f, InputMode.eWheel, Quality.eLow, GearboxType.eAutomatic, false, 1.5f, 1, 1, 1, 1 },
			new object[] { p.MusicVolume, p.SoundFxVolume, p.InputMode, p.GameQuality, p.Gearbox, p.Traffic, p.SSensitivity, p.DayNightType, p.RainMode, p.ShadowMode, p.MirrorMode });
		Assert.Equal("Chinese", PlayerPrefs.GetString("Language"));
	}

	[Fact]
	public void SoundFxTurnedDownToZeroSilencesTheDepot()
	{
		Play.NewDevice();
		Play.Do("click Ok", "click Options", "frames 60", "slide Options/Panel/SoundFx 0", "frames 60");
		// A sound effects volume of 0 carries through to the depot's audio source.
		Assert.Equal(0f, Program.Find("Depot/DepotAudio").GetComponent<AudioSource>().volume);
	}

	[Fact]
	public void DeleteSaveNeedsSignInAndTheRefusedCloudDeleteKeepsTheSave()
	{
		Play.NewDevice();
		Play.Do("click Ok", "click Options", "frames 60", "click Options/Panel/Advanced", "frames 60");
		Assert.Null(Program.Find("DeleteSave"));

		// The test's own sign-in: the Google Play Games stand-in never gives one.
		LocalPlayer.Instance().Services = true;
		Play.Do("click AdvOptions/Panel/Back", "frames 60", "click Options/Panel/Advanced", "frames 60",
			"click DeleteSave", "click Ok", "frames 10");
		// The refused cloud delete shows a notice, and the local save key stays.
		Assert.Equal("Unable to delete cloud save!", Play.Label("Notification/Text"));
		Assert.True(PlayerPrefs.HasKey("save"));
	}

	[Fact]
	public void AStorePurchaseIsRefusedUnpaidAndAPaidOneFailsTheReceiptCheck()
	{
		Play.NewDevice();
		Play.Do("click Ok", "click Garage", "frames 60", "click GarageSheet/Panel/Upgrades", "frames 60",
			"click Upgrades/Panel/Upgrade5", "click Upgrades/Panel/BuyIAP", "frames 30");
		// An unpaid purchase leaves nothing queued.
		Assert.Null(LocalPlayer.Instance().GetPurchase());

		// The next purchase is paid but still fails the receipt check, so funds stay at 500 and
		// the buy button remains.
		StandardPurchasingModule.PayNextPurchase = true;
		Play.Do("click Upgrades/Panel/BuyIAP", "frames 30");
		Assert.Null(LocalPlayer.Instance().GetPurchase());
		Assert.Equal("$500", Play.Label("Upgrades/Panel/Funds"));
		Assert.NotNull(Program.Find("Upgrades/Panel/BuyIAP"));
	}

	[Fact]
	public void QueuedPurchasesAreDeliveredAsFundsAndBooster()
	{
		Play.NewDevice();
		// Purchases queued on the player are delivered within 30 frames: one takes funds from 500
		// to 12500, the other turns the booster on, and both outlast a restart.
		LocalPlayer.Instance().AddPurchase(IAPManager.Instance.GetProduct("com.jallerel.eas.12k"));
		LocalPlayer.Instance().AddPurchase(IAPManager.Instance.GetProduct("com.jallerel.eas.b1"));
		Play.Do("frames 30");

		Assert.Equal("$12500", Play.Label("Welcome/Panel/Funds"));
		Assert.True(APIManager.Instance.Booster);
		Play.Restart();
		Assert.Equal("$12500", Play.Label("Welcome/Panel/Funds"));
		Assert.True(APIManager.Instance.Booster);
	}

	[Fact]
	public void AnOfferGoesToTheAdAndPaysOnlyWhenTheVideoCompletes()
	{
		Play.NewDevice();
		// 330 frames bring the offer button; accepting it opens the ad, and funds stay at 500
		// until the video completes.
		Play.Do("click Ok", "frames 330", "click OfferFunds", "click OfferOk", "frames 30");
		Assert.Equal("$500", Play.Label("Welcome/Panel/Funds"));

		// The ad stand-in completes no video: the test plays its completion.
		MFADManager.ShowVideo();
		Play.Do("frames 30");
		// Completion adds 100 and removes the offer.
		Assert.Equal("$600", Play.Label("Welcome/Panel/Funds"));
		Assert.Null(Program.Find("OfferFunds"));
	}

	[Fact]
	public void AnOfferNotTakenIsHiddenAndALaterOneComes()
	{
		Play.NewDevice();
		Play.Do("click Ok", "frames 330");
		Assert.NotNull(Program.Find("OfferFunds"));

		// hidden latches once the offer vanishes, and again becomes true when it shows after that;
		// checks come every 30 frames, up to 90 of them.
		bool hidden = false;
		bool again = false;
		for (int s = 0; s < 90 && !again; s++)
		{
			Play.Do("frames 30");
			bool shown = Program.Find("OfferFunds") != null;
			hidden |= !shown;
			again = hidden && shown;
		}
		Assert.True(again);
	}

	[Fact]
	public void AchievementReportsOfAPurchaseAreKeptInTheSave()
	{
		Play.NewDevice();
		// Buying the Rescue Van makes two vehicles and 450 spent; both counts are read back from
		// the save after the restart.
		Play.Do("click Ok", "click Garage", "frames 60", "click GarageSheet/Panel/Vehicles", "frames 60",
			"center Vehicles/Panel/Grid/Rescue Van", "click Vehicles/Panel/Buy", "frames 30");
		Play.Restart();

		Assert.Equal(2, Convert.ToInt32(AchievementManager.Instance.Serialize()["vehicle_count"]));
		Assert.Equal(450, Convert.ToInt32(AchievementManager.Instance.Serialize()["funds_spent"]));
	}

	[Fact]
	public void StatsQueuedOnADriveAreSentWhenTheMenuComesBack()
	{
		Play.NewDevice();
		Play.Do("click Ok", "frames 30");
		// A stats entry with distance 1500 is queued; loading the menu through LevelLoader sends
		// it, which empties the queue and adds 1500 to the mileage and to vehicle 0's distance.
		LocalPlayer.Instance().ActiveProfile.AddStats().Distance = 1500;
		Globals.NextLevelName = "Menu";
		SceneManager.LoadScene("LevelLoader");
		Assert.True(Program.RunToMainMenu());
		Play.Do("frames 60");

		Assert.Null(LocalPlayer.Instance().ActiveProfile.GetNextStats());
		Assert.Equal(1500, LocalPlayer.Instance().TotalMileage);
		Assert.Equal(1500, ((LocalVehicle)APIManager.Instance.Vehicles[0])._distance);
	}

	[Fact]
	public void ThresholdAchievementsUnlockAtTheirValueAlsoFromAValueReportedBefore()
	{
		AchievementManager am = AchievementManager.Instance;
		// 3000 is reported before the achievements are added; Paycheck unlocks as soon as it is
		// added.
		am.Report("funds_earned", 3000);
		Achievement_Paycheck paycheck = new Achievement_Paycheck();
		Achievement_NeedMoreMoney more = new Achievement_NeedMoreMoney();
		am.Add(paycheck);
		am.Add(more);
		Assert.True(paycheck.Unlocked);

		am.Report("funds_earned", 29999);
		// NeedMoreMoney unlocks at 30000: 29999 leaves it locked.
		Assert.False(more.Unlocked);
		am.Report("funds_earned", 30000);
		Assert.True(more.Unlocked);
	}

	[Fact]
	public void CombinedAchievementsNeedAPatientOnBoard()
	{
		AchievementManager am = AchievementManager.Instance;
		Achievement_ChrisCrash crash = new Achievement_ChrisCrash();
		Achievement_Polished polished = new Achievement_Polished();
		am.Add(crash);
		am.Add(polished);

		// With no patient on board, a crash of 80 and a wash unlock neither achievement.
		am.Report("patient_on_board", false);
		am.Report("crash", 80);
		am.Report("washed", true);
		Assert.False(crash.Unlocked || polished.Unlocked);

		am.Report("patient_on_board", true);
		// With a patient on board, a crash of 49 is still below the 50 needed.
		am.Report("crash", 49);
		Assert.False(crash.Unlocked);
		am.Report("crash", 50);
		am.Report("washed", true);
		Assert.True(crash.Unlocked && polished.Unlocked);
	}

	[Fact]
	public void NotEnoughTimeUnlocksOnADeliveryWithUnderTenSecondsLeftAfterRefuelling()
	{
		AchievementManager am = AchievementManager.Instance;
		Achievement_NotEnoughTime time = new Achievement_NotEnoughTime();
		am.Add(time);

		// Patient on board, a refuel, then 9 seconds left, under ten, unlocks it.
		am.Report("patient_on_board", true);
		am.Report("fill_fuel", true);
		am.Report("time_remaining", 9);
		Assert.True(time.Unlocked);
	}

	[Fact]
	public void IncrementAchievementsUnlockWhenTheTotalReachesTheirSteps()
	{
		AchievementManager am = AchievementManager.Instance;
		Achievement_Beginner beginner = new Achievement_Beginner();
		Achievement_BabySteps baby = new Achievement_BabySteps();
		am.Add(beginner);
		am.Add(baby);

		// 9 patients and a distance of 40 leave both locked; the next reports, 10 and 100, unlock
		// both.
		am.Report("total_patients", 9);
		am.Report("distance", 40);
		Assert.False(beginner.Unlocked || baby.Unlocked);

		am.Report("total_patients", 10);
		am.Report("distance", 100);
		Assert.True(beginner.Unlocked && baby.Unlocked);
	}
}
