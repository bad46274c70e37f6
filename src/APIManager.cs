/*
 * Keeps the player's economy as a persistent singleton and answers game API calls on the device.
 * SendRequest and PostRequest stamp the request dictionary with a session value and a running
 * counter. A coroutine then waits one frame, lets ProcessLocal build a JSON reply from the URL and
 * the stored funds, items, vehicles and booster, and hands an APIResponse to the callback.
 * ProcessLocal changes the state it reads, so later replies and Serialize see those changes, and
 * Deserialize restores the same state. Start must have run before any request, because
 * ProcessLocal uses the player and game data it fetches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONSS;
using UnityEngine;

public class APIManager : MonoBehaviour {
	public delegate void _ResponseCallback(APIResponse r);
	public string Offset = "REPLACE_WITH_OFFSET";
	public string Server = "http://dux.example:10000";
	/// <summary>
	/// Session value shared across instances; 0 means none yet, and the first response that carries
	/// "dux" sets it.
	/// </summary>
	static long _duxsession;
	string _ETag;
	float _time;
	/// <summary>
	/// Counter written into every non-null request as "rc"; it only grows.
	/// </summary>
	static int _reqcnt;
	LocalPlayer _local;
	GameDataProperties _data;
	static APIManager _instance;
	int _funds; //in dux
	int _jobs;
	/// <summary>
	/// Absolute time, in SSTools.Seconds() units, until which the booster runs; Booster compares it
	/// with the current value.
	/// </summary>
	int _boostersecs;
	int _fundsearned;
	int _fundsspent;
	List<LocalVehicle> _vehicles = new List<LocalVehicle>();
	List<int> _items = new List<int>();
	List<string> _iaps = new List<string>();

	public static APIManager Instance
	{
		get { return _instance; }
	}
	public bool Booster
	{
		get { return _boostersecs > SSTools.Seconds(); }
	}
	//get or set funds in dollars
	public int Funds
	{
		// The stored amount is dollars times 23, so setting 500 stores 11500 and reading divides
		// back to 500; a raw value that is not a multiple of 23 is truncated.
		get { return _funds / 23; }
		set { _funds = value * 23; }
	}
	//get or set funds earned in dollars
	public int FundsEarned
	{
		get { return _fundsearned / 29; }
		set { _fundsearned = value * 29; }
	}
	//get or set funds spent in dollars
	public int FundsSpent
	{
		get { return _fundsspent / 19; }
		set { _fundsspent = value * 19; }
	}
	public int Jobs
	{
		get { return _jobs; }
		set { _jobs = value; }
	}
	public IList Items
	{
		get { return _items; }
	}
	public IList Vehicles
	{
		get { return _vehicles; }
	}
	public float WaitTime
	{
		// Seconds since the last request was sent, or 0 once its reply has been handled and _time
		// is cleared.
		get { return _time > 0 ? Time.time - _time : 0; }
	}
	public void ResetDux()
	{
		// Clearing the session lets the next response that contains "dux" set a new one.
		_duxsession = 0;
	}
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		if(!string.IsNullOrEmpty(Globals.API_URL))
			Server = Globals.API_URL;
		// Starting state is 500 dollars and one vehicle with id 0, set before Instance is
		// published.
		Funds = 500;
		_vehicles.Add(new LocalVehicle(0, 0, 0, 0));
		_instance = this;
	}
	// Use this for initialization
	void Start()
	{
		_local = LocalPlayer.Instance();
		// ProcessLocal reads _data and _local, so a request sent before Start would find them
		// null.
		_data = GetComponent<GameDataProperties>();
	}
	
	// Update is called once per frame
	void Update()
	{

	}
	void OnDestroy()
	{
		_instance = null;
	}
	/// <summary>
	/// Mutates the caller's dictionary: it adds "dux" when a session exists and the key is absent,
	/// and it overwrites or adds "rc". The reply always arrives at the end of the frame, never
	/// inside this call.
	/// </summary>
	public void SendRequest(string url, IDictionary request, _ResponseCallback callback, object context = null)
	{
		if(request != null && _duxsession != 0 && !request.Contains("dux")) request.Add("dux", _duxsession);
		if(request != null)
		{
			if(request.Contains("rc")) request["rc"] = _reqcnt++;
			else request.Add("rc", _reqcnt++);
		}
		_time = Time.time;
		StartCoroutine(_SendRequestLocal(Server, url, request, context, callback));
	}
	/// <summary>
	/// Stamps the dictionary the same way as SendRequest; the post flag only reaches the
	/// APIRequest, since ProcessLocal ignores it.
	/// </summary>
	public void PostRequest(string url, IDictionary post, _ResponseCallback callback, object context = null)
	{
		if(post != null && _duxsession != 0 && !post.Contains("dux")) post.Add("dux", _duxsession);
		if(post != null)
		{
			if(post.Contains("rc")) post["rc"] = _reqcnt++;
			else post.Add("rc", _reqcnt++);
		}
		_time = Time.time;
		StartCoroutine(_SendRequestLocal(Server, url, post, context, callback, true));
	}
	IEnumerator _SendRequest(string server, string url, IDictionary request, object context, _ResponseCallback callback, bool post = false)
	{
		// Builds a real HTTP request. The signature is the MD5 of the JSON wrapped in Offset and
		// "SS", encoded with GetBase64dux.
		APIRequest req = new APIRequest(url, request, post);
		url = server + Uri.EscapeUriString(url);
		var headers = new Dictionary<string, string> {
            { "Content-Type", "text/plain" },
		};
		// Echoes the last ETag the server returned.
		if(_ETag != null) headers.Add("ETag", _ETag);
		byte[] data = null;
		if(request != null)
		{
			string dux = SSTools.GetBase64dux(SSTools.GetMD5(Offset + "SS" + Json.Serialize(request) + Offset));
			byte[] req64 = System.Text.Encoding.UTF8.GetBytes(Json.Serialize(request));
			// For GET, the encoded JSON and the signature become two extra path segments after a
			// trailing slash is ensured. For POST, the body is "data=" plus the base64 JSON, and
			// the signature goes in the serial query parameter.
			if(post)
			{
				data = System.Text.Encoding.UTF8.GetBytes(Json.Serialize(request));
				data = System.Text.Encoding.UTF8.GetBytes("data=" + SSTools.GetBase64(data));
				url = url + "?serial=" + dux;
			}
			else
			{
				if(url.LastIndexOf("/") != url.Length - 1) url += '/';
				url = url + SSTools.GetBase64dux(req64) + '/' + dux + '/';
			}
		}
		if(Globals.Beta)
			Debug.Log("APIManager: " + url + ", send size=" + url.Length);
		var w = new WWW(url, data, headers);
		yield return w;
		_time = 0;
		string resp;
		// A transport error reaches the callback as a fail response with error "HTTP Error" and
		// the error text in errorLong; nothing else runs.
		if(!string.IsNullOrEmpty(w.error))
		{
			if(callback != null)
			{
				var dict = new Dictionary<string, string>();
				dict.Add("status", "fail");
				dict.Add("error", "HTTP Error");
				dict.Add("errorLong", w.error);
				callback(new APIResponse(dict, context, callback, req));
			}
			yield break;
		}
		resp = w.text;
		if(w.responseHeaders.ContainsKey("ETag"))
			_ETag = w.responseHeaders["ETag"];
		if(Globals.Beta)
			Debug.Log("APIManager: recv size=" + w.size + ", data=" + w.text);
		// An empty body calls no callback.
		if(resp != null && resp.Length > 0)
		{
			var r = new APIResponse(Json.Deserialize(resp) as IDictionary, context, callback);
			// The session is captured only while none is set.
			if(_duxsession == 0 && r.Dict != null && r.Dict.Contains("dux"))
			{
				_duxsession = SSTools.GetDictLong("dux", r.Dict);
			}
			if(callback != null)
				callback(r);
		}
	}
	IEnumerator _SendRequestLocal(string server, string url, IDictionary request, object context, _ResponseCallback callback, bool post = false)
	{
		APIRequest req = new APIRequest(url, request, post);
		if(Globals.Beta)
			Debug.Log("APIManagerLocal: " + url + ", send size=" + url.Length);
		// Waiting for the end of the frame keeps callbacks asynchronous, as with a network reply.
		yield return new WaitForEndOfFrame();
		_time = 0;
		string resp;
		resp = ProcessLocal(url, request);
		if(Globals.Beta)
		{
			if(string.IsNullOrEmpty(resp)) Debug.Log("APIManager: No response" + url);
			else
				Debug.Log("APIManager: recv size=" + resp.Length + ", data=" + resp);
		}
		// A null reply means ProcessLocal has no route for the URL. The callback gets a fail with
		// error "Unimplemented" and the URL in errorLong, and only this kind of response carries
		// the APIRequest.
		if(string.IsNullOrEmpty(resp))
		{
			if(callback != null)
			{
				//simulate an error
				var dict = new Dictionary<string, string>();
				dict.Add("status", "fail");
				dict.Add("error", "Unimplemented");
				dict.Add("errorLong", url);
				callback(new APIResponse(dict, context, callback, req));
			}
		}
		else if(resp != null && resp.Length > 0)
		{
			var r = new APIResponse(Json.Deserialize(resp) as IDictionary, context, callback);
			if(_duxsession == 0 && r.Dict != null && r.Dict.Contains("dux"))
			{
				_duxsession = SSTools.GetDictLong("dux", r.Dict);
			}
			if(callback != null)
				callback(r);
		}
	}
	//process requests locally
	string ProcessLocal(string url, IDictionary d)
	{
		// Routes on the first matching URL fragment in the order checked. Each branch starts from
		// status "ok", may switch it to "fail" with an error code, and returns the reply as JSON.
		Dictionary<string, object> resp = new Dictionary<string, object>();
		resp.Add("status", "ok");
		if(url.IndexOf("/buyvehicle/") >= 0)
		{
			int iid = SSTools.GetDictInt("itemid", d);
			var v = _data.GetVehicle(iid);
			// A vehicle that is already owned returns only status ok, charging nothing and
			// omitting funds and itemid.
			if(!v.Owned)
			{
				// Price is compared in dollars: with 500 funds and a price of 600, the reply is
				// fail with errNoFunds and funds 500.
				if(Funds >= v.Price)
				{
					Funds -= v.Price;
					FundsSpent += v.Price;
					AchievementManager.Instance.Report("funds_spent", FundsSpent);
					v.Owned = true;
					AddLocalVehicle(iid);
					AchievementManager.Instance.Report("vehicle_count", _vehicles.Count);
				}
				else
				{
					resp["status"] = "fail";
					resp.Add("error", "errNoFunds");
				}
				resp.Add("funds", Funds);
				resp.Add("itemid", iid);
			}
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/buyitem/") >= 0)
		{
			int iid = SSTools.GetDictInt("itemid", d);
			int price = _data.GetItemPrice(iid);
			var item = _data.GetItem(iid);
			PaintProperties p = item as PaintProperties;
			if(p != null && p.Custom)
			{
				// A custom paint is removed first, so IsItem fails and the paint is charged again
				// on each purchase.
				_items.Remove(iid);
			}
			if(!IsItem(iid))
			{
				if(Funds >= price)
				{
					Funds -= price;
					FundsSpent += price;
					AchievementManager.Instance.Report("funds_spent", FundsSpent);
					if(p != null && p.Custom)
						AchievementManager.Instance.Report("custom_color", true);
					var acc = item as AccessoryProperties;
					if(acc != null && acc.Type == AccessoryType.eBeacons)
						AchievementManager.Instance.Report("beacons", true);
					_items.Add(iid);
				}
				else
				{
					resp["status"] = "fail";
					resp.Add("error", "errNoFunds");
				}
				resp.Add("funds", Funds);
				resp.Add("itemid", iid);
			}
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/introduce/") >= 0)
		{
			resp.Add("funds", Funds);
			resp.Add("jobs", Jobs);
			resp.Add("token", "token");
			resp.Add("advalue", 100);
			resp.Add("fuelprice", 1.195f);
			resp.Add("statserial", "statserial");
			resp.Add("secure", true);
			resp.Add("timeofday", 0.25f);
			resp.Add("daylength", 1200);
			resp.Add("savekey", "savekey");
			resp.Add("items", _items);
			resp.Add("vehicles", SerializeVehicles());
			resp.Add("iap", _iaps);
			//compile items
			List<DepotProperties> items = new List<DepotProperties>();
			foreach(DepotProperties p in _data.DepotMods)
			{
				if(p.ID == 0 || IsItem(p.ID)) items.Add(p);
			}

			return Json.Serialize(resp);
		}
		if(url.IndexOf("/getsave/") >= 0)
		{
			resp.Add("savekey", "savekey");
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/putsave/") >= 0)
		{
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/save/") >= 0)
		{
			int id = SSTools.GetDictInt("id", d);
			// Echoes name and uniqueid only when the request has them.
			if(d.Contains("name")) resp.Add("name", d["name"]);
			resp.Add("id", id);
			if(d.Contains("uniqueid")) resp.Add("uniqueid", d["uniqueid"]);
			resp.Add("savekey", "savekey");
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/iap/") >= 0)
		{
			string iapid = SSTools.GetDictString("iapid", d);
			// Each purchase id is recorded once, but funds and booster time are granted on every
			// call.
			if(!_iaps.Contains(iapid))
			{
				_iaps.Add(iapid);
			}
			if(iapid == "com.jallerel.eas.12k") Funds += 12000;
			else if(iapid == "com.jallerel.eas.30k") Funds += 30000;
			else if(iapid == "com.jallerel.eas.100k") Funds += 100000;
			else if(iapid == "com.jallerel.eas.b1")
			{
				// Remaining time is kept and one day is added: with 3600 seconds left, the booster
				// ends 90000 seconds from now. An expired booster counts as 0 seconds left.
				int secs = _boostersecs - SSTools.Seconds();
				if(secs < 0) secs = 0;
				_boostersecs = secs + SSTools.Seconds() + 60 * 60 * 24;
			}
			else if(iapid == "com.jallerel.eas.b7")
			{
				int secs = _boostersecs - SSTools.Seconds();
				if(secs < 0) secs = 0;
				_boostersecs = secs + SSTools.Seconds() + 60 * 60 * 24 * 7;
			}
			else if(iapid == "com.jallerel.eas.b30")
			{
				int secs = _boostersecs - SSTools.Seconds();
				if(secs < 0) secs = 0;
				_boostersecs = secs + SSTools.Seconds() + 60 * 60 * 24 * 30;
			}
			resp.Add("iapid", iapid);
			resp.Add("funds", Funds);
			resp.Add("items", _items);
			resp.Add("vehicles", SerializeVehicles());
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/refundiap/") >= 0)
		{
			string iapid = SSTools.GetDictString("iapid", d);
			resp.Add("items", _items);
			resp.Add("vehicles", SerializeVehicles());
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/stats/") >= 0)
		{
			var stats = d["stats"] as IDictionary;
			int j = SSTools.GetDictInt("jobs", stats);
			int di = SSTools.GetDictInt("distance", stats);
			float f = SSTools.GetDictFloat("fuel", stats);
			int vid = SSTools.GetDictInt("vid", stats);
			// Distance and fuel are added to the matching vehicle; an unknown vid changes nothing.
			var v = GetLocalVehicle(vid);
			if(v != null)
			{
				v._distance += di;
				v._fuel += f;
			}
			resp.Add("statserial", "statserial");
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/rate/") >= 0)
		{
			// Rating pays five times the ad value, with no booster doubling.
			Funds += 5 * _local.AdValue;//add funds
			resp.Add("funds", Funds);
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/ad/") >= 0)
		{
			// An active booster doubles the ad payout.
			int m = !Booster ? _local.AdValue : _local.AdValue * 2;
			Funds += m;
			resp.Add("funds", Funds);
			resp.Add("token", "token");
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/pay/") >= 0)
		{
			int amount = SSTools.GetDictInt("amount", d);
			string token = SSTools.GetDictString("token", d);
			// A negative amount fails with no error code; the token is returned only on success.
			if(amount >= 0)
			{
				if(Funds >= amount)
				{
					Funds -= amount;
					resp.Add("funds", Funds);
					resp.Add("token", "token");
				}
				else
				{
					resp["status"] = "fail";
					resp.Add("error", "errNoFunds");
				}
			}
			else
			{
				resp["status"] = "fail";
			}
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/offer/") >= 0)
		{
			int type = SSTools.GetDictInt("type", d);
			// Only type 1 pays; other types echo funds unchanged.
			if(type == 1)
			{
				Funds += Booster ? _local.AdValue * 2 : _local.AdValue;
			}
			resp.Add("type", type);
			resp.Add("funds", Funds);
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/buyfuel/") >= 0)
		{
			int amount = SSTools.GetDictInt("amount", d);
			bool f = SSTools.GetDictBool("funds", d);
			if(f)
			{
				// Price is per 1000 units and truncated: at 1.195, buying 5000 costs 5, while
				// buying 500 costs 0 and fails with errAmount.
				int finamount = (int)(_local.FuelPrice * amount / 1000);
				if(finamount < 0) finamount = 0;
				if(finamount == 0) amount = 0;
				if(finamount > 0 && amount > 0)
				{
					if(finamount <= Funds)
					{
						Funds -= finamount;
						resp.Add("funds", Funds);
						resp.Add("amount", amount);
					}
					else
					{
						resp.Add("error", "errNoFunds");
						resp["status"] = "fail";
					}
				}
				else
				{
					resp.Add("error", "errAmount");
					resp["status"] = "fail";
				}
			}
			else
			{
				// With funds false, nothing is charged and the amount is echoed back.
				resp.Add("funds", Funds);
				resp.Add("amount", amount);
			}
			return Json.Serialize(resp);
		}
		if(url.IndexOf("/patient/") >= 0)
		{
			int vid = SSTools.GetDictInt("vid", d);
			int nr = SSTools.GetDictInt("nr", d);
			var v = GetLocalVehicle(vid);
			var p = _data.GetPatientObjectDataNum(nr);
			int secs = SSTools.Seconds();
			// An unknown vehicle id earns nothing, but the reply still reports booster, funds and
			// total jobs.
			if(v != null)
			{
				v._jobs++;
				Jobs += 1;
				// LifeSupport 50 and Category 2 give round(50 * 0.8) = 40.
				int bonus = Mathf.RoundToInt(p.LifeSupport * (0.4f + p.Category * 0.2f));
				//settle finance
				int funds = (UnityEngine.Random.Range(45, 55) * p.Category + p.LastGPSDistance * 6) * 75 / 100;
				// An active booster doubles both amounts. An expired one is zeroed and may be
				// replaced by a 15, 10 or 5 minute booster, with chances of 2.5%, 2.5% and 5%.
				if(_boostersecs > secs)
				{
					bonus *= 2;
					funds *= 2;
				}
				else
				{
					_boostersecs = 0;
					float rv = UnityEngine.Random.value;
					// On the second job, rv is fixed at 0.17, above every threshold, so no booster
					// is granted then.
					if(Jobs == 2)
						rv = 0.17f;
					if(rv <= 0.025f)
					{
						_boostersecs = secs + 60 * 15;
						resp.Add("nbooster", 15);
					}
					else if(rv <= 0.05f)
					{
						_boostersecs = secs + 60 * 10;
						resp.Add("nbooster", 10);
					}
					else if(rv <= 0.1f)
					{
						_boostersecs = secs + 60 * 5;
						resp.Add("nbooster", 5);
					}
				}
				Funds += funds + bonus;
				FundsEarned += funds + bonus;
				AchievementManager.Instance.Report("funds_earned", FundsEarned);
				resp.Add("patients", v._jobs);
				resp.Add("bonus", bonus);
			}
			resp.Add("booster", _boostersecs);
			resp.Add("funds", Funds);
			resp.Add("total_patients", Jobs);
			return Json.Serialize(resp);
		}
		// An unknown URL gives null, which the caller turns into an Unimplemented failure.
		return null;
	}
	public IDictionary Serialize()
	{
		// Writes funds in dollars, and adds the item and purchase lists themselves to the
		// dictionary.
		Dictionary<string, object> datadict = new Dictionary<string, object>();

		datadict.Add("funds", Funds);
		datadict.Add("jobs", Jobs);
		datadict.Add("booster", _boostersecs);
		datadict.Add("total_funds", FundsEarned);
		datadict.Add("funds_spent", FundsSpent);
		datadict.Add("items", _items);
		List<object> vehs = new List<object>();
		foreach(LocalVehicle v in _vehicles)
			vehs.Add(v.Serialize());
		datadict.Add("vehicles", vehs);
		datadict.Add("iap", _iaps);
		return datadict;
	}
	public void Deserialize(IDictionary d)
	{
		Funds = SSTools.GetDictInt("funds", d);
		Jobs = SSTools.GetDictInt("jobs", d);
		_boostersecs = SSTools.GetDictInt("booster", d);
		FundsEarned = SSTools.GetDictInt("total_funds", d);
		FundsSpent = SSTools.GetDictInt("funds_spent", d);
		// A list is replaced only when its key is present.
		if(d.Contains("vehicles"))
		{
			_vehicles.Clear();
			foreach(var o in d["vehicles"] as IList)
			{
				_vehicles.Add(new LocalVehicle(o as IList));
			}
		}
		if(d.Contains("items"))
		{
			_items.Clear();
			foreach(var o in d["items"] as IList)
			{
				// Entries must be boxed longs, as JSON parsing yields; a boxed int throws
				// InvalidCastException on this cast.
				_items.Add((int)(long)o);
			}
		}
		if(d.Contains("iap"))
		{
			_iaps.Clear();
			foreach(var o in d["iap"] as IList)
			{
				_iaps.Add(o as string);
			}
		}
	}
	void AddLocalVehicle(int id)
	{
		// Returns early for an id that is already present, so each vehicle id appears once.
		for(int i = 0; i < _vehicles.Count; ++i)
			if(_vehicles[i]._id == id) return;
		_vehicles.Add(new LocalVehicle(id, 0, 0, 0));
	}
	void RemoveLocalVehicle(int id)
	{
		for(int i = 0; i < _vehicles.Count; ++i)
			if(_vehicles[i]._id == id)
			{
				_vehicles.RemoveAt(i);
				return;
			}
	}
	LocalVehicle GetLocalVehicle(int id)
	{
		// Linear search; returns null when the id is absent.
		for(int i = 0; i < _vehicles.Count; ++i)
			if(_vehicles[i]._id == id) return _vehicles[i];
		return null;
	}
	bool IsItem(int id)
	{
		for(int i = 0; i < _items.Count; ++i)
			if(_items[i] == id) return true;
		return false;
	}
	IList SerializeVehicles()
	{
		List<object> list = new List<object>();
		foreach(LocalVehicle v in _vehicles)
			list.Add(v.Serialize());
		return list;
	}
}
