using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Purchasing;
using TMPro;

public class WelcomeSheet : SSMenuSheet
{
    public Camera cam;
    public static bool gbFirstTime = true;

    public DepotConfigurator DepConf;

    public UILabel FuelLevel;
    public UIButton FuelBtn;
    public UISprite FuelFace;


    public MenuSheet ProfileSheet;
    public CameraPathAnimator ProfileAnim;

    public MenuSheet OptionsSheet;
    public CameraPathAnimator OptionsAnim;

    public MenuSheet ShopSheet;
    public CameraPathAnimator ShopAnim;

    public GarageSheet Garage;
    public CameraPathAnimator GarageAnim;

    public DepotSheet Depot;
    public CameraPathAnimator DepotAnim;

    public MenuSheet ChallengeSheet;
    public CameraPathAnimator ChallengeAnim;
    public TweenColor ChallengeTween;

    public MenuSheet Loadlevel;

    public ExitGameSheet ExitGame;

    public AudioClip StartEngine;

    public BuyFuelUI BuyFuel;

    public MessageUI Message;

    public RateUI Rate;

    public ControlsSheet Controls;

    public UILabel Version;

    public GameObject AchievementsBtn;

    private bool _introDone;
    private string _saveState;

    public TMP_Text TMP_Funds;
    public TMP_Text TMP_Patients;
    public TMP_Text TMP_Vehicle;

    public override void ActivateSheet()
    {
        base.ActivateSheet();
        UpdateFuelUI(_data.GetVehicle(_local.VehicleID));
        Version.text = Globals.VERSION;
        AchievementsBtn.gameObject.SetActive(_local.Services);
    }

    public override void OnFadeInStarted()
    {
        if (gbFirstTime)
        {
            gbFirstTime = false;
            if (_local.Services)
            {
                AchievementManager.Instance.Add(new Achievement_LifeSaver());
                AchievementManager.Instance.Add(new Achievement_Beginner());
                AchievementManager.Instance.Add(new Achievement_MedicalSchool());
                AchievementManager.Instance.Add(new Achievement_Residency());
                AchievementManager.Instance.Add(new Achievement_RealDoctor());

                AchievementManager.Instance.Add(new Achievement_SaveTheWorld());
                AchievementManager.Instance.Add(new Achievement_TommiMakinen());
                AchievementManager.Instance.Add(new Achievement_ChrisCrash());
                AchievementManager.Instance.Add(new Achievement_YesBooster());
                AchievementManager.Instance.Add(new Achievement_LifeSupport());
                AchievementManager.Instance.Add(new Achievement_MaxedOut());
                AchievementManager.Instance.Add(new Achievement_NotEnoughTime());
                AchievementManager.Instance.Add(new Achievement_BabySteps());
                AchievementManager.Instance.Add(new Achievement_YouGotIt());
                AchievementManager.Instance.Add(new Achievement_SeenItAll());

                AchievementManager.Instance.Add(new Achievement_LittleThirsty());
                AchievementManager.Instance.Add(new Achievement_GasGuzzlers());
                AchievementManager.Instance.Add(new Achievement_StingySpender());
                AchievementManager.Instance.Add(new Achievement_BigSpender());
                AchievementManager.Instance.Add(new Achievement_MyColor());
                AchievementManager.Instance.Add(new Achievement_ChristmasTree());
                AchievementManager.Instance.Add(new Achievement_RoyalFlush());
                AchievementManager.Instance.Add(new Achievement_Paycheck());
                AchievementManager.Instance.Add(new Achievement_NeedMoreMoney());
                AchievementManager.Instance.Add(new Achievement_Polished());
            }

            _saveState = _local.GetSaveForServer(_data);
            if (!_local.ActiveProfile.Saved)
            {
                SaveProfile(_local.ActiveProfile);
            }
            else
            {
                Introduce();
            }
        }
        else
        {
            if (!_local.Online)
                Introduce();
            else
                DepConf.SetProperties(_data.DepotMods);
            if (_local.ServerSaved)
            {
                string saveState = _local.GetSaveForServer(_data);
                if (saveState != _saveState)
                {
                    _local.ServerSaved = false;
                    _saveState = saveState;
                }
            }
        }
        DepConf.SetSoundVolume(_local.SoundFxVolume / 2f);
    }

    private void OnInfoCompleted(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            if (!_local.ActiveProfile.Saved)
            {
                SaveProfile(_local.ActiveProfile);
            }
            else
            {
                Introduce();
            }
            string info = r.Data as String;
            if (!string.IsNullOrEmpty(info))
            {
                string[] infos = info.Split('\n');
                foreach (string localInfo in infos)
                {
                    _manager.Notification.Add(localInfo, true);
                }
            }
        }
        else
        {
            if (r.Error == "HTTP Error")
                MessageManager.Instance.AddMessage("Connection to server failed!\nCheck your Internet connection, or try again later,\n\nJalleRel Team", "Info");
            else
                _manager.Notification.Add(r.Error, true);
        }
    }

    public void OnProfileChange()
    {
        if(_manager.ActivateSheet(ProfileSheet, false, ProfileAnim.animationDuration))
            ProfileAnim.PlayForward();
    }

    public void OnOptions()
    {
        if (_manager.ActivateSheet(OptionsSheet, false, OptionsAnim.animationDuration))
            OptionsAnim.PlayForward();
    }

    public void OnShop()
    { 
        Debug.LogError("商店事件触发点，这里加激励");
        MFADManager.ShowVideo = () =>
        {
            MenuGameManager.Instance.LocalPlayer.Funds += 1000;
            MenuGameManager.Instance.LocalPlayer.Save(MenuGameManager.Instance.GameData);
        };
    }

    public void OnGarage()
    {
        if (_manager.ActivateSheet(Garage, false, GarageAnim.animationDuration))
        {
            GarageAnim.PlayForward();
            _saveState = _local.GetSaveForServer(_data);
            StartCoroutine(SetCameraRotationAfterDelay(  ) );
        }
    }
    IEnumerator SetCameraRotationAfterDelay(  )
    {
        yield return new WaitForSeconds(1.5f);
        cam.transform.rotation = Quaternion.Euler(new Vector3(
            0f,
            -80f,
            0f
        ));
        Debug.Log("协程已经执行");
    }
    public void OnDepot()
    {
        if (_manager.ActivateSheet(Depot, false, DepotAnim.animationDuration))
        {
            DepotAnim.PlayForward();
            _saveState = _local.GetSaveForServer(_data);
        }
    }

    public void OnChallenge()
    {
        if (_manager.ActivateSheet(ChallengeSheet, false, ChallengeAnim.animationDuration))
            ChallengeAnim.PlayForward();
    }

    public void OnAchievements()
    {
        Social.ShowAchievementsUI();
    }

    public void OnStartGame()
    {
            Debug.LogError("这里开始游戏加原生");

        MFADManager.ShowADOnPlay();
        if (!_local.Online)
        {
            if (!_introDone)
                MessageManager.Instance.AddMessage("Connecting to server.\nPlease wait...", "Info");
            else
                MessageManager.Instance.AddMessage("You need internet connection to play!", "Info");
            return;
        }

        if (_local.VehicleID < 0)
        {
            _manager.Notification.Add("Please select a vehicle!", true);
            return;
        }

        if (!_local.ServerSaved)
        {
            _local.ServerSaved = true;
            string save = _local.GetSaveForServer(_data);
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("save", save);
            dict.Add("ss", LocalPlayer.GetSaveSerial(save, _local.ActiveProfile.SaveKey, _api.Offset));
            dict.Add("id", _local.ActiveProfile.ID);
            _api.SendRequest("/putsave/", dict, null);
        }

        if (_local.Patients == 0)
        {
            _manager.ActivateSheet(Controls, true, 0);
            return;
        }
        NGUITools.PlaySound(StartEngine, 0.5f);
        Globals.NextLevelName = "IW_World";
        _manager.ActivateSheet(Loadlevel, false, 0f);
    }

    public void OnExitGame()
    {
        _manager.ActivateSheet(ExitGame, false, 0f);
    }

    #region services

    private void Introduce()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();

        dict.Add("id", _local.ActiveProfile.ID);
        dict.Add("uniqueid", _local.ActiveProfile.UniqueId);
        dict.Add("device", _local.DeviceID);
        dict.Add("description", SSTools.GetDeviceDescription());
        dict.Add("worldid", Globals.WorldId);
        dict.Add("platform", 0);
        _api.ResetDux();
        _api.SendRequest("/introduce/", dict, IntroduceCallback);
    }

    private void IntroduceCallback(APIResponse r)
    {
        _introDone = true;
        if (r.IsResponseSuccess())
        {
            _local.Funds = SSTools.GetDictInt("funds", r.Dict);
            _local.Patients = SSTools.GetDictInt("jobs", r.Dict);
            _local.FuelPrice = SSTools.GetDictFloat("fuelprice", r.Dict);
            _local.AdValue = SSTools.GetDictInt("advalue", r.Dict);
            _local.Token = SSTools.GetDictString("token", r.Dict);

            _local.ActiveProfile.StatSerial = SSTools.GetDictInt("statserial", r.Dict);
            _local.ActiveProfile.Secure = SSTools.GetDictBool("secure", r.Dict);
            _local.TimeOfDay = SSTools.GetDictFloat("timeofday", r.Dict);
            _local.DayLength = SSTools.GetDictInt("daylength", r.Dict);
            _local.TimeStart = Time.realtimeSinceStartup;

            if (SSTools.GetDictString("savekey", r.Dict) != _local.ActiveProfile.SaveKey)
            {
                CheckServerSaveGame();
            }
            bool itemFlag = false;
            if (r.Dict.Contains("items"))
            {                
                _local.ClearItems();
                IEnumerable list = r.Dict["items"] as IList;
                foreach(long i in list)
                {
                    _local.AddItem((int)i);
                }
                itemFlag = _data.UpdateActiveItems();              
            }
            if (r.Dict.Contains("vehicles"))
            {
                bool vehicleInList = false;
                IList list = r.Dict["vehicles"] as IList;
                VehicleProperties firstVP = null;
                foreach (IList vh in list)
                {
                    int vid = (int)((long)vh[0]);
                    int patients = (int)((long)vh[1]);
                    int mileage = (int)((long)vh[2]);
                    float fuelconsume = 0;
                    if (vh.Count > 3)
                    {
                        if (vh[3].GetType() == typeof(Int64) || vh[3].GetType() == typeof(Int32))
                            fuelconsume = Convert.ToInt64(vh[3]);
                        else if (vh[3].GetType() == typeof(double))
                            fuelconsume = (float)Convert.ToDouble(vh[3]);
                    }
                    VehicleProperties vp = _data.GetVehicle(vid);
                    if (vid == _local.VehicleID) vehicleInList = true;
                    vp.Owned = true;
                    vp.Patients = patients;
                    vp.Mileage = mileage; 
                    _local.TotalMileage += mileage;
                    _local.TotalFuelConsumed += fuelconsume;
                    if (firstVP == null) firstVP = vp;
                }
                if (!vehicleInList && firstVP != null)
                {
                    _local.VehicleID = firstVP.ID;
                    Garage.SpawnVehicle( _local.VehicleID );

                    _local.Save(_data);
                }
                else if (itemFlag)
                {
                    Garage.ResetProperties();
                    _local.Save(_data);
                }
            }
            _local.ClearIap();
            if (r.Dict.Contains("iap"))
            {
                IEnumerable list = r.Dict["iap"] as IList; 
                foreach (string iap in list)
                {
                    _local.AddIap(iap); 
                }
            }
            _local.ClearFreeIap();
            if (r.Dict.Contains("freeiap"))
            {
                IEnumerable list = r.Dict["freeiap"] as IList;
                foreach (string iap in list)
                {
                    _local.AddFreeIap(iap); 
                }
            }
            if (r.Dict.Contains("info"))
            {
                string info = SSTools.GetDictString("info", r.Dict);
                if (! string.IsNullOrEmpty(info))
                {
                    string []infos = info.Split('\n');
                    foreach (string localInfo in infos)
                    {
                        _manager.Notification.Add(localInfo, true);
                    }
                }
            }
            if (r.Dict.Contains("challenge"))
            {
                ChallengeTween.enabled = true;             
            }
            DepConf.SetProperties(_data.DepotMods);
            UpdateFunds();
            UpdateFuelUI(_data.GetVehicle(_local.VehicleID));
            if (!_local.Rated && _local.Patients >= 5)
            {
                Rate.Show( _local.AdValue, OnRateOk,
                    delegate { _local.Rated = true; _local.Save(_data); }
                );
            }
            AchievementManager.Instance.Report("total_patients", _local.Patients);
            AchievementManager.Instance.Report("distance", (int)(_local.TotalMileage / 1000));
            AchievementManager.Instance.Report("fuel", Mathf.RoundToInt(_local.TotalFuelConsumed * 10));
            AchievementManager.Instance.Report("funds_earned", _api.FundsEarned);
            AchievementManager.Instance.Report("funds_spent", _api.FundsSpent);
        }
        else if (r.Error == "errNoAccess")
        {
            _manager.Notification.Add("Profile authentication failed, damaged local save!", true);
            _local.ActiveProfile.ID = -1;
            _local.ActiveProfile.UniqueId = null;
            _local.ActiveProfile.Name = null;
            SaveProfile(_local.ActiveProfile);
        }
        else if (r.Error == "errNoProfile")
        {
            _manager.Notification.Add("Profile does not exist!", true);
            _local.ActiveProfile.ID = -1;
            _local.ActiveProfile.UniqueId = null;
            _local.ActiveProfile.Name = null;
            SaveProfile(_local.ActiveProfile);
        }
        else if (r.Error == "HTTP Error")
        {
            MessageManager.Instance.AddMessage("Connection to server failed!\nCheck your Internet connection, or try again later,\n\nJalleRel Team", "Info");
        }
        else
            _manager.Notification.Add("Unable to authenticate profile!", true);
    }

    private void SaveProfile(Profile pro)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();

        if (!string.IsNullOrEmpty(pro.UniqueId))
        {
            dict.Add("uniqueid", pro.UniqueId);
        }
        dict.Add("description", SSTools.GetDeviceDescription());
        dict.Add("device", _local.DeviceID);
        if (pro.ID >= 0)
        {
            dict.Add("name", pro.Name);
            dict.Add("id", pro.ID);
        }
        _api.SendRequest("/save/", dict, SaveProfileCallback);
    }

    private void SaveProfileCallback(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.ActiveProfile.Saved = true;
            _local.ActiveProfile.ID = SSTools.GetDictInt("id", r.Dict);
            _local.ActiveProfile.Name = r.Dict["name"] as string;
            _local.ActiveProfile.UniqueId = r.Dict["uniqueid"] as string;
            _local.ActiveProfile.SaveKey = SSTools.GetDictString("savekey", r.Dict);
            _local.Save(_data);
            _manager.Notification.Add("Saved", false);
        }
        else if (r.Error == "errNameNotAvailable")
        {
            _manager.Notification.Add("Sorry '" + _local.ActiveProfile.Name + "' is taken!", false);
            _local.ActiveProfile.ID = SSTools.GetDictInt("id", r.Dict);
            _local.ActiveProfile.Name = r.Dict["name"] as string;
            _local.ActiveProfile.UniqueId = r.Dict["uniqueid"] as string;
            _local.ActiveProfile.Saved = true;
            _local.Save(_data);
        }
        else if (r.Error == "errNoAccess")
        {
            _manager.Notification.Add("Profile not available!", true);
            _local.ActiveProfile.ID = SSTools.GetDictInt("id", r.Dict);
            _local.ActiveProfile.Name = r.Dict["name"] as string;
            _local.ActiveProfile.UniqueId = r.Dict["uniqueid"] as string;
            _local.ActiveProfile.Saved = true;
            _local.Save(_data);
        }
        else if (r.Error == "errNoPassword")
        {
            _manager.Notification.Add("Enter password for profile!", true);
            _local.ActiveProfile.ID = SSTools.GetDictInt("id", r.Dict);
            _local.ActiveProfile.Name = r.Dict["name"] as string;
            _local.ActiveProfile.UniqueId = r.Dict["uniqueid"] as string;
            _local.ActiveProfile.Saved = true;
            _local.Save(_data);
        }
        else
            _manager.Notification.Add(r.Error, true);

        Introduce();
    }


    private void CheckServerSaveGame()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("id", _local.ActiveProfile.ID);
        dict.Add("device", _local.DeviceID);
        dict.Add("savekey", _local.ActiveProfile.SaveKey);
        _api.SendRequest("/getsave/", dict, GetSaveCallback);
    }

    private void GetSaveCallback(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.ActiveProfile.SaveKey = SSTools.GetDictString("savekey", r.Dict);
            SSTools.GetDictInt("flags", r.Dict);
            if (r.Dict.Contains("save"))
            {
                if (!string.IsNullOrEmpty(r.Dict["save"] as string))
                {
                    if (_local.LoadServerSave(r.Dict, _data, _api.Offset))
                    {
                        _local.Save(_data);
                        _manager.Notification.Add("Server save game loaded!", false);
                        Garage.SpawnVehicle(_local.VehicleID);
                    }
                    else
                    {
                        _manager.Notification.Add("Unable to load server save game!", false);
                    }
                }
            }
        }
        else if (r.Error == "errNoAccess")
        {
            _manager.Notification.Add("Unable to access server save game" , true);
        }
    }

    #endregion

    #region ui

    private void UpdateFuelUI(VehicleProperties vp)
    {
        if (vp == null) return;
        int perc = Mathf.RoundToInt(vp.Fuel * 100 / vp.GetTankCapacity());
        if (perc > 100) perc = 100;
        FuelLevel.text = perc.ToString() + "%";
        if (perc >= 50)
        {
            FuelLevel.color = SSTools.darkgreen;
            FuelFace.color = SSTools.darkgreen;
        }
        else if (perc >= 30)
        {
            FuelLevel.color = Color.yellow;
            FuelFace.color = Color.yellow;
        }
        else if (perc >= 15)
        {
            FuelLevel.color = SSTools.orange;
            FuelFace.color = SSTools.orange;
        }
        else
        {
            FuelLevel.color = Color.red;
            FuelFace.color = Color.red;
        }
        FuelFace.fillAmount = vp.Fuel / vp.GetTankCapacity();
    }


    public void OnBuyFuel()
    {
        VehicleProperties vp = _data.GetVehicle(_local.VehicleID);
    }

    private void DoBuyFuel(bool funds, int amount)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("id", _local.ActiveProfile.ID);
        dict.Add("vehicleid", _local.VehicleID);
        dict.Add("funds", funds);
        dict.Add("amount", amount);
        _api.SendRequest("/buyfuel/", dict, OnBuyFuelComplete);
    }

    private void OnBuyFuelCallback(object args)
    {
        DoBuyFuel(true, (int)args);
    }

    private void OnAdFuelCallback(object args)
    {
    }

    private void OnCancelFuelCallback()
    {
    }

    private void OnBuyFuelComplete(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.Funds = SSTools.GetDictInt("funds", r.Dict);
            int amount = SSTools.GetDictInt("amount", r.Dict);
            VehicleProperties vp = _data.GetVehicle(_local.VehicleID);
            vp.Fuel += (float)amount / 1000;
            _manager.Notification.Add("Fuel added!", true);
            UpdateFuelUI(vp);
            UpdateFunds();
            _local.Save(_data);
        }
        else if (r.Error == "errNoProfile" || r.Error == "errNoProfileLoaded")
        {
            _manager.Notification.Add("Profile error, please restart the game!", true);
        }
        else if (r.Error == "errNoFunds")
        {
            _manager.Notification.Add("Not enough money!", true);
        }
        else
            _manager.Notification.Add(r.Error, true);
    }

    private void OnRateOk()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("id", _local.ActiveProfile.ID);
        dict.Add("token", _local.Token);

        _api.SendRequest("/rate/", dict, (r) =>
        {
            if(r.IsResponseSuccess())
            {
            #if !UNITY_EDITOR&&UNITY_WEBGL
            StaticInterop.CallShowDetailStorePage();
            #endif
            _local.Funds = SSTools.GetDictInt("funds", r.Dict);
                UpdateFunds();
                _local.Rated = true;
                _local.Save(_data);
            }
        else if (r.Error == "errRated")
            {
                _local.Rated = true;
                _local.Save(_data);
            }
            else
                _manager.Notification.Add(r.Error, true);
        });
    }

    #endregion

    public void OnFacebook()
    {
        #if !UNITY_EDITOR&&UNITY_WEBGL
        StaticInterop.CallOpenFacebookProfile();
        #endif
    }

    public override void UpdateFunds()
    {
        base.UpdateFunds();
        TMP_Funds.text = "$" + _local.Funds.ToString();
        TMP_Patients.text = _local.Patients.ToString();
        TMP_Vehicle.text = _local.VehicleID < 0 ? string.Empty : _data.GetVehicle(_local.VehicleID).Name.ToUpper();
    }
}
