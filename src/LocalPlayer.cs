/*
 * Holds one process-wide player state: settings, owned item and purchase flags, a purchase queue,
 * and the active profile, all reached through the lazily created Instance(). Save turns the
 * settings, the profile, the APIManager and AchievementManager snapshots and the caller's game
 * data into JSON. It encrypts that JSON with a key built from "SS" and the profile's UniqueId and
 * stores it with an MD5 serial in PlayerPrefs. When Services is set, Save also pushes the same
 * payload to a Google Play Games saved game. LoadCloudSaveGame reads that payload back
 * asynchronously, checks it, and leaves the plain JSON in ServiceSavedData. Load applies the local
 * save and, when the cloud copy has more play time, applies that copy over it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Purchasing;

public class LocalPlayer
{
	public int VehicleID;
	public bool Rated;
	public GearboxType Gearbox = GearboxType.eFront;
	public int DayNightType;
	public int RainMode;
	public int ShadowMode;
	public int MirrorMode;
	public float TimeStart;
	public int TotalMileage;

	public float TotalFuelConsumed;
	public string Token;
	public bool Services;
	public InputMode InputMode = InputMode.eTilt;
	public bool ServerSaved = true;
	public float MusicVolume = 0.4f;
	public float SoundFxVolume = 0.4f;
    public int DriveCam = (int)DriveCamType.eRover;
    public bool Traffic = true;
    /// <summary>
    /// PrepareSaveData never writes "Spawn", so LoadFromString changes this only for saves that
    /// carry the key, and otherwise keeps the current value.
    /// </summary>
    public string Spawn = "0_2 IWNorth";
	public float SSensitivity = 1f;
	public float TimeOfDay = 0.5f;
	public int DayLength = 1200;
	public int Patients;
	public float FuelPrice = 1f;
	public float SuppressantPrice = 1.56f;
	public float SkidTime;
	public int AdValue;
	public int AdConf = 1;
	public string SaveGameVersion;
	public bool AutoLoginFTO;
	/// <summary>
	/// The value is stored multiplied by 29 and divided back on read, so setting 10 stores 290 and
	/// reads 10. Any value above 74,051,160 overflows on set.
	/// </summary>
	public int Funds
	{
		get
		{
			return _funds/29;
		}
		set
		{
			_funds = value * 29;
		}
	}
	private int _funds;
	public Quality GameQuality;
	public bool SaveGameLoaded;
	public bool RealGameplay;
	
	protected string _deviceid;
	/// <summary>
	/// This is a queue of pending store products, guarded by lock in every accessor. GetPurchase
	/// only peeks at it, and GetRefund removes the item it returns.
	/// </summary>
	protected System.Collections.Generic.List<Product> _purchases = new System.Collections.Generic.List<Product>();
	protected System.Collections.Generic.List<Product> _refunds = new System.Collections.Generic.List<Product>();
	/// <summary>
	/// These dictionaries are used as sets: each value is always true, and only the presence of a
	/// key is checked.
	/// </summary>
	protected System.Collections.Generic.Dictionary<int,bool> _items = new System.Collections.Generic.Dictionary<int, bool>();
	protected System.Collections.Generic.Dictionary<string,bool> _iaps = new System.Collections.Generic.Dictionary<string, bool>();
	protected System.Collections.Generic.Dictionary<string,bool> _freeiaps = new System.Collections.Generic.Dictionary<string, bool>();
	
	public bool LoadAdOnLevelLoad;
	/// <summary>
	/// The first read makes 16 random bytes (128 bits) and hex-encodes them, and the result is kept
	/// for the process. LoadFromString replaces it with the saved "DeviceID" when a save has that
	/// key.
	/// </summary>
	public string DeviceID
	{
		get
		{
			if(_deviceid == null)
			{
				byte[] buff = new byte[128/8];
				for (int i = 0; i < 128/8; ++i)
				{
					buff[i] = (byte)UnityEngine.Random.Range(0,256);
				}
                _deviceid = SSTools.GetHexString(buff);
            }
			return _deviceid;
		}
	}
	protected int _totalPlayTime;

	/// <summary>
	/// This adds the current session to the restored total: 3600 saved seconds plus 125.6 s since
	/// startup gives 3726. _totalPlayTime is only set by LoadFromString.
	/// </summary>
	public int TotalPlayTimeSeconds
	{
		get { return Mathf.RoundToInt(_totalPlayTime+Time.realtimeSinceStartup); }
	}
	public System.TimeSpan TotalPlayTime
	{
		get { return TimeSpan.FromSeconds(TotalPlayTimeSeconds); }
	}

	public bool Online
    {
		get { return string.IsNullOrEmpty(Token) ? false:true;}
    }

	private static LocalPlayer _instance;

    protected Profile _activeProfile;
	

	/// <summary>
	/// This is non-null while a cloud write is in flight, and Save skips its cloud push while it is
	/// set. It is cleared when opening fails or when the write callback runs.
	/// </summary>
	private byte[] _savebin;

	public Profile ActiveProfile
	{
		get
		{
			return _activeProfile;
		}
		set
		{
			_activeProfile = value;
		}
	}
	
	/// <summary>
	/// The default profile gets a random 128-bit hex UniqueId, and Save later uses that id to build
	/// the encryption key.
	/// </summary>
	private LocalPlayer()
	{
		_activeProfile = CreateNewProfile();
		byte[] buff = new byte[128/8];
		for (int i = 0; i < 128/8; ++i)
		{
			buff[i] = (byte)UnityEngine.Random.Range(0,256);
		}
		_activeProfile.UniqueId = SSTools.GetHexString(buff);
	}

	/// <summary>
	/// The instance is created on first call, with no locking.
	/// </summary>
	public static LocalPlayer Instance()
	{
		if(_instance ==null)
		{
			_instance = new LocalPlayer();
		}
		return _instance;
	}

	public bool IsItem(int id)
	{
		return _items.ContainsKey(id);
	}

	public void AddItem(int id)
	{
		if(!IsItem(id))
		{
			_items.Add(id, true);
		}
	}

	public void RemoveItem(int id)
	{
		if(IsItem(id))
		{
			_items.Remove(id);
		}
	}

	public void ClearItems()
	{
		_items.Clear();
	}

	public void AddIap(string  iapid)
	{
		if(!_iaps.ContainsKey(iapid))
		{
			_iaps.Add(iapid, true);
		}
	}

	public bool IsIap(string iapid)
	{
		return _iaps.ContainsKey(iapid);
	}
	
	public void ClearIap()
	{
		_iaps.Clear();
	}

	public void AddFreeIap(string  iapid)
	{
		if(!_freeiaps.ContainsKey(iapid))
		{
			_freeiaps.Add(iapid, true);
		}
	}

	public bool IsFreeIap(string iapid)
	{
		return _freeiaps.ContainsKey(iapid);
	}
	
	public void ClearFreeIap()
	{
		_freeiaps.Clear();
	}

    /// <summary>
    /// The "id" of -1 and the empty "token" are the defaults of a profile that has not been loaded.
    /// </summary>
    public Profile CreateNewProfile()
    {
		Dictionary<string,object> data =new Dictionary<string, object>()
		{
			{"name", "Fire Engine I"},
			{"id", -1},
			{"token", string.Empty},
		};
		return new Profile(data);

    }

    /// <summary>
    /// "Steering", "DayNightType", "RainMode", "ShadowMode" and "MirrorMode" are written only when
    /// they differ from their defaults (1 or 0). LoadFromString leaves the in-memory value as it is
    /// when a key is absent.
    /// </summary>
    Dictionary<string, object> PrepareSaveData(GameDataProperties gdp)
    {
		Dictionary<string,object>	data = new Dictionary<string, object>();
		data.Add("Version", Globals.VERSION);
		data.Add("MusicVolume",MusicVolume);
		data.Add("SoundFxVolume",SoundFxVolume);
		data.Add("VehicleID",VehicleID);
		data.Add("InputMode",(int)InputMode);
		data.Add("Quality",(int)GameQuality);
		data.Add("Gearbox",(int)Gearbox);
		data.Add("Rated",Rated?1:0);
		data.Add("DriveCam",DriveCam);
		data.Add("Traffic",Traffic?1:0);
		// Reading DeviceID here creates the id if none exists yet.
		data.Add("DeviceID",DeviceID);
        data.Add("TotalPlayTime", TotalPlayTimeSeconds);
        if(SSensitivity!=1f)
			data.Add("Steering",SSensitivity);
		if(DayNightType!=0)
			data.Add("DayNightType",DayNightType);
		if(RainMode!=0)
			data.Add("RainMode",RainMode);
		if(ShadowMode!=0)
			data.Add("ShadowMode",ShadowMode);
		if(MirrorMode!=0)
			data.Add("MirrorMode",MirrorMode);
		data.Add("Profile",_activeProfile.Dict);
		data.Add("LS", APIManager.Instance.Serialize());
		data.Add("AM", AchievementManager.Instance.Serialize());
        data.Add("GameData", gdp.Data);
		return data;
    }

    public void Save(GameDataProperties gdp)
    {
		// The MD5 of the plain JSON is used twice: Base64-encoded it is the serial that loaders
		// compare against after decrypting, and as raw bytes it is passed to Encrypt.
		string stringdata = MiniJSONSS.Json.Serialize(PrepareSaveData(gdp));
        byte[] serialbuff = SSTools.GetMD5(stringdata);
		string serial = SSTools.GetBase64(serialbuff);
        if (string.IsNullOrEmpty(ActiveProfile.UniqueId))
        {
            Debug.Log("Save with no Uniqueid");
            stringdata = SSTools.Encrypt(stringdata, "SS", serialbuff);
        }
        else
        {
            stringdata = SSTools.Encrypt(stringdata, "SS" + ActiveProfile.UniqueId, serialbuff);
        }
		// If encryption yields null, nothing is written locally or to the cloud.
		if(stringdata==null)
			return;
		PlayerPrefs.SetString("save", stringdata);
		PlayerPrefs.SetString("serial", serial);
        PlayerPrefs.SetString("uniqueid", ActiveProfile.UniqueId);
        PlayerPrefs.Save();
		// The cloud payload wraps the already encrypted string, its serial and the UniqueId, so a
		// reader can decrypt it the same way as the PlayerPrefs copy.
		if (Services)
		{
			if (_savebin != null)
			{
				Debug.Log ("GooglePlayServices Cloud save in progress!");
				return;
			}
			Dictionary<string,object>	data = new Dictionary<string, object>();
			data.Add("save", stringdata);
			data.Add("serial", serial);
			data.Add("uniqueid", ActiveProfile.UniqueId);
			_savebin = Encoding.UTF8.GetBytes(MiniJSONSS.Json.Serialize(data));
			// Opening the save resolves conflicts by the longest play time, and OnSaveGameOpened
			// continues the write.
			GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("EAS.save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork,  GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, OnSaveGameOpened);
		}
    }
	
	void OnSaveGameOpened(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
	{
		Debug.Log("OnSaveGameOpened: " + status);
		if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
		{
			GooglePlayGames.BasicApi.SavedGame.ISavedGameClient savedGameClient = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
			// The played time written here is what the longest-playtime rule compares.
			GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate updatedMetadata = new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder()
				.WithUpdatedPlayedTime(TotalPlayTime)
				.WithUpdatedDescription("Saved game at " + DateTime.Now)
				.Build();
			savedGameClient.CommitUpdate(game, updatedMetadata,  _savebin, OnSaveGameWritten);
		}
		else
		{
			_savebin = null;
		}
	}
	public void OnSaveGameWritten(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
	{
		Debug.Log("OnSaveGameWritten: " + status);
		_savebin = null;
	}
    /// <summary>
    /// The result arrives through OnLoadGameOpened and then OnSaveGameDataRead, which always set
    /// ServiceInitializeCompleted.
    /// </summary>
    public void LoadCloudSaveGame()
    {
		GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("EAS.save", GooglePlayGames.BasicApi.DataSource.ReadCacheOrNetwork,  GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, OnLoadGameOpened);
    }

	/// <summary>
	/// This flag is set on every outcome of the cloud load, success or failure. ServiceSavedData is
	/// set only when decryption and the serial check both pass.
	/// </summary>
	public bool ServiceInitializeCompleted;
	public string ServiceSavedData;
    void OnLoadGameOpened(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
    {
        Debug.Log("OnLoadGameOpened: " + status);
        if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success)
        {
            LoadGameData(game);
        }
        else
        {
			ServiceInitializeCompleted = true;
        }
    }

    void LoadGameData(GooglePlayGames.BasicApi.SavedGame.ISavedGameMetadata game)
    {
		GooglePlayGames.PlayGamesPlatform.Instance.SavedGame.ReadBinaryData(game, OnSaveGameDataRead);
    }


    public void OnSaveGameDataRead(GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus status, byte[] bin)
    {
        Debug.Log("OnSaveGameDataRead: " + status);

        if (status == GooglePlayGames.BasicApi.SavedGame.SavedGameRequestStatus.Success && bin!=null && bin.Length>0)
        {
			string text = Encoding.UTF8.GetString(bin, 0, bin.Length);
            IDictionary dictionary = MiniJSONSS.Json.Deserialize(text) as IDictionary;
			if(dictionary==null)
            {
				ServiceInitializeCompleted = true;
				return;
			}
            string stringdata = SSTools.GetDictString("save", dictionary);
            string serial = SSTools.GetDictString("serial", dictionary);
            string uniqueid = SSTools.GetDictString("uniqueid", dictionary);
            // These steps repeat LoadFromLocal on the cloud payload: pick the key by UniqueId,
            // decrypt, then compare the MD5 serial.
            if(serial.Length==0)
			{
				ServiceInitializeCompleted = true;
				return;
			}
			if (!string.IsNullOrEmpty(uniqueid))
			{
				stringdata = SSTools.Decrypt(stringdata, "SS" + uniqueid, SSTools.GetBytes(serial));
			}
			else
			{
				stringdata = SSTools.Decrypt(stringdata, "SS", SSTools.GetBytes(serial));
            }
			if(stringdata==null)
			{
				ServiceInitializeCompleted = true;
				return;
			}
			if(SSTools.GetBase64(SSTools.GetMD5(stringdata)) != serial)
            {
				ServiceInitializeCompleted = true;
				return;
			}
			ServiceSavedData = stringdata;
			ServiceInitializeCompleted = true;
        }
        else
        {
			ServiceInitializeCompleted = true;
        }
    }

    /// <summary>
    /// Example: local 5000 s and cloud 7000 s applies the local save, then the cloud one over it.
    /// Local 8000 s keeps the local save. With no local save and cloud 7000 s, the cloud save is
    /// applied. With neither, the result is false.
    /// </summary>
    public bool Load(GameDataProperties gdp)
    {
		int serverplaytime = 0;
		if(Services && !string.IsNullOrEmpty(ServiceSavedData))
		{
            Dictionary<string, object> data = MiniJSONSS.Json.Deserialize(ServiceSavedData) as Dictionary<string, object>;
			if(data.ContainsKey("TotalPlayTime"))
			{
                serverplaytime = SSTools.GetDictInt("TotalPlayTime", data);
			}
		}
		if(LoadFromLocal(gdp))
		{	
			if(_totalPlayTime>=serverplaytime)
				return true;
			else
	            return LoadFromString(ServiceSavedData, gdp);
		}
		else
		{
			if(serverplaytime>0)
				return LoadFromString(ServiceSavedData, gdp);
		}
		return false;
    }

    /// <summary>
    /// This returns false when there is no stored save, the serial is empty, decryption fails or
    /// the MD5 does not match. Only a verified string reaches LoadFromString.
    /// </summary>
    bool LoadFromLocal(GameDataProperties gdp)
    {

		if (!PlayerPrefs.HasKey("save"))
			return false;
		string datastring = PlayerPrefs.GetString("save");
        string serial = PlayerPrefs.GetString("serial");
        string uniqueid = PlayerPrefs.GetString("uniqueid");
        if(serial.Length==0)
			return false;
        if (!string.IsNullOrEmpty(uniqueid))
		{
			datastring = SSTools.Decrypt(datastring, "SS" + uniqueid, SSTools.GetBytes(serial));
		}
		else
		{
			datastring = SSTools.Decrypt(datastring, "SS", SSTools.GetBytes(serial));
		}
		if(datastring==null)
			return false;
		if(SSTools.GetBase64(SSTools.GetMD5(datastring)) != serial)
			return false;
		
        return LoadFromString(datastring, gdp);
    }

    /// <summary>
    /// The "save" text is decoded with GetBytes and UTF-8, then checked against "ss", the Base64
    /// MD5 of offset + "SS" + text + offset. This is the same value GetSaveSerial gives with key
    /// "SS". On a match, "savekey" is stored on the profile before the data is applied.
    /// </summary>
    public bool LoadServerSave(IDictionary data, GameDataProperties gdp, String offset)
    {
		string stringdata = data["save"] as string;
		if(!string.IsNullOrEmpty(stringdata))
		{
			string key = data["savekey"] as string;
			string serial = data["ss"] as string;
			byte[] bytes = SSTools.GetBytes(stringdata);
			stringdata = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			if(SSTools.GetBase64(SSTools.GetMD5(offset + "SS" + stringdata + offset)) == serial)
			{
				ActiveProfile.SaveKey = key;
				return LoadFromString(stringdata, gdp);
			}
		}
		return false;

    }

    /// <summary>
    /// "Version", the volumes, "VehicleID", "InputMode", "Gearbox", "Quality", "Rated" and
    /// "DriveCam" are read without a presence check. Every other key is applied only when present.
    /// </summary>
    bool LoadFromString(string data, GameDataProperties gdp)
    {
        Dictionary<string, object> datadict = MiniJSONSS.Json.Deserialize(data) as Dictionary<string, object>;
		if(datadict==null)
			return false;

        SaveGameVersion = SSTools.GetDictString("Version", datadict);
        MusicVolume = SSTools.GetDictFloat("MusicVolume", datadict);
        SoundFxVolume = SSTools.GetDictFloat("SoundFxVolume", datadict);
        VehicleID  = SSTools.GetDictInt("VehicleID", datadict);
        InputMode= (InputMode)SSTools.GetDictInt("InputMode", datadict);
		Gearbox = (GearboxType)SSTools.GetDictInt("Gearbox", datadict);
		GameQuality= (Quality)SSTools.GetDictInt("Quality", datadict);
		if(datadict.ContainsKey("Spawn"))
		{
			Spawn= SSTools.GetDictString("Spawn", datadict);
		}
        int bval = SSTools.GetDictInt("Rated", datadict);
        Rated = bval==1?true:false;
		if(datadict.ContainsKey("Traffic"))
		{
	        bval = SSTools.GetDictInt("Traffic", datadict);
			Traffic = bval==1?true:false;
		}
	    DriveCam  = SSTools.GetDictInt("DriveCam", datadict);
		if(datadict.ContainsKey("Steering"))
		{
			SSensitivity =  SSTools.GetDictFloat("Steering", datadict);
		}
		if(datadict.ContainsKey("DayNightType"))
		{
			DayNightType = SSTools.GetDictInt("DayNightType", datadict);
		}
		if(datadict.ContainsKey("RainMode"))
		{
			RainMode = SSTools.GetDictInt("RainMode", datadict);
		}
		if(datadict.ContainsKey("ShadowMode"))
		{
			ShadowMode = SSTools.GetDictInt("ShadowMode", datadict);
		}
		if(datadict.ContainsKey("MirrorMode"))
		{
			MirrorMode = SSTools.GetDictInt("MirrorMode", datadict);
		}

		if(datadict.ContainsKey("DeviceID"))
		{
			_deviceid = SSTools.GetDictString("DeviceID", datadict);
		}

		if(datadict.ContainsKey("TotalPlayTime"))
		{
            _totalPlayTime= SSTools.GetDictInt("TotalPlayTime", datadict);
        }

		if(datadict.ContainsKey("Profile"))
		{
			// The whole profile is replaced, so the next Save encrypts with whatever UniqueId this
			// profile carries.
			_activeProfile = new Profile(datadict["Profile"] as IDictionary);
		}
		if(datadict.ContainsKey("GameData"))
		{
			gdp.Data = datadict["GameData"];
        }
		if(datadict.ContainsKey("LS"))
        {
			if(APIManager.Instance!=null)
				APIManager.Instance.Deserialize(datadict["LS"] as IDictionary);
        }
		if(datadict.ContainsKey("AM"))
		{
			IDictionary amdata = datadict["AM"] as IDictionary;
			AchievementManager.Instance.DeSerialize(amdata);
		}

		return true;
    }

    /// serialize without the profile and device id
    public string GetSaveForServer(GameDataProperties gdp)
    {
        // The result is plain JSON with no encryption and no serial. It is built from the same
        // dictionary as the local save, so the LS, AM and GameData keys are included.
        Dictionary<string, object> data = PrepareSaveData(gdp);
		if(data.ContainsKey("Profile"))
		{
			data.Remove("Profile");
		}

		if(data.ContainsKey("DeviceID"))
		{
			data.Remove("DeviceID");
		}
		
        return MiniJSONSS.Json.Serialize(data);
    }

	/// <summary>
	/// With key "SS", this produces the serial that LoadServerSave checks.
	/// </summary>
	public static string GetSaveSerial(string s,string key, string offset)
	{
		return SSTools.GetBase64(SSTools.GetMD5(offset+key+s+offset));
	}

	/// <summary>
	/// This returns the oldest purchase without removing it, or null when the queue is empty.
	/// Callers must call RemovePurchase, or the same product comes back on the next call.
	/// </summary>
	public Product GetPurchase()
	{
		Product e = null;
		lock(_purchases)
		{
			if(_purchases.Count>0)
				return _purchases[0];
		}
		return e;
	}

	public void RemovePurchase(Product e)
	{
		lock(_purchases)
		{
			_purchases.Remove(e);
		}
	}

	public void AddPurchase(Product e)
	{
		lock(_purchases)
		{
			_purchases.Add(e);
		}
	}
	
	/// <summary>
	/// This takes the oldest refund out of the queue, or returns null when the queue is empty.
	/// </summary>
	public Product GetRefund()
	{
		Product e = null;
		lock(_refunds)
		{
			if(_refunds.Count<=0)
				return e;
			e = _refunds[0];
			_refunds.Remove(e);
		}
		return e;
	}
	public void AddRefund(string id)
	{
	}

	/// <summary>
	/// This is true only when none of the four listed ids has been added through AddIap. Free
	/// purchases are not consulted.
	/// </summary>
	public bool IsAds()
	{
		return !IsIap("com.jallerel.eas.30k") && !IsIap("com.jallerel.eas.100k") && !IsIap("com.jallerel.eas.b7") && !IsIap("com.jallerel.eas.b30");
	}

	/// <summary>
	/// Mode 0 follows quality (on for medium and high), mode 1 forces the feature on, and any other
	/// value turns it off. IsMirrors applies the same rule to MirrorMode.
	/// </summary>
	public bool IsShadows()
	{
		if(ShadowMode==0)
		{
			return GameQuality==Quality.eMedium||GameQuality==Quality.eHigh;
		}
		else if(ShadowMode==1)
		{
			return true;
		}
		else
			return false;
	}
	public bool IsMirrors()
	{
		if(MirrorMode==0)
		{
			return GameQuality==Quality.eMedium||GameQuality==Quality.eHigh;
		}
		else if(MirrorMode==1)
		{
			return true;
		}
		else
			return false;
	}

}
