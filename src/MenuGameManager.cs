/*
 * Runs the main menu scene. Awake finds or creates the persistent game-data object and publishes
 * the singleton. Start loads or seeds the local save and hands the shared player, API and data
 * objects to every MenuSheet under Sheets, and Update shows the first sheet a few frames later.
 * Each frame, Update also sends queued store purchases and refunds to the server, whose replies
 * rewrite owned items, vehicles and IAP flags. Two vp_Timer chains run in the background, one
 * uploading queued stats batches and one cycling the ad offer buttons, and OnDestroy cancels both.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using TMPro;

public class MenuGameManager : MonoBehaviour
{
  public GameObject GameDataPrefab;
  public MenuSheetManager SheetManager;
  public GameObject Sheets;
  public WelcomeSheet WelcomeSheet;
  public GarageSheet GarageSheet;
  public Light MainLight;
  public OfferUI Offer;
  public UIButton[] OfferBtns;

  public AudioSource MenuAudio;
  public AudioSource RadioChatter;
  public Animator[] Patients;

  public UIWidget UIBase;

  private vp_Timer _syncStatsTimer;
  private vp_Timer _offerTimer;

  private MenuSheet _firstSheet = null;

  private bool _initialized = false;
  private int _initFrame = -1;

  private APIManager _api;
  private GameDataProperties _data;
  private LocalPlayer _local;

  private UIButton _currentOffer;

  private static MenuGameManager __instance;

  public static MenuGameManager Instance
  {
    get { return __instance; }
  }

  public LocalPlayer LocalPlayer
  {
    get { return _local; }
  }

  public GameDataProperties GameData
  {
    get { return _data; }
  }

  private void Awake()
  {
    // important to have this first (other scripts in Start use it)
    UIHelper.Instance.Clear();

    // Reuses the game-data object if an earlier scene left one named _GameData_; otherwise creates
    // it from the prefab under that name so later scenes find the same object.
    GameObject data = GameObject.Find("_GameData_");
    if (data == null)
    {
      data = Instantiate(GameDataPrefab);
      data.name = "_GameData_";
    }

    _data = data.GetComponent<GameDataProperties>();

    // A field of view of 75 is set only when the long side over the short side is below 1.5, in
    // either orientation. For example, 1024x768 gives 1.33 and is widened, while 1920x1080 gives
    // 1.78 and keeps the camera's own value.
    if (Screen.width > Screen.height)
    {
      // extra wide or narrow
      if ((float)Screen.width / (float)Screen.height < 1.5f)
      {
        Camera.main.fieldOfView = 75f;
      }
    }
    else
    {
      // portrait
      if ((float)Screen.height / (float)Screen.width < 1.5f)
      {
        Camera.main.fieldOfView = 75f;
      }
    }

    __instance = this;
  }

  void Start()
  {
    // saveLoaded is true only when this Start performs the load, so it stays false on later menu
    // visits where the save is already in memory.
    bool saveLoaded = false;
    bool freshGame = false;

    _local = global::LocalPlayer.Instance();
    _api = APIManager.Instance;

    MenuSheet[] sheets = Sheets.GetComponentsInChildren<MenuSheet>(true);

    if (!_local.SaveGameLoaded)
    {
      // A failed load is treated as a new game: quality defaults are chosen from device memory,
      // and the vehicle at the player's current VehicleID is marked owned.
      if (!_local.Load(_data))
      {
        Debug.Log("Unable to load saved data!");

        // for the first time it's always over-written
        if (Globals.IsLowMemory())
        {
          _local.GameQuality = Quality.eLow;
          _local.Traffic = false;
          _local.ShadowMode = 2;
          MainLight.shadows = LightShadows.None;
          QualitySettings.SetQualityLevel(0, true);
        }
        else
        {
          QualitySettings.SetQualityLevel(1, true);
        }

        VehicleProperties standardvehicle = _data.GetVehicle(_local.VehicleID);
        if (standardvehicle != null)
        {
          standardvehicle.Owned = true;
        }

        freshGame = true;
      }

      saveLoaded = true;
      _local.SaveGameLoaded = true;
    }

    NGUITools.soundVolume = 1;
    _local.RealGameplay = true;
    GetComponent<TweenVolume>().to = _local.MusicVolume;
    // Every sheet, including inactive ones found through the true flag, receives the same manager,
    // API, player and data references before any sheet is shown.
    foreach (MenuSheet sheet in sheets)
    {
      sheet.Initialize(SheetManager, _api, _local, _data);
    }

    _firstSheet = WelcomeSheet;
    GarageSheet.SpawnVehicle(_local.VehicleID);

    // The stats upload chain starts only when the save was already loaded before this Start ran,
    // not on the run that just loaded it.
    if (!saveLoaded)
    {
      _syncStatsTimer = vp_Timer.In(1.0f, SyncronizeStats);
    }

    if (freshGame)
    {
      MessageManager.Instance.AddMessage("We use device identifiers to personalise your profile and ads.");
    }

    // The first offer check fires 5 to 10 seconds after the menu opens; OnOfferTimer then keeps
    // rescheduling itself.
    _offerTimer = vp_Timer.In(Random.Range(5f, 10f), OnOfferTimer);

    // A random start time and speed keep the patient animations from playing in lockstep.
    foreach (Animator anim in Patients)
    {
      anim.Play("Idle", 0, Random.Range(0f, 1f));
      anim.speed = Random.Range(0.8f, 1.1f);
    }
  }

  void Update()
  {
    // On the first Update the target is set five frames ahead. The first sheet is activated on
    // exactly that frame, since frameCount rises by one per Update.
    if (_initFrame == -1)
    {
      // have to wait for the local player because we need to set the volume settings
      _initFrame = Time.frameCount + 5;
    }

    if (!_initialized && _initFrame == Time.frameCount)
    {
      _initialized = true;
      SheetManager.ActivateSheet(_firstSheet, true);
    }

    // Escape exits from the welcome sheet. On any other SSMenuSheet it goes back, but only if that
    // sheet has a PrevSheet.
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      if (SheetManager.ActiveSheet == WelcomeSheet)
      {
        WelcomeSheet.OnExitGame();
      }
      else
      {
        SSMenuSheet sheet = SheetManager.ActiveSheet as SSMenuSheet;

        if (sheet && sheet.PrevSheet != null)
        {
          sheet.OnPrevButton();
        }
      }
    }

    if (Input.GetKeyDown(KeyCode.L))
    {
      GarageSheet.VIM.GetComponent<AlarmBeacons>().Activate(true);
    }

    // check for server iap updates
    if (_local.Online)
    {
      // The purchase is removed from the local queue and the save is written before the server
      // call, so the purchase is sent once even though this code runs every frame.
      Product purchase = _local.GetPurchase();
      if (purchase != null)
      {
        _local.RemovePurchase(purchase);
        _local.Save(_data);

        SendIAPServer(purchase, purchase.receipt);
      }

      // A refund relocks the product locally at once, then asks the server for the current
      // inventory, which OnIAPRefundedCompleted applies.
      Product refund = _local.GetRefund();
      if (refund != null)
      {
        MessageManager.Instance.AddMessage("'" + refund.metadata.localizedTitle + "' has been refunded!");
        _data.LockLocalIap(refund.definition.id, _local);

        var post = new Dictionary<string, object>();
        post.Add("id", _local.ActiveProfile.ID);
        post.Add("iapid", refund.definition.id);

        _api.SendRequest("/refundiap/", post, OnIAPRefundedCompleted, refund.definition.id);
      }
    }

    if (RadioChatter && MenuAudio)
    {
      // Keeps the radio at half the menu music volume every frame, so it follows the music's
      // volume tween.
      RadioChatter.volume = MenuAudio.volume / 2;
    }
  }

  void SendIAPServer(Product item, string receipt)
  {
    // The product is unlocked locally before the server confirms, and OnIAPServerCompleted relocks
    // it if the receipt is rejected. The Product travels as request context so the callback can
    // complete or relock it.
    _data.UnlockLocalIap(item.definition.id, _local);

    var post = new Dictionary<string, object>();
    post.Add("id", _local.ActiveProfile.ID);
    post.Add("iapid", item.definition.id);
    post.Add("store", 0);
    post.Add("receipt", receipt);

    _api.SendRequest("/iap/", post, OnIAPServerCompleted, item);
  }

  void OnIAPRefundedCompleted(APIResponse r)
  {
    if (r.IsResponseSuccess())
    {
      SSMenuSheet sheet = SheetManager.ActiveSheet as SSMenuSheet;

      // fist update items and vehicles to match server data
      bool bNeedReset = false;

      // Items are cleared and rebuilt from the server list; JSON numbers arrive as long, hence the
      // casts. UpdateActiveItems reports whether the garage must reset its shown properties.
      if (r.Dict.Contains("items"))
      {
        _local.ClearItems();

        foreach (long item in r.Dict["items"] as System.Collections.IList)
        {
          _local.AddItem((int)item);
        }

        bNeedReset = _data.UpdateActiveItems();
      }

      // Each entry holds id, patients and mileage in that order, and each listed vehicle is marked
      // owned with the server's counts.
      if (r.Dict.Contains("vehicles"))
      {
        bool hasVehOwned = false;

        VehicleProperties firstVeh = null;
        System.Collections.IList list = r.Dict["vehicles"] as System.Collections.IList;
        foreach (System.Collections.IList veh in list)
        {
          int id = (int)((long)veh[0]);
          int patients = (int)((long)veh[1]);
          int mileage = (int)((long)veh[2]);

          VehicleProperties v = _data.GetVehicle(id);
          if (id == _local.VehicleID)
          {
            hasVehOwned = true;
          }

          v.Owned = true;
          v.Patients = patients;
          v.Mileage = mileage;

          if (firstVeh == null)
          {
            firstVeh = v;
          }
        }

        // If the selected vehicle is missing from the server list, the first listed vehicle is
        // selected and respawned. Otherwise, only a changed item set triggers ResetProperties.
        if (!hasVehOwned && firstVeh != null)
        {
          // do local switch
          _local.VehicleID = firstVeh.ID;
          GarageSheet.SpawnVehicle(_local.VehicleID);
        }
        else if (bNeedReset)
        {
          GarageSheet.ResetProperties();
        }
      }

      // IAP flags are replaced wholesale: cleared first, then refilled from the server's iap list
      // when one is present.
      _local.ClearIap();

      if (r.Dict.Contains("iap"))
      {
        foreach (string iap in r.Dict["iap"] as System.Collections.IList)
        {
          _local.AddIap(iap);
        }
      }

      if (sheet)
      {
        sheet.OnBuyIAPCompleted(r);
      }
    }
    else
    {
      SheetManager.Notification.Add(r.Error, true);
    }
  }

  void OnIAPServerCompleted(APIResponse r)
  {
    if (r.IsResponseSuccess())
    {
      Product purchase = r.Context as Product;

      // Funds are overwritten with the server value rather than added to. The save is written
      // before the store is told the purchase is complete.
      string iapid = SSTools.GetDictString("iapid", r.Dict);
      _local.AddIap(iapid);
      _local.Funds = SSTools.GetDictInt("funds", r.Dict);
      _local.Save(_data);

      // Free products are not confirmed with the store through IAPManager.
      if (!_local.IsFreeIap(iapid))
      {
        IAPManager.Instance.CompletePurchase(purchase);
      }

      SSMenuSheet sheet = SheetManager.ActiveSheet as SSMenuSheet;

      // Unlike the refund path, items and vehicles are only added here and never cleared.
      if (r.Dict.Contains("items"))
      {
        foreach (long item in r.Dict["items"] as System.Collections.IList)
        {
          _local.AddItem((int)item);
        }
      }

      if (r.Dict.Contains("vehicles"))
      {
        foreach (System.Collections.IList veh in r.Dict["vehicles"] as System.Collections.IList)
        {
          VehicleProperties v = _data.GetVehicle((int)((long)veh[0]));
          if (v != null)
          {
            v.Owned = true;
          }
        }
      }

      SheetManager.Notification.Add("Thank you!\nPurchase Successful!", true);

      if (sheet)
      {
        sheet.UpdateFunds();
        sheet.OnBuyIAPCompleted(r);
      }
    }
    else if (r.Error == "errIAPReceipt")
    {
      // A rejected receipt undoes the local unlock made in SendIAPServer and saves.
      Product rejected = r.Context as Product;
      if (rejected != null)
      {
        _data.LockLocalIap(rejected.definition.id, _local);
        _local.Save(_data);
      }
    }
    else if (r.Error == "errFreeIAP")
    {
      MessageManager.Instance.AddMessage("Sorry, this free product promotion has ended.\n\nJalleRel Team");
      _local.ClearFreeIap();
    }
    else
    {
      MessageManager.Instance.AddMessage("Sorry, there has been a problem to receive your purchase. Don't worrie, make sure you are connected to Insternet & restart the game! For more info please write to support@studio.example\n\nJalleRel Team");
    }
  }

  private void SyncronizeStats()
  {
    Profile pro = _local.ActiveProfile;

    // Returns without rescheduling when there is no unique id or the player is offline, which ends
    // the upload chain for this menu visit.
    if (string.IsNullOrEmpty(pro.UniqueId) || !_local.Online) return;

    // One batch is sent per call, and the success callback schedules the next call. Batches
    // therefore go out one at a time, about a second apart, until GetNextStats returns null.
    Stats stats = pro.GetNextStats();

    if (stats != null)
    {
      var post = new Dictionary<string, object>();
      post.Add("id", pro.ID);
      post.Add("serial", pro.StatSerial);
      post.Add("stats", stats.StatDict);

      // save post
      if (!_local.ServerSaved)
      {
        // The full save and its serial are attached until the server has accepted one; after that,
        // ServerSaved keeps them out of the request.
        string save = _local.GetSaveForServer(_data);
        post.Add("save", save);
        post.Add("ss", global::LocalPlayer.GetSaveSerial(save, _local.ActiveProfile.SaveKey, _api.Offset));
      }

      // The closure captures this profile and batch, so the callback removes exactly the batch
      // that was sent.
      _api.SendRequest("/stats/", post, delegate(APIResponse r)
        {
          SyncStatsCallback(r, pro, stats);
        });
    }
  }

  void SyncStatsCallback(APIResponse r, Profile pro, Stats stats)
  {
    if (r.IsResponseSuccess())
    {
      // delete current stat
      _local.TotalMileage += stats.Distance;
      // The server's serial is stored for the next request, and the batch's distance is added to
      // the lifetime mileage.
      pro.StatSerial = SSTools.GetDictInt("serial", r.Dict);
      pro.RemoveStats(stats);
      _local.ServerSaved = true;
      _local.Save(_data);

      _syncStatsTimer = vp_Timer.In(1.0f, SyncronizeStats);
    }
    else if (r.Error == "errSerial" || r.Error == "errNoVehicle")
    {
      // rejected by server!
      _local.ServerSaved = true;
      // On these errors, as on any other error below, the batch is dropped and no new sync is
      // scheduled.
      pro.RemoveStats(stats);
      _local.Save(_data);
    }
    else
    {
      // unable to sync for other reason
      pro.RemoveStats(stats);
      _local.Save(_data);
    }
  }

  public void OnOfferBtn()
  {
    Tag tag = UIButton.current.GetComponent<Tag>();
    // The credit shown is AdValue, doubled when the API reports a booster; for example, AdValue 50
    // gives 100.
    int credit = (!APIManager.Instance.Booster) ? _local.AdValue : _local.AdValue * 2;

    // The button's Tag integer is the offer type, handed back to OnOfferOk as its argument.
    Offer.Show(tag.IntValue, credit, OnOfferOk, OnOfferCancel);
  }

  void OnOfferOk(object args)
  {
    int type = (int)args;

    if (_offerTimer != null)
    {
      // Cancelling the timer stops the offer button from being hidden or swapped during the ad
      // flow. OnOfferReceived restarts the timer on success.
      _offerTimer.Cancel();
    }
    // Only stores a callback that will post this offer type to the server; nothing is played here.
    MFADManager.ShowVideo = () => OnOfferAdCompleted(type);
  }

  // callback when an ad has been completed
  void OnOfferAdCompleted(int type)
  {
    var post = new Dictionary<string, object>();
    post.Add("id", _local.ActiveProfile.ID);
    post.Add("type", type);

    _api.SendRequest("/offer/", post, OnOfferReceived);
  }

  void OnOfferReceived(APIResponse r)
  {
    if (r.IsResponseSuccess())
    {
      // Funds come from the server, and the sheet's funds display is refreshed only when the value
      // changed.
      int funds = SSTools.GetDictInt("funds", r.Dict);
      int type = SSTools.GetDictInt("type", r.Dict);

      if (type == 3)
      {
        GarageSheet.WashVehicle();
      }

      if (funds != _local.Funds)
      {
        _local.Funds = funds;
        SSMenuSheet sheet = SheetManager.ActiveSheet as SSMenuSheet;

        if (sheet)
        {
          sheet.UpdateFunds();
        }
      }

      _local.Save(_data);

      // Hides the offer that was taken and schedules the next check 50 to 120 seconds later.
      _currentOffer.gameObject.SetActive(false);
      _currentOffer = null;

      _offerTimer = vp_Timer.In(Random.Range(50f, 120f), OnOfferTimer);
    }
  }

  void OnOfferCancel()
  {
  }

  void OnOfferTimer()
  {
    // The timer alternates. If an offer is showing, it is hidden and the next check comes in 20 to
    // 40 seconds. Otherwise one is shown, and the next check, 15 to 30 seconds later, hides it.
    if (_currentOffer != null)
    {
      _offerTimer = vp_Timer.In(Random.Range(20f, 40f), OnOfferTimer);
      _currentOffer.gameObject.SetActive(false);
      _currentOffer = null;
    }
    else
    {
      _offerTimer = vp_Timer.In(Random.Range(15f, 30f), OnOfferTimer);

      // freq is a weighted pick list with two 0 entries plus one 1 per dirt threshold passed. For
      // example, Dirt 0.15 gives [0,0,1,1], a 2 in 4 chance of button 1; Dirt 0.05 gives 3 in 5;
      // Dirt 0.4 or more always picks button 0.
      List<int> freq = new List<int>();
      freq.Add(0);
      freq.Add(0);

      VehicleProperties veh = _data.GetVehicle(_local.VehicleID);

      if (veh.Dirt < 0.4f)
      {
        freq.Add(1);
        if (veh.Dirt < 0.2f)
        {
          freq.Add(1);
        }
        if (veh.Dirt < 0.1f)
        {
          freq.Add(1);
        }
      }

      int idx = freq[Random.Range(0, freq.Count)];

      // Only the chosen button stays active, and its scale tween restarts from the beginning so it
      // animates in each time.
      for (int i = 0; i < OfferBtns.Length; i++)
      {
        OfferBtns[i].gameObject.SetActive(i == idx);
      }

      _currentOffer = OfferBtns[idx];

      TweenScale tweenScale = _currentOffer.GetComponent<TweenScale>();
      if (tweenScale)
      {
        tweenScale.ResetToBeginning();
        tweenScale.PlayForward();
      }
    }
  }

  void OnDestroy()
  {
    // The timers are cancelled so their callbacks cannot run against this destroyed manager.
    SheetManager.Notification.CancelActiveMessage(true);

    if (_syncStatsTimer != null)
    {
      _syncStatsTimer.Cancel();
      _syncStatsTimer = null;
    }
    if (_offerTimer != null)
    {
      _offerTimer.Cancel();
      _offerTimer = null;
    }
  }

  void OnApplicationPause(bool pauseState)
  {
    if (_local == null) return;
  }
}
