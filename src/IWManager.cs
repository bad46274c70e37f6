/*
 * Builds a grid world of road cells keyed "x_y", loading cell data from JSON text resources and
 * routing the player through it. When a cell is requested, GetCell takes an instance of its prefab
 * from a per-prefab pool, places its assets and pedestrian targets, and ReleaseCell returns
 * everything to the pools. The route methods search over neighbouring cells, using each prefab's
 * traffic waypoints to decide which exits can be reached from an entry. UpdatePlayerCell then
 * follows the player, shows direction arrows and fires the route callbacks. The searches share
 * _pathPool, _pathVisited and _routeTarget as scratch state, so they must not interleave. Awake
 * builds the prefab tables, Start loads the map, and InitializeSpawn must run before
 * InitializePlayer or BuildRoute.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IWManager : MonoBehaviour
{
	/// <summary>
	/// Squared distances, so they can be compared with squared magnitudes without a square root;
	/// 10000 corresponds to 100 world units.
	/// </summary>
	public static float MediumDrawDistanceSq = 10000;
	public static float NearDrawDistanceSq = 4900;
	public static float CellSpawnDistanceSq = 6400;
	public static float CellUnloadDistanceSq = 35344;

	/// <summary>
	/// LoadWorld keeps only the file name without its folder or extension, so this default loads
	/// the text resource "map".
	/// </summary>
	public string SavePath = "Assets\\IW\\Maps\\map.iw";

	/// <summary>
	/// XORed into every per-cell seed in CalcRandomSeed, so changing it changes which prefab a
	/// generated cell gets and which assets are picked.
	/// </summary>
	public int RandomSeed;
	/// <summary>
	/// Each prefab needs an IWCell; a second prefab with the same PrefabId is logged and skipped in
	/// InitializeCellCache.
	/// </summary>
	public GameObject[] CellPrefabs;
	/// <summary>
	/// Each entry needs an IWAsset, and the PrefabIds must be distinct, because Awake adds them
	/// with Dictionary.Add, which throws on a duplicate key.
	/// </summary>
	public GameObject[] Assets;
	public GameObject[] DirectionPrefabs;
	/// <summary>
	/// Number of pedestrian instances GetNPC may still create; it is decremented on each
	/// instantiation, so once it reaches zero only pooled pedestrians are handed out.
	/// </summary>
	public int NPCCap = 5;
	public GameObject NPCWaypoint;
	public GameObject[] NPCPrefabs;

	/// <summary>
	/// Cell key in "x_y" form; InitializeSpawn and BuildRoute split it at the first underscore and
	/// parse both halves with int.Parse.
	/// </summary>
	public string SpawnCell;
	public bool LoadMap;

	[SerializeField][HideInInspector]
	public IWLevelMaterial[] LevelMaterials;

	[SerializeField][HideInInspector]
	public IWSubLevel[] SubLevels;

	/// <summary>
	/// Each entry pairs a normal and a low prefab id; InitializeCellCache turns them into
	/// _assetQuality, keyed by the normal id.
	/// </summary>
	public IWQualityData[] Quality;

	private Dictionary<int, GameObject> _prefabs = new Dictionary<int, GameObject>();
	/// <summary>
	/// Cell data by "x_y" key; the data's cell field points to the live instance while the cell is
	/// visible and is null otherwise.
	/// </summary>
	private Dictionary<string, IWCellData> _cells = new Dictionary<string, IWCellData>();
	/// <summary>
	/// Inactive cell instances pooled by prefab id; GetCell pops from the end and ReleaseCell
	/// pushes back.
	/// </summary>
	private Dictionary<int, List<IWCell>> _cellCache = new Dictionary<int, List<IWCell>>();

	private Dictionary<IWAssetType, List<GameObject>> _assetPrefabs = new Dictionary<IWAssetType, List<GameObject>>();
	/// <summary>
	/// Inactive asset instances pooled by prefab id. GetCellAsset creates each entry, and
	/// ReleaseCell relies on that entry existing.
	/// </summary>
	private Dictionary<int, BetterList<IWAsset>> _assetCache = new Dictionary<int, BetterList<IWAsset>>();
	private Dictionary<int, GameObject> _asset2Prefab = new Dictionary<int, GameObject>();

	/// <summary>
	/// Prefab ids indexed first by the value SSTools.GetArrayLength gives for one side's traffic
	/// entries, then by that side's direction; the lines argument of GetCell must match the first
	/// key.
	/// </summary>
	private Dictionary<int, Dictionary<IWDirection, List<int>>> _line2entry = new Dictionary<int, Dictionary<IWDirection, List<int>>>();

	private BetterList<IWNPCTarget> _npcTargetCache = new BetterList<IWNPCTarget>();
	private BetterList<IWNPCMovement> _npcCache = new BetterList<IWNPCMovement>();

	/// <summary>
	/// Every active cell instance; ReleaseCell removes entries, so loops that release cells iterate
	/// over a copy.
	/// </summary>
	private BetterList<IWCell> _visibleCells = new BetterList<IWCell>();

	/// <summary>
	/// Cell coordinates currently placed at the world origin, passed to each cell's Initialize and
	/// ResetOrigin.
	/// </summary>
	private int _worldX;
	private int _worldY;

	private int _iwQuality;

	private Dictionary<int, IWQuality> _assetQuality = new Dictionary<int, IWQuality>();

	/// <summary>
	/// Scratch map from NPC target id to instance, rebuilt for each cell in SpawnCellNPCs.
	/// </summary>
	private Dictionary<int, IWNPCTarget> _npctmap = new Dictionary<int, IWNPCTarget>();

	public Dictionary<int, GameObject> Prefabs
	{
		get { return _prefabs; }
	}

	private static IWManager _instance;
	public static IWManager Instance
	{
		get { return _instance; }
	}

	/// <summary>
	/// Copy of RandomSeed taken in Awake, XORed into each cell seed.
	/// </summary>
	private uint _random = 0;
	public int AssetQuality
	{
		set { _iwQuality = value; }
		get { return _iwQuality; }
	}

	private Transform _spawnPoint;
	private TrafficWaypoint _spawnWaypoint;

	public Transform SpawnPoint
	{
		get { return _spawnPoint; }
	}

	public Dictionary<string, IWCellData> Cells
	{
		get { return _cells; }
	}

	public Dictionary<int, GameObject> Asset2Prefab
	{
		get { return _asset2Prefab; }
	}

	/// <summary>
	/// Ordered route legs; _routeIdx is the index of the leg held in _routeTarget.
	/// </summary>
	private List<IWRouteData> _route;

	private int _levelVersion = 0;
	public int LevelVersion
	{
		get { return _levelVersion; }
	}

	private string _mapname;

	/// <summary>
	/// The leg being followed. The search methods also swap it out for a while, because Expand,
	/// AddNewPathData and PreparePathPool read its x, y, key and entry.
	/// </summary>
	private IWRouteData _routeTarget;
	private int _routeIdx;
	private SSTools.CallbackArg _onTargetReached = null;
	private SSTools.CallbackArg _onCellChanged = null;
	private SSTools.CallbackArg _onPathUpdated = null;
	private SSTools.CallbackArg _onNextTarget = null;

	/// <summary>
	/// One route leg: the destination cell with the entry sides it may be entered from, and the
	/// cell path leading to it, with pathidx marking the player's position on that path.
	/// </summary>
	public class IWRouteData
	{
		public string key;
		public int x;
		public int y;
		public int visitcount;
		public IWDirection exit;
		public IWDirection entry;
		public IWDestinationType type;
		public IWCellData celldata;
		public BetterList<IWPathData> path;
		public int pathidx;

		/// <summary>
		/// Same "x_y_entry" format that GetRouteData builds, so BuildRoute can find a shared leg
		/// object in _routeVisited.
		/// </summary>
		public string RouteKey
		{
			get { return key + "_" + entry.ToString(); }
		}

		public IWRouteData()
		{
		}

		public IWRouteData(int xx, int yy, IWDirection ent)
		{
			entry = ent;
			x = xx;
			y = yy;
			key = xx.ToString() + "_" + yy.ToString();
		}

		/// <summary>
		/// Declared without override, so it runs only when called through an IWRouteData reference,
		/// as BuildRoute's log does.
		/// </summary>
		public string ToString()
		{
			return "Target:" + getpathstring() + " [" + key + " IN (" + entry.ToString() + ") -> OUT (" + exit.ToString() + ")";
		}

		private string getpathstring()
		{
			string s = string.Empty;
			if (path == null) {
				return s;
			}
			foreach (IWPathData pd in path) {
				if (s.Length > 0) {
					s += ", ";
				}
				s += pd.ToString();
			}
			return s;
		}
	}

	/// <summary>
	/// Search node: one cell entered from one side. prev links back toward the start, and distance
	/// is the sort priority.
	/// </summary>
	public class IWPathData
	{
		public int X;
		public int Y;
		public int distance;
		public string key;
		public IWCellData cd;
		public IWPathData prev;
		public IWDirection entry;
		public IWDirection exit;

		public IWPathData(int x, int y, IWDirection ent, IWCellData c = null)
		{
			X = x;
			Y = y;
			entry = ent;
			key = x.ToString() + "_" + y.ToString();
			cd = c;
		}

		public string ToString()
		{
			return key + "_" + formatDirection(entry.ToString()) + "->" + formatDirection(exit.ToString());
		}

		/// <summary>
		/// Declared without override; it matches on coordinates only, so two nodes for the same
		/// cell entered from different sides compare equal.
		/// </summary>
		public bool Equals(object obj)
		{
			IWPathData other = obj as IWPathData;
			if (other == null) {
				return false;
			} else {
				if (this == other) {
					return true;
				}
				if (X == other.X && Y == other.Y) {
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Drops the first two characters of the enum name, so "IWNorth" becomes "North". A value
		/// of 0 prints as "0", which is too short and gives " ? ".
		/// </summary>
		private string formatDirection(string s)
		{
			if (s.Length > 2) {
				return s.Substring(2);
			}
			return " ? ";
		}
	}

	/// <summary>
	/// Leg objects by RouteKey during BuildRoute, so revisiting a cell from the same side reuses
	/// the object and its visitcount keeps growing; cleared when BuildRoute ends.
	/// </summary>
	private Dictionary<string, IWRouteData> _routeVisited = new Dictionary<string, IWRouteData>();
	/// <summary>
	/// Open list of the searches; FindPathToTarget and FindDestinationRoute sort it so the lowest
	/// distance sits at the end.
	/// </summary>
	private BetterList<IWPathData> _pathPool = new BetterList<IWPathData>();
	/// <summary>
	/// Closed set keyed "x_y_entry", plus the bare key of the start cell, so a cell may be reached
	/// once from each side.
	/// </summary>
	private Dictionary<string, bool> _pathVisited = new Dictionary<string, bool>();
	/// <summary>
	/// Scratch buffers that IWCell fills in GetAllTrafficEntries and GetAllTrafficExits; each call
	/// overwrites the previous content.
	/// </summary>
	private BetterList<IWRoadData> _roadData = new BetterList<IWRoadData>();
	private BetterList<IWRoadData> _roadDataCache = new BetterList<IWRoadData>();

	public SSTools.CallbackArg OnTargetReached
	{
		set { _onTargetReached = value; }
		get { return _onTargetReached; }
	}

	public SSTools.CallbackArg OnNextTarget
	{
		set { _onNextTarget = value; }
		get { return _onNextTarget; }
	}

	public SSTools.CallbackArg OnPathUpdated
	{
		set { _onPathUpdated = value; }
		get { return _onPathUpdated; }
	}

	public SSTools.CallbackArg OnCellChanged
	{
		set { _onCellChanged = value; }
		get { return _onCellChanged; }
	}

	public IWRouteData RouteTarget
	{
		get { return _routeTarget; }
	}

	public string MapName
	{
		get { return _mapname; }
	}

	/// <summary>
	/// Sets the singleton, builds the cell tables, then indexes the asset prefabs by type and by
	/// PrefabId.
	/// </summary>
	void Awake()
	{
		_instance = this;
		InitializeCellCache();
		foreach (GameObject asset in Assets) {
			IWAsset ass = asset.GetComponent<IWAsset>();
			if (!_assetPrefabs.ContainsKey(ass.Type)) {
				_assetPrefabs.Add(ass.Type, new List<GameObject>());
			}
			_assetPrefabs[ass.Type].Add(asset);
			_asset2Prefab.Add(ass.PrefabId, asset);
		}

		_random = (uint)RandomSeed;
	}

	/// <summary>
	/// Visited set for walks over the waypoint graph, so a loop of waypoints cannot recurse
	/// forever; it is cleared before each walk.
	/// </summary>
	private Dictionary<TrafficWaypoint, bool> _exitAvailableHelper = new Dictionary<TrafficWaypoint, bool>(32);
	/// <summary>
	/// For every side where a prefab has an exit, its id is filed under that side's entry count and
	/// direction. For example, a prefab with a north exit and an entry count of 2 goes into
	/// _line2entry[2][IWNorth].
	/// </summary>
	private void InitializeCellCache()
	{
		_line2entry.Clear();
		_prefabs.Clear();
		_assetQuality.Clear();
		foreach (GameObject prefab in CellPrefabs) {
			IWCell cell = prefab.GetComponent<IWCell>();
			if (_prefabs.ContainsKey(cell.PrefabId)) {
				Debug.LogError("Duplicate PrefabId: " + cell.name + " vs. " + _prefabs[cell.PrefabId].name);
				continue;
			}
			_prefabs.Add(cell.PrefabId, prefab);

			if (cell.IsExit(IWDirection.IWNorth)) {
				int hashkey = SSTools.GetArrayLength(cell.TrafficNorthEntries);
				// All four direction lists are created with the first prefab for a count, so a
				// list can stay empty, and GetEntryCell would then divide by zero.
				if (!_line2entry.ContainsKey(hashkey)) {
					Dictionary<IWDirection, List<int>> d = new Dictionary<IWDirection, List<int>>();
					d.Add(IWDirection.IWNorth, new List<int>());
					d.Add(IWDirection.IWSouth, new List<int>());
					d.Add(IWDirection.IWWest, new List<int>());
					d.Add(IWDirection.IWEast, new List<int>());
					_line2entry.Add(hashkey, d);
				}
				_line2entry[hashkey][IWDirection.IWNorth].Add(cell.PrefabId);
			}

			if (cell.IsExit(IWDirection.IWSouth)) {
				int hashkey = SSTools.GetArrayLength(cell.TrafficSouthEntries);
				if (!_line2entry.ContainsKey(hashkey)) {
					Dictionary<IWDirection, List<int>> d = new Dictionary<IWDirection, List<int>>();
					d.Add(IWDirection.IWNorth, new List<int>());
					d.Add(IWDirection.IWSouth, new List<int>());
					d.Add(IWDirection.IWWest, new List<int>());
					d.Add(IWDirection.IWEast, new List<int>());
					_line2entry.Add(hashkey, d);
				}
				_line2entry[hashkey][IWDirection.IWSouth].Add(cell.PrefabId);
			}

			if (cell.IsExit(IWDirection.IWWest)) {
				int hashkey = SSTools.GetArrayLength(cell.TrafficWestEntries);
				if (!_line2entry.ContainsKey(hashkey)) {
					Dictionary<IWDirection, List<int>> d = new Dictionary<IWDirection, List<int>>();
					d.Add(IWDirection.IWNorth, new List<int>());
					d.Add(IWDirection.IWSouth, new List<int>());
					d.Add(IWDirection.IWWest, new List<int>());
					d.Add(IWDirection.IWEast, new List<int>());
					_line2entry.Add(hashkey, d);
				}
				_line2entry[hashkey][IWDirection.IWWest].Add(cell.PrefabId);
			}

			if (cell.IsExit(IWDirection.IWEast)) {
				int hashkey = SSTools.GetArrayLength(cell.TrafficEastEntries);
				if (!_line2entry.ContainsKey(hashkey)) {
					Dictionary<IWDirection, List<int>> d = new Dictionary<IWDirection, List<int>>();
					d.Add(IWDirection.IWNorth, new List<int>());
					d.Add(IWDirection.IWSouth, new List<int>());
					d.Add(IWDirection.IWWest, new List<int>());
					d.Add(IWDirection.IWEast, new List<int>());
					_line2entry.Add(hashkey, d);
				}
				_line2entry[hashkey][IWDirection.IWEast].Add(cell.PrefabId);
			}
		}

		if (Quality != null && Quality.Length > 0) {
			foreach (IWQualityData qd in Quality) {
				// Dictionary.Add throws if two Quality entries share a normal prefab id.
				_assetQuality.Add(qd.Normal.PrefabId, new IWQuality(qd.Normal.PrefabId, qd.Low.PrefabId));
			}
		}
	}

	void Start()
	{
		if (LoadMap) {
			LoadWorld(SavePath);
		}
	}

	/// <summary>
	/// Strips the folder and the extension. For example, "Assets\\IW\\Maps\\map.iw" becomes
	/// "map.iw", which is stored as the map name, and then "map", which is loaded. A name without a
	/// dot makes Substring throw.
	/// </summary>
	public void LoadWorld(string name)
	{
		string s = _mapname = name.Substring(name.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
		s = s.Substring(0, s.LastIndexOf("."));
		TextAsset t = Resources.Load(s) as TextAsset;
		s = t.text;

		_spawnPoint = null;
		_spawnWaypoint = null;
		IDictionary<string, object> d = MiniJSONSS.Json.Deserialize(s) as IDictionary<string, object>;
		IDictionary cells = d["Cells"] as IDictionary;
		LoadCells(cells);

		// The version is read before the sub-level loop, which reuses d for each sub-level file.
		if (d.ContainsKey("version")) {
			_levelVersion = SSTools.GetDictInt("version", d as IDictionary);
		}

		if (d.ContainsKey("SubLevels")) {
			IList sublevels = d["SubLevels"] as IList;
			List<IWSubLevel> allsubs = new List<IWSubLevel>();
			// Each sub level names another text resource whose cells are merged into _cells under
			// keys mapped by sub.GetKey.
			foreach (IDictionary el in sublevels) {
				IWSubLevel sub = new IWSubLevel(el);
				allsubs.Add(sub);

				string subs = sub.Name;
				int idx = subs.LastIndexOf(".");
				if (idx >= 0) {
					subs = sub.Name.Substring(0, idx);
				}
				TextAsset tt = Resources.Load(subs) as TextAsset;
				s = tt.text;
				d = MiniJSONSS.Json.Deserialize(s) as IDictionary<string, object>;
				sub.LoadCells = true;
				sub.LoadAssets = true;
				LoadCells(d["Cells"] as IDictionary, sub);
			}
			SubLevels = allsubs.ToArray();
		}

		SetLevelMaterials(_mapname);
		// The spawn is placed here only when no minimap is present and a spawn cell is set.
		if (IWMinimap.Instance == null && !string.IsNullOrEmpty(SpawnCell)) {
			InitializeSpawn(SpawnCell);
		}
	}

	/// <summary>
	/// Releases every visible cell, then destroys all pooled cells and assets and forgets all cell
	/// data. A following LoadWorld starts from empty pools and the origin at 0,0.
	/// </summary>
	public void ClearWorld()
	{
		// ReleaseCell removes from _visibleCells, so the loop walks a copy.
		BetterList<IWCell> copy = new BetterList<IWCell>();
		foreach (IWCell cell in _visibleCells) {
			copy.Add(cell);
		}
		foreach (IWCell cell in copy) {
			ReleaseCell(cell);
		}

		// Runs after the releases, because ReleaseCell pushes each cell into _cellCache.
		foreach (List<IWCell> cells in _cellCache.Values) {
			foreach (IWCell c in cells) {
				GameObject.Destroy(c.gameObject);
			}
			cells.Clear();
		}
		_cellCache.Clear();

		foreach (BetterList<IWAsset> assets in _assetCache.Values) {
			foreach (IWAsset a in assets) {
				GameObject.Destroy(a.gameObject);
			}
			assets.Clear();
		}

		foreach (IWCellData cd in _cells.Values) {
			cd.cell = null;
		}
		_cells.Clear();
		_assetCache.Clear();
		_visibleCells.Clear();

		if (_spawnPoint != null) {
			GameObject.Destroy(_spawnPoint.gameObject);
		}
		_spawnPoint = null;
		_spawnWaypoint = null;
		_worldX = 0;
		_worldY = 0;
	}

	/// <summary>
	/// Reuses existing IWCellData for a key, so a later file replaces the Data and sublevel of an
	/// earlier one in place, and a live cell keeps its reference.
	/// </summary>
	private void LoadCells(IDictionary cells, IWSubLevel sublvl = null)
	{
		foreach (string key in cells.Keys) {
			IDictionary cd = cells[key] as IDictionary;
			string k = sublvl == null ? key : sublvl.GetKey(key);
			IWCellData c = null;

			if (_cells.ContainsKey(k)) {
				c = _cells[k];
			} else {
				c = new IWCellData();
				_cells.Add(k, c);
			}
			c.sublevel = sublvl;
			c.Data = cd;
		}
	}

	public bool IsCellVisible(string key)
	{
		for (int i = 0; i < _visibleCells.Count; i++) {
			if (key == _visibleCells[i].GetKey()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Unlike ClearWorld, keeps the cell data and pools and only returns the visible cells to them;
	/// the spawn point is removed with DestroyImmediate.
	/// </summary>
	public void ResetMap()
	{
		if (_spawnPoint) {
			GameObject.DestroyImmediate(_spawnPoint.gameObject);
		}
		_spawnWaypoint = null;
		_spawnPoint = null;

		BetterList<IWCell> tmp = new BetterList<IWCell>();
		foreach (IWCell cell in _visibleCells) {
			tmp.Add(cell);
		}
		foreach (IWCell c in tmp) {
			ReleaseCell(c);
		}
		_visibleCells.Clear();
	}

	/// <summary>
	/// Recentres the world on cell (x, y) and returns how far existing objects must move. Cell x
	/// maps to world z and cell y to world x, 108 units per cell. From origin (0,0) to (2,1),
	/// offset = ((0-1)*108, 0, (0-2)*108) = (-108, 0, -216).
	/// </summary>
	public Vector3 SetWorldOrigin(int x, int y)
	{
		if (_worldX == x && _worldY == y) {
			return Vector3.zero;
		}
		Vector3 offset = new Vector3((_worldY - y) * 108f, 0, (_worldX - x) * 108f);
		_worldX = x;
		_worldY = y;
		foreach (IWCell cell in _visibleCells) {
			cell.ResetOrigin(_worldX, _worldY);
		}

		return offset;
	}

	/// <summary>
	/// Runs at most once until the spawn point is cleared; later calls return a zero offset.
	/// </summary>
	public Vector3 InitializeSpawn(string cellkey, IWDirection entry = 0)
	{
		if (_spawnPoint != null) {
			return Vector3.zero;
		}
		GameObject go = new GameObject("iwspawnpoint");
		go.hideFlags = HideFlags.HideInHierarchy;
		_spawnPoint = go.transform;
		SpawnCell = cellkey;
		// The key must already be in _cells. Because of that, GetCell below never generates data,
		// and the lines argument of -1 is never used.
		IWCellData celldata = _cells[cellkey];
		int idx = cellkey.IndexOf("_");
		int x = int.Parse(cellkey.Substring(0, idx));
		int y = int.Parse(cellkey.Substring(idx + 1));
		Vector3 offset = SetWorldOrigin(x, y);
		IWCell cell = GetCell(x, y, celldata.altitude, -1, IWDirection.IWEast, null);

		TrafficWaypoint spawn = null;
		// With no entry side given, a random entry waypoint is taken from Unity's Random, which
		// does not depend on the cell seed.
		if (entry == 0) {
			cell.GetAllTrafficEntries(_roadData, _roadDataCache);
			spawn = _roadData[UnityEngine.Random.Range(0, _roadData.Count)].waypoint;
		} else {
			TrafficWaypoint[] twp = null;
			switch (entry) {
				case IWDirection.IWNorth: twp = cell.TrafficNorthEntries; break;
				case IWDirection.IWEast: twp = cell.TrafficEastEntries; break;
				case IWDirection.IWSouth: twp = cell.TrafficSouthEntries; break;
				case IWDirection.IWWest: twp = cell.TrafficWestEntries; break;
			}
			foreach (TrafficWaypoint wp in twp) {
				if (wp == null) {
					continue;
				}
				spawn = wp;
				break;
			}
		}
		// If the spawn waypoint's first destination is not one of the cell's exits, the spawn
		// moves one waypoint forward onto it.
		if (spawn.Destinations.Length > 0) {
			cell.GetAllTrafficExits(_roadData, _roadDataCache);
			TrafficWaypoint exit = spawn.Destinations[0];
			bool exists = false;
			foreach (IWRoadData iwrd in _roadData) {
				if (iwrd.waypoint == exit) {
					exists = true;
					break;
				}
			}
			if (!exists) {
				spawn = exit;
			}
		}
		_spawnPoint.position = spawn.Transf.position;
		_spawnPoint.rotation = spawn.Transf.rotation;
		_spawnWaypoint = spawn;

		return offset;
	}

	/// <summary>
	/// Needs InitializeSpawn to have set SpawnCell and its waypoint; otherwise the call does
	/// nothing.
	/// </summary>
	public void InitializePlayer(IWPlayer plr)
	{
		if (!string.IsNullOrEmpty(SpawnCell) && _spawnWaypoint != null) {
			IWCellData celldata = _cells[SpawnCell];
			plr.Initialize(celldata.cell, _spawnWaypoint);
			celldata.cell.SpawnNeighbours(plr.Transf.position);
		}
	}

	/// <summary>
	/// Returns the live instance if the cell is already visible. An unknown key gets new data,
	/// whose prefab is chosen from the lines and entry arguments and the coordinate seed. Otherwise
	/// a pooled instance is set up with its assets and pedestrians and marked visible.
	/// </summary>
	public IWCell GetCell(int x, int y, int altitude, int lines, IWDirection entry, IWCell fromCell = null)
	{
		string key = x + "_" + y;
		uint seed = CalcRandomSeed(x, y);
		int prefabid = 0;
		IWCellData cd = null;
		if (_cells.ContainsKey(key)) {
			cd = _cells[key];
			if (cd.cell != null) {
				return cd.cell;
			}
		} else {
			cd = new IWCellData(GetEntryCell(lines, entry, seed));
			_cells.Add(key, cd);
		}
		prefabid = _cells[key].prefabid;

		if (!_cellCache.ContainsKey(prefabid)) {
			_cellCache.Add(prefabid, new List<IWCell>());
		}
		List<IWCell> cache = _cellCache[prefabid];

		if (cache.Count == 0) {
			IWCell newCell = (Instantiate(_prefabs[prefabid]) as GameObject).GetComponent<IWCell>();
			newCell.Transf.parent = transform;
			cache.Add(newCell);
		}
		IWCell cellInst = cache[cache.Count - 1];
		// The altitude argument is ignored; the stored cell data decides it.
		altitude = cd.altitude;
		cellInst.Initialize(x, y, _worldX, _worldY, altitude, seed, cd);
		cellInst.name = key;
		cellInst.EnableDestinations = cd.destinations;
		cellInst.gameObject.SetActive(true);
		cache.RemoveAt(cache.Count - 1);
		_cells[key].cell = cellInst;

		SpawnCellAssets(cellInst, cd);
		// Pedestrians are placed while new ones may still be created or pooled ones are available.
		if (NPCCap > 0 || _npcCache.Count > 0) {
			SpawnCellNPCs(cellInst, cd);
		}
		_visibleCells.Add(cellInst);
		// With an active route, the new cell may be the next one on the path and so may need its
		// arrow.
		if (_routeTarget != null) {
			UpdateNextPathCell(_routeTarget.pathidx + 1, cellInst);
		}
		return cellInst;
	}

	/// <summary>
	/// Picks deterministically from the seed: with seed 17 and three candidate prefabs, index 17 %
	/// 3 = 2. A count missing from _line2entry throws, and an empty list divides by zero.
	/// </summary>
	private int GetEntryCell(int lines, IWDirection entry, uint seed)
	{
		List<int> l = _line2entry[lines][entry];
		int idx = (int)(seed % l.Count);
		return l[idx];
	}

	public void SpawnCellAssets(IWCell cell, IWCellData iwcd)
	{
		// Each quality entry is reset before this cell's assets are placed, so the choices made by
		// GetNextPrefabId start fresh for each cell.
		foreach (IWQuality q in _assetQuality.Values) {
			q.Reset();
		}
		foreach (IWAssetData ad in iwcd.assets) {
			SpawnAsset(cell, ad);
		}

		if (!iwcd.destinations || iwcd.destassets == null) {
			return;
		}
		// destassets[i] belongs to the prefab's Destinations[i]. A negative value means that
		// destination has no asset, and entries past the end of Destinations are ignored.
		for (int i = 0; i < iwcd.destassets.Count; i++) {
			if (cell.Destinations.Length > i) {
				int idx = iwcd.destassets[i];
				if (idx >= 0) {
					IWAsset asset = cell.GetAsset(idx);
					cell.Destinations[i].Asset = asset;
				}
			}
		}
	}

	/// <summary>
	/// Places a pooled asset under the cell. pos0, pos1 and pos2 map to local x, z and y, and rot,
	/// rot1 and rot2 to Euler y, x and z. Unknown prefab ids give no asset and are skipped.
	/// </summary>
	public void SpawnAsset(IWCell cell, IWAssetData ad)
	{
		IWAsset asset = GetCellAsset(ad.prefabid);
		if (asset) {
			asset.Idx = ad.idx;
			asset.Transf.parent = cell.Transf;
			Vector3 p = asset.Transf.localPosition;
			p.x = ad.pos0;
			p.z = ad.pos1;
			p.y = ad.pos2;
			asset.Transf.localPosition = p;
			p = asset.Transf.localEulerAngles;
			p.y = ad.rot;
			p.x = ad.rot1;
			p.z = ad.rot2;
			asset.Transf.localEulerAngles = p;
			asset.DeSerializeCustom(ad.custom);
			asset.Show(true);
			cell.AddAsset(asset);
		}
	}

	/// <summary>
	/// The first pass creates every target so the second can turn target ids into references in any
	/// order. Outside play mode only the targets are built. In play mode between MinPedestrians and
	/// MaxPedestrians free targets become pedestrian slots.
	/// </summary>
	private void SpawnCellNPCs(IWCell cell, IWCellData iwcd)
	{
		if (iwcd.maxnpcs == 0) {
			return;
		}
		cell.Pedestrians = true;
		cell.MaxPedestrians = iwcd.maxnpcs;
		cell.MinPedestrians = iwcd.minnpcs;
		_npctmap.Clear();
		foreach (IWNPCData nd in iwcd.npctargets) {

			IWNPCTarget npct = GetNPCTarget();
			npct.Id = nd.id;
			Vector3 p = npct.Transf.localPosition;
			p.x = nd.posx;
			p.y = nd.posy;
			p.z = nd.posz;
			npct.Transf.parent = cell.Transf;
			npct.Transf.localPosition = p;
			_npctmap.Add(npct.Id, npct);
		}
		foreach (IWNPCData nd in iwcd.npctargets) {
			IWNPCTarget npct = _npctmap[nd.id];
			if (npct.NextTargets.Length != nd.targets.Count) {
				npct.NextTargets = new NPCMovementTarget[nd.targets.Count];
			}
			int i = 0;
			foreach (int id in nd.targets) {
				npct.NextTargets[i++] = _npctmap[id];
			}
			cell.NPCTargets.Add(npct);
			npct.gameObject.SetActive(false);
		}

		if (!Application.isPlaying) {
			return;
		}
		// Integer Random.Range excludes its upper bound, hence the +1. With min 1 and max 3 the
		// count is 1, 2 or 3.
		int count = UnityEngine.Random.Range(cell.MinPedestrians, cell.MaxPedestrians + 1);
		for (int c = 0; c < count; c++) {
			IWNPCTarget nt = null;
			int limiter = 0;
			// Up to five random draws look for an unused target; if all five hit used ones, the
			// method returns and no further slots are made for this cell.
			do {
				nt = cell.NPCTargets[UnityEngine.Random.Range(0, cell.NPCTargets.Count)];
				++limiter;
				if (limiter > 5) {
					return;
				}
			} while (nt.Used);
			nt.Used = true;
			Vector3 p = nt.Transf.localPosition;
			// The slot is raised 0.25 above its target.
			p.y += 0.25f;
			IWNPCTargetPos nttp = new IWNPCTargetPos(p, nt);
			cell.NPCTPs.Add(nttp);
		}
	}

	public void ReleaseNPCTarget(IWNPCTarget t)
	{
		t.Used = false;
		_npcTargetCache.Add(t);
	}

	public void ReleaseNPC(IWNPCMovement t)
	{
		// A pooled pedestrian drops its walk, or it would head back there from its next slot.
		t.PrevTarget = null;
		t.SetTarget(null);
		_npcCache.Add(t);
		t.Transf.parent = null;
		t.gameObject.SetActive(false);
	}

	public IWNPCTarget GetNPCTarget()
	{
		IWNPCTarget nt = null;
		if (_npcTargetCache.Count > 0) {
			nt = _npcTargetCache.Pop();
		} else {
			nt = (GameObject.Instantiate(NPCWaypoint) as GameObject).GetComponent<IWNPCTarget>();
			// Target markers are drawn only in the editor, never while playing.
			nt.GetComponent<Renderer>().enabled = !Application.isPlaying;
		}
		return nt;
	}

	/// <summary>
	/// Reuses a pooled pedestrian first and creates a new one only while NPCCap is above zero;
	/// otherwise it returns null. Either kind is reset to alive.
	/// </summary>
	public IWNPCMovement GetNPC()
	{
		IWNPCMovement nm = null;
		if (_npcCache.Count > 0) {
			nm = _npcCache.Pop();
			nm.gameObject.SetActive(true);
		} else if (NPCCap > 0) {
			nm = (GameObject.Instantiate(NPCPrefabs[UnityEngine.Random.Range(0, NPCPrefabs.Length)]) as GameObject).GetComponent<IWNPCMovement>();
			nm.gameObject.SetActive(true);
			NPCCap--;
		}
		if (nm) {
			nm.SetDead(false);
		}
		return nm;
	}

	/// <summary>
	/// The seed modulo the number of prefabs of that type picks the prefab, for example seed 10
	/// with four prefabs gives index 2. The result is null when no prefab has that type, and the
	/// returned asset has no parent.
	/// </summary>
	public IWAsset GetRandomCellAsset(IWAssetType type, uint seed)
	{
		if (_assetPrefabs.ContainsKey(type)) {
			List<GameObject> prefabs = _assetPrefabs[type];
			int idx = (int)(seed % prefabs.Count);
			GameObject prefab = prefabs[idx];
			IWAsset prefabAsset = prefab.GetComponent<IWAsset>();
			if (!_assetCache.ContainsKey(prefabAsset.PrefabId)) {
				_assetCache.Add(prefabAsset.PrefabId, new BetterList<IWAsset>());
			}
			BetterList<IWAsset> cache = _assetCache[prefabAsset.PrefabId];

			if (cache.Count == 0) {
				IWAsset newAsset = (Instantiate(prefab) as GameObject).GetComponent<IWAsset>();
				cache.Add(newAsset);
			}
			IWAsset asset = cache.Pop();
			asset.gameObject.SetActive(true);
			return asset;
		}
		return null;
	}

	public IWAsset GetCellAsset(int prefabId)
	{
		// The quality swap happens before the pool lookup, so pools hold the prefab that is
		// actually instantiated.
		if (_assetQuality.ContainsKey(prefabId)) {
			prefabId = _assetQuality[prefabId].GetNextPrefabId(_iwQuality);
		}
		// The pool entry is created even when no prefab exists for the id, and the method then
		// returns null.
		if (!_assetCache.ContainsKey(prefabId)) {
			_assetCache.Add(prefabId, new BetterList<IWAsset>());
		}
		BetterList<IWAsset> cache = _assetCache[prefabId];

		if (cache.Count == 0) {
			if (!_asset2Prefab.ContainsKey(prefabId)) {
				return null;
			}
			IWAsset newAsset = (Instantiate(_asset2Prefab[prefabId]) as GameObject).GetComponent<IWAsset>();
			cache.Add(newAsset);
		}
		IWAsset asset = cache.Pop();
		asset.gameObject.SetActive(true);
		return asset;
	}

	/// <summary>
	/// Undoes GetCell. The cell data is unlinked, assets go back to the pool of their own PrefabId,
	/// traffic, targets and pedestrians are released, and the reset cell is pooled under its data's
	/// prefab id. The key must still be in _cells.
	/// </summary>
	public void ReleaseCell(IWCell cell)
	{
		string key = cell.GetKey();
		cell.gameObject.SetActive(false);
		cell.gameObject.name = "_cached_";
		_cells[key].cell = null;
		foreach (IWAsset asset in cell.Assets) {
			asset.Transf.parent = null;
			asset.gameObject.SetActive(false);
			_assetCache[asset.PrefabId].Add(asset);
		}

		if (TrafficSystem.Instance() != null)
			TrafficSystem.Instance().ReleaseCell(cell.Transf);
		if (cell.Pedestrians) {
			foreach (IWNPCTarget trgt in cell.NPCTargets) {
				trgt.Transf.parent = null;
				ReleaseNPCTarget(trgt);
			}
			cell.NPCTargets.Clear();
			cell.Pedestrians = false;
		}
		if (cell.NPCTPs != null && cell.NPCTPs.Count > 0) {
			foreach (IWNPCTargetPos npc in cell.NPCTPs) {
				if (npc.NPC) {
					ReleaseNPC(npc.NPC);
				}
			}
			cell.NPCTPs.Clear();
		}

		cell.Reset();
		_cellCache[_cells[key].prefabid].Add(cell);
		_visibleCells.Remove(cell);
	}

	/// <summary>
	/// Hashes "x_y" with MD5, folds the bytes into one uint by summing each byte rotated by eight
	/// bits per position, then XORs the map seed. The same coordinates always give the same seed
	/// for a given RandomSeed.
	/// </summary>
	private uint CalcRandomSeed(int x, int y)
	{
		byte[] md5 = SSTools.GetMD5(x + "_" + y);
		uint l = 0;
		for (uint i = 0; i < md5.Length; i++) {
			l += SSTools.RotateLeft(md5[i], (int)(i) * 8);
		}
		l = _random ^ l;

		return l;
	}

	/// <summary>
	/// Applies the material swaps of the first entry whose LevelName contains the map name; later
	/// matches are ignored.
	/// </summary>
	public void SetLevelMaterials(string name)
	{
		foreach (IWLevelMaterial ms in LevelMaterials) {
			int idx = ms.LevelName.IndexOf(name);
			if (idx >= 0) {
				foreach (IWMaterialSwap mswap in ms.Swap) {
					SSTools.CopyMaterial(mswap.Base, mswap.Override);
				}
				IWClimate ic = IWClimate.Instance;
				if (ic != null)
					ic.UpdateMaterials(ms.Swap);
				break;
			}
		}
	}

	public void HideDirectionArrows()
	{
		foreach (IWCell c in _visibleCells) {
			c.HideDirectionArrow();
		}
	}

	/// <summary>
	/// Stores the legs without choosing a target; SetRouteTarget must follow. The single-leg
	/// overload below does both.
	/// </summary>
	public void SetRoute(List<IWRouteData> route)
	{
		_route = route;
		_routeIdx = 0;
	}

	public void SetRoute(IWRouteData route)
	{
		_route = new List<IWRouteData>();
		_route.Add(route);
		_routeIdx = 0;
		SetRouteTarget(0);
	}

	/// <summary>
	/// Plans from cell c to (tx, ty). The neighbours are seeded regardless of the side the player
	/// entered from, and the first node's entry is 0. Returns null and clears the target when c is
	/// the target cell or the target key is unknown. A failed search still makes the leg active,
	/// with an empty path.
	/// </summary>
	public IWRouteData FindRouteToTarget(int tx, int ty, IWDirection targetentry, IWDestinationType desttype, IWCell c)
	{
		if (c.X == tx && c.Y == ty) {
			_routeTarget = null;
			return null;
		}

		IWRouteData rt = new IWRouteData(tx, ty, targetentry);

		if (!_cells.ContainsKey(rt.key)) {
			_routeTarget = null;
			return null;
		}
		rt.celldata = _cells[rt.key];

		rt.exit = 0;
		rt.pathidx = 0;
		rt.type = desttype;
		rt.path = new BetterList<IWPathData>();
		_routeTarget = rt;

		_pathPool.Clear();
		_pathVisited.Clear();
		_pathVisited.Add(c.GetKey(), true);

		// Add all neighbour cells as paths
		IWPathData pd = null;
		// Neighbour convention used throughout: an east exit leads to x-1 and a west exit to x+1,
		// north to y+1 and south to y-1, and the neighbour is entered from the opposite side.
		if (c.IsExit(IWDirection.IWEast)) {
			pd = new IWPathData(c.X - 1, c.Y, IWDirection.IWWest, null);
			pd.prev = null;
			// Each neighbour must have data in _cells, or the lookup throws.
			pd.cd = _cells[pd.key];
			pd.distance = Math.Abs(_routeTarget.x - pd.X) + Math.Abs(_routeTarget.y - pd.Y);
			_pathPool.Add(pd);
			AddVisitedPath(pd);
		}
		if (c.IsExit(IWDirection.IWNorth)) {
			pd = new IWPathData(c.X, c.Y + 1, IWDirection.IWSouth, null);
			pd.prev = null;
			pd.cd = _cells[pd.key];
			pd.distance = Math.Abs(_routeTarget.x - pd.X) + Math.Abs(_routeTarget.y - pd.Y);
			_pathPool.Add(pd);
			AddVisitedPath(pd);
		}
		if (c.IsExit(IWDirection.IWSouth)) {
			pd = new IWPathData(c.X, c.Y - 1, IWDirection.IWNorth, null);
			pd.prev = null;
			pd.cd = _cells[pd.key];
			pd.distance = Math.Abs(_routeTarget.x - pd.X) + Math.Abs(_routeTarget.y - pd.Y);
			_pathPool.Add(pd);
			AddVisitedPath(pd);
		}
		if (c.IsExit(IWDirection.IWWest)) {
			pd = new IWPathData(c.X + 1, c.Y, IWDirection.IWEast, null);
			pd.prev = null;
			pd.cd = _cells[pd.key];
			pd.distance = Math.Abs(_routeTarget.x - pd.X) + Math.Abs(_routeTarget.y - pd.Y);
			_pathPool.Add(pd);
			AddVisitedPath(pd);
		}

		List<IWPathData> result = FindPathToTarget();
		if (result != null) {
			// The search result excludes the start cell, so a node for c is put in front; its exit
			// faces the first step.
			IWPathData first = new IWPathData(c.X, c.Y, 0, _cells[c.GetKey()]);
			first.exit = GetOppositeDirection(result[0].entry);
			rt.path.Add(first);

			foreach (IWPathData pd2 in result) {
				rt.path.Add(pd2);
			}
		}

		_route = new List<IWRouteData>();
		_route.Add(rt);
		return rt;
	}

	/// <summary>
	/// Like FindRouteToTarget, but the start cell and side come from a traffic waypoint, so only
	/// exits reachable from that lane are seeded. With activate false it is a dry run: the previous
	/// target comes back and _route is left alone.
	/// </summary>
	public IWRouteData FindRouteToCell(int tx, int ty, IWDirection targetentry, TrafficWaypoint source, IWDestinationType desttype = IWDestinationType.IWDestination1, bool activate = true)
	{
		IWCell c = source.GetComponentInParent<IWCell>();
		if (c.X == tx && c.Y == ty) {
			if (activate) {
				_routeTarget = null;
			}
			return null;
		}

		IWRouteData rt = new IWRouteData(tx, ty, targetentry);
		rt.celldata = _cells[rt.key];

		rt.exit = 0;
		rt.pathidx = 0;
		rt.type = desttype;
		rt.path = new BetterList<IWPathData>();
		// The target is swapped in for the search because PreparePathPool and Expand compute
		// distances and goal checks from _routeTarget.
		IWRouteData tmp = _routeTarget;
		_routeTarget = rt;

		_pathPool.Clear();
		_pathVisited.Clear();
		_pathVisited.Add(c.GetKey(), true);

		// Add all neighbour cells as paths
		PreparePathPool(source, c);

		List<IWPathData> result = FindPathToTarget();
		if (result != null) {
			IWPathData first = new IWPathData(c.X, c.Y, GetCellEntryFromWaypoint(source, c), _cells[c.GetKey()]);
			first.exit = GetOppositeDirection(result[0].entry);
			rt.path.Add(first);

			foreach (IWPathData pd2 in result) {
				rt.path.Add(pd2);
			}
		}
		if (activate) {
			_route = new List<IWRouteData>();
			_route.Add(rt);
		} else {
			_routeTarget = tmp;
		}
		return rt;
	}

	/// <summary>
	/// Searches outward by step count for up to count cells with a destination of desttype
	/// reachable from the side entered, optionally filtered by the callbacks. Each cell gives at
	/// most one route. Ends with _routeTarget null, which also drops any active route target.
	/// </summary>
	public IWRouteData[] FindDestinationRoute(IWCell srccell, TrafficWaypoint wp, IWDestinationType desttype, int count, SSTools.IsCallbackArg customCheck = null, SSTools.IsCallbackArg advCheck = null)
	{
		bool hasCheck = customCheck != null || advCheck != null;
		_pathPool.Clear();
		_pathVisited.Clear();
		_pathVisited.Add(srccell.GetKey(), true);

		// Add all neighbour cells as paths
		IWPathData pd = null;
		// With a source waypoint, the search starts in the source cell at distance 0, entered from
		// that waypoint's side; without one, the neighbours start at distance 1.
		if (wp != null) {
			pd = new IWPathData(srccell.X, srccell.Y, GetCellEntryFromWaypoint(wp, srccell), _cells[srccell.GetKey()]);
			pd.distance = 0;
			pd.prev = null;
			_pathPool.Add(pd);
		} else {
			if (srccell.IsExit(IWDirection.IWEast)) {
				pd = new IWPathData(srccell.X - 1, srccell.Y, IWDirection.IWWest, null);
				pd.prev = null;
				pd.cd = _cells[pd.key];
				pd.distance = 1;
				_pathPool.Add(pd);
				AddVisitedPath(pd);
			}
			if (srccell.IsExit(IWDirection.IWNorth)) {
				pd = new IWPathData(srccell.X, srccell.Y + 1, IWDirection.IWSouth, null);
				pd.prev = null;
				pd.cd = _cells[pd.key];
				pd.distance = 1;
				_pathPool.Add(pd);
				AddVisitedPath(pd);
			}
			if (srccell.IsExit(IWDirection.IWSouth)) {
				pd = new IWPathData(srccell.X, srccell.Y - 1, IWDirection.IWNorth, null);
				pd.prev = null;
				pd.cd = _cells[pd.key];
				pd.distance = 1;
				_pathPool.Add(pd);
				AddVisitedPath(pd);
			}
			if (srccell.IsExit(IWDirection.IWWest)) {
				pd = new IWPathData(srccell.X + 1, srccell.Y, IWDirection.IWEast, null);
				pd.prev = null;
				pd.cd = _cells[pd.key];
				pd.distance = 1;
				_pathPool.Add(pd);
				AddVisitedPath(pd);
			}
		}

		// A target far outside any map, so Expand never treats a cell as the goal, and the
		// Manhattan distances it stores are overwritten below.
		_routeTarget = new IWRouteData(1000000, 1000000, 0);

		List<IWRouteData> results = new List<IWRouteData>();
		while (_pathPool.Count > 0) {
			_pathPool.Sort(
				delegate(IWPathData left, IWPathData right) {
					return right.distance - left.distance;
				}
			);
			pd = _pathPool[_pathPool.size - 1];
			_pathPool.RemoveAt(_pathPool.size - 1);
			IWCellData cd = pd.cd;
			bool exists = false;
			foreach (IWRouteData rd in results) {
				if (rd.celldata == cd) {
					exists = true;
					break;
				}
			}
			// A cell that has already given a route is neither checked again nor expanded further.
			if (!exists) {
				if (cd.destinations) {
					IWCell c = _prefabs[cd.prefabid].GetComponent<IWCell>();
					for (int i = 0; i < cd.destassets.Count; i++) {
						if (cd.destassets[i] < 0) {
							continue;
						}
						if (c.Destinations.Length <= i) {
							break;
						}
						IWDestination dst = c.Destinations[i];
						if ((dst.AccessFrom & pd.entry) > 0 && dst.Type == desttype) {
							if (hasCheck) {
								IWAssetData assetd = null;
								for (int j = 0; j < cd.assets.Count; j++) {
									IWAssetData ad = cd.assets[j];
									if (ad.idx == cd.destassets[i]) {
										assetd = ad;
										break;
									}
								}
								// customCheck gets the asset data placed at the destination, which
								// may be null if no asset has that index. advCheck gets the cell
								// data, that asset data and the search node.
								if ((customCheck != null && !customCheck(assetd)) || (advCheck != null && !advCheck(new object[] { cd, assetd, pd }))) {
									continue;
								}
							}

							// The leg accepts any entry side because the destination here has
							// already been matched to the side actually used.
							IWRouteData nrd = new IWRouteData(pd.X, pd.Y, IWDirection.IWNorth | IWDirection.IWSouth | IWDirection.IWWest | IWDirection.IWEast);
							nrd.celldata = cd;
							nrd.type = desttype;
							nrd.visitcount = 0;
							List<IWPathData> tmp = new List<IWPathData>();
							IWPathData st = pd;
							// Walking back through prev records each predecessor's exit as the
							// side opposite its successor's entry; the reversed list runs from
							// start to destination.
							while (st != null) {
								tmp.Add(st);
								IWPathData ts = st;
								st = st.prev;
								if (st != null) {
									st.exit = GetOppositeDirection(ts.entry);
								}
							}
							tmp.Reverse();
							nrd.path = new BetterList<IWPathData>();
							for (int j = 0; j < tmp.Count; j++) {
								nrd.path.Add(tmp[j]);
							}
							results.Add(nrd);
							if (results.Count == count) {
								_routeTarget = null;
								return results.ToArray();
							}
						}
					}
				}
				Expand(pd);
				// AddNewPathData appends, so this parent's children sit at the end of the pool.
				// Their Manhattan distance is replaced by step count: parent distance 3 gives
				// children 4.
				for (int i = _pathPool.Count - 1; i >= 0; i--) {
					IWPathData fpd = _pathPool[i];
					if (fpd.prev != pd) {
						break;
					}
					fpd.distance = pd.distance + 1;
				}
			}
		}

		_routeTarget = null;
		return results.ToArray();
	}

	/// <summary>
	/// Builds destinationCount legs by a random walk from the spawn waypoint. Each step prefers
	/// exits visited least, and a cell with a matching destination ends a leg. Needs
	/// InitializeSpawn and a cell data instance in _cells for every cell walked into.
	/// </summary>
	public void BuildRoute(int destinationCount, IWDestinationType type = IWDestinationType.IWDestination1, int minDestDistance = 0)
	{
		_routeIdx = 0;
		_routeTarget = null;
		TrafficWaypoint sw = _spawnWaypoint;
		int idx = SpawnCell.IndexOf("_");
		int x = int.Parse(SpawnCell.Substring(0, idx));
		int y = int.Parse(SpawnCell.Substring(idx + 1));
		int destCount = destinationCount;
		List<IWRouteData> route = new List<IWRouteData>();
		IWCellData cell = _cells[SpawnCell];

		// Find spawn cell entry direction
		IWRouteData rd = new IWRouteData();
		rd.celldata = cell;
		rd.x = x;
		rd.y = y;
		rd.key = SpawnCell;
		// The spawn waypoint's chain of destinations leads to an exit of the spawn cell, and that
		// exit decides the first neighbour. This must find an exit, or iwexit is null.
		IWRoadData iwexit = FindCellExit(sw, cell.cell);
		if (iwexit.direction == IWDirection.IWEast) {
			rd = new IWRouteData(x - 1, y, IWDirection.IWWest);
		} else if (iwexit.direction == IWDirection.IWNorth) {
			rd = new IWRouteData(x, y + 1, IWDirection.IWSouth);
		} else if (iwexit.direction == IWDirection.IWSouth) {
			rd = new IWRouteData(x, y - 1, IWDirection.IWNorth);
		} else if (iwexit.direction == IWDirection.IWWest) {
			rd = new IWRouteData(x + 1, y, IWDirection.IWEast);
		}

		BetterList<IWPathData> path = new BetterList<IWPathData>();

		rd.visitcount = 1;
		rd.celldata = _cells[rd.key];
		// add 1st set as start exit initial
		IWPathData pd = new IWPathData(rd.x, rd.y, rd.entry, rd.celldata);
		IWPathData frstpath = new IWPathData(x, y, GetCellEntryFromWaypoint(sw, cell.cell), cell);
		frstpath.exit = GetOppositeDirection(pd.entry);
		path.Add(frstpath);
		path.Add(pd);

		// With minDestDistance 3, the count drops to 2 here because the walk already stands one
		// cell out. It reaches 0 on the third cell, so the first destination is at least three
		// cells from the spawn. After a hit the count resets to 3, which again spaces legs three
		// cells apart.
		int resetDist = minDestDistance;
		if (minDestDistance > 0) {
			minDestDistance--;
		}
		_routeVisited.Add(rd.RouteKey, rd);
		while (destCount > 0) {
			IWCellData cd = rd.celldata;
			IWCell c = _prefabs[cd.prefabid].GetComponent<IWCell>();
			if (cd.destinations && minDestDistance == 0) {
				for (int i = 0; i < cd.destassets.Count && i < c.Destinations.Length; i++) {
					if (cd.destassets[i] >= 0) {
						IWDestination d = c.Destinations[i];
						if ((d.AccessFrom & rd.entry) > 0 && d.Type == type) {
							rd.type = d.Type;
							destCount--;
							rd.path = path;
							// The next leg starts with the same node object that ended this one,
							// so the exit written on the next step shows in both legs.
							path = new BetterList<IWPathData>();
							path.Add(pd);
							route.Add(rd);
							minDestDistance = resetDist;
							break;
						}
					}
				}
				if (destCount == 0) {
					break;
				}
			}

			IWRouteData crd = GetNextRouteCell(rd, c);
			pd.exit = GetOppositeDirection(crd.entry);
			pd = new IWPathData(crd.x, crd.y, crd.entry);
			pd.cd = crd.celldata;
			path.Add(pd);
			rd = crd;

			if (minDestDistance > 0) {
				minDestDistance--;
			}
		}
		_routeVisited.Clear();
		_route = route;
		string tmp = string.Empty;
		foreach (IWRouteData irt in _route) {
			if (tmp.Length > 0) {
				tmp += ",\n";
			}
			tmp += irt.ToString();
		}
		Debug.Log(tmp);
	}

	/// <summary>
	/// Candidates are the exits other than the entry side that the entry lanes can reach. Legs come
	/// from _routeVisited where possible, so their visit counts persist; the chosen leg's count
	/// rises by one.
	/// </summary>
	private IWRouteData GetNextRouteCell(IWRouteData rd, IWCell c)
	{
		BetterList<IWRouteData> candidates = new BetterList<IWRouteData>();
		TrafficWaypoint[] tfrom = null;
		if (rd.entry == IWDirection.IWEast)
			tfrom = c.TrafficEastEntries;
		else if (rd.entry == IWDirection.IWNorth)
			tfrom = c.TrafficNorthEntries;
		else if (rd.entry == IWDirection.IWSouth)
			tfrom = c.TrafficSouthEntries;
		else if (rd.entry == IWDirection.IWWest)
			tfrom = c.TrafficWestEntries;
		if (c.IsExit(IWDirection.IWNorth) && rd.entry != IWDirection.IWNorth) {
			if (IsExitAvailable(tfrom, c.TrafficNorthExits, c.Transf)) {
				candidates.Add(GetRouteData(rd.x, rd.y + 1, IWDirection.IWSouth));
			}
		}
		if (c.IsExit(IWDirection.IWSouth) && rd.entry != IWDirection.IWSouth) {
			if (IsExitAvailable(tfrom, c.TrafficSouthExits, c.Transf)) {
				candidates.Add(GetRouteData(rd.x, rd.y - 1, IWDirection.IWNorth));
			}
		}
		if (c.IsExit(IWDirection.IWWest) && rd.entry != IWDirection.IWWest) {
			if (IsExitAvailable(tfrom, c.TrafficWestExits, c.Transf)) {
				candidates.Add(GetRouteData(rd.x + 1, rd.y, IWDirection.IWEast));
			}
		}
		if (c.IsExit(IWDirection.IWEast)  && rd.entry != IWDirection.IWEast) {
			if (IsExitAvailable(tfrom, c.TrafficEastExits, c.Transf)) {
				candidates.Add(GetRouteData(rd.x - 1, rd.y, IWDirection.IWWest));
			}
		}

		// After sorting by visit count, the pick is random among the ties for the lowest count.
		// Counts [0, 0, 2] give count 2, so one of the first two is chosen.
		candidates.Sort(delegate(IWRouteData x, IWRouteData y) { return x.visitcount - y.visitcount; });
		int targetcount = candidates[0].visitcount;
		int count = 1;
		for (int i = 1; i < candidates.Count; i++) {
			if (candidates[i].visitcount > targetcount) {
				break;
			}
			count = i + 1;
		}
		IWRouteData nr = candidates[UnityEngine.Random.Range(0, count)];

		// The current cell's exit is the side opposite the chosen neighbour's entry.
		if (nr.entry == IWDirection.IWEast) {
			rd.exit = IWDirection.IWWest;
		} else if (nr.entry == IWDirection.IWNorth) {
			rd.exit = IWDirection.IWSouth;
		} else if (nr.entry == IWDirection.IWSouth) {
			rd.exit = IWDirection.IWNorth;
		} else if (nr.entry == IWDirection.IWWest) {
			rd.exit = IWDirection.IWEast;
		}

		nr.visitcount++;
		if (!_routeVisited.ContainsKey(nr.RouteKey)) {
			_routeVisited.Add(nr.RouteKey, nr);
		}

		nr.celldata = _cells[nr.key];

		return nr;
	}

	private IWRouteData GetRouteData(int x, int y, IWDirection ent)
	{
		string key = x + "_" + y + "_" + ent;
		if (_routeVisited.ContainsKey(key)) {
			return _routeVisited[key];
		}
		return new IWRouteData(x, y, ent);
	}

	/// <summary>
	/// Follows the waypoint's destination chain depth-first until it meets a waypoint listed as an
	/// exit of the cell, and returns that exit's data; returns null if none is met.
	/// </summary>
	private IWRoadData FindCellExit(TrafficWaypoint wp, IWCell cell)
	{
		cell.GetAllTrafficExits(_roadData, _roadDataCache);
		return _FindCellExit(wp);
	}

	private IWRoadData _FindCellExit(TrafficWaypoint wp)
	{
		foreach (IWRoadData d in _roadData) {
			if (d.waypoint == wp) {
				return d;
			}
		}
		foreach (TrafficWaypoint wp2 in wp.Destinations) {
			IWRoadData d = _FindCellExit(wp2);
			if (d != null) {
				return d;
			}
		}
		return null;
	}

	/// <summary>
	/// _route must be set; the method returns false for an empty list or an index past its end.
	/// </summary>
	public bool SetRouteTarget(int idx)
	{
		if (_route.Count == 0) {
			return false;
		}
		if (_route.Count <= idx) {
			return false;
		}
		_routeIdx = idx;
		_routeTarget = _route[idx];
		return true;
	}

	public void ClearRoute()
	{
		if (_route != null) {
			_route.Clear();
		}
		_routeTarget = null;
		_routeIdx = 0;
	}

	/// <summary>
	/// Called when the player moves to a new cell on waypoint wp. It reports target arrival, then
	/// finds the player's place on the current path or plans a new path from wp if the player has
	/// left it. Finally it shows the arrow and notifies OnPathUpdated.
	/// </summary>
	public void UpdatePlayerCell(IWCell c, TrafficWaypoint wp)
	{
		if (c == null || wp == null) {
			return;
		}
		if (_onCellChanged != null) {
			_onCellChanged(new object[] { c, wp });
		}
		if (_route == null || _route.Count == 0 || _routeTarget == null) {
			return;
		}
		_pathVisited.Clear();
		_pathPool.Clear();

		IWDirection exit;
		// Arrival means the same cell, entered through an entry waypoint on a side the target
		// allows.
		if (_routeTarget.x == c.X && _routeTarget.y == c.Y && GetCellEntry(c, wp, out exit) && ((exit & _routeTarget.entry) > 0)) {
			if (_onPathUpdated != null) {
				_routeTarget.pathidx = _routeTarget.path.Count - 1;
				_onPathUpdated(_routeTarget);
			}
			// With no arrival handler the target is dropped. Otherwise the first destination that
			// matches the entry and type is reported with the leg index and the leg count.
			if (_onTargetReached == null) {
				_routeTarget = null;
				return;
			}
			foreach (IWDestination dest in c.Destinations) {
				if ((dest.AccessFrom & _routeTarget.entry) > 0 && dest.Type == _routeTarget.type) {
					_onTargetReached(new object[] { dest, _routeTarget, _routeIdx, _route.Count });
					break;
				}
			}
		}

		// Nothing more happens once the player is in the target cell, whether or not a handler
		// changed the target.
		if (_routeTarget == null || c.GetKey() == _routeTarget.key) {
			return;
		}
		Debug.Log("Path From: " + c.GetKey() + ", To: " + _routeTarget.key);

		// Clear arrows;
		foreach (IWCell v in _visibleCells) {
			v.HideDirectionArrow();
		}

		// Determine players path
		IWDirection ent = GetCellEntryFromWaypoint(wp, c);
		int idx = 0;
		// The path position must match both the cell and the side entered; the same cell entered
		// from another side counts as leaving the path.
		for (; idx < _routeTarget.path.Count; idx++) {
			IWPathData pd = _routeTarget.path[idx];
			if (pd.key == c.GetKey() && ent == pd.entry) {
				break;
			}
		}

		// The player left the planned path, so the path is rebuilt from the current lane and the
		// position restarts at 0.
		if (idx == _routeTarget.path.Count) {
			PreparePathPool(wp, c);

			_routeTarget.pathidx = 0;
			_routeTarget.path.Clear();
			_pathVisited.Add(c.GetKey(), true);

			List<IWPathData> result = FindPathToTarget();
			if (result != null) {
				IWPathData first = new IWPathData(c.X, c.Y, ent, _cells[c.GetKey()]);
				first.exit = GetOppositeDirection(result[0].entry);
				_routeTarget.path.Add(first);

				foreach (IWPathData pd in result) {
					_routeTarget.path.Add(pd);
				}
			}
			idx = 0;
		}

		if (idx >= 0) {
			if (_routeTarget.path.Count > 0) {
				_routeTarget.pathidx = idx;
				IWPathData cpd = _routeTarget.path[idx];
				c.ShowDirectionArrow(ent, cpd.exit);
				UpdateNextPathCell(idx + 1, null);
			}
		}
		if (_onPathUpdated != null) {
			_onPathUpdated(_routeTarget);
		}
	}

	/// <summary>
	/// Walks the path from pathIdx. With c null, each node is looked up among the visible cells;
	/// with c given, only nodes whose cell is c match. The arrow is drawn only for the node at
	/// pathIdx, and OnNextTarget fires once the final target cell is visible.
	/// </summary>
	private void UpdateNextPathCell(int pathIdx, IWCell c)
	{
		if (_routeTarget == null || _routeTarget.path == null) {
			return;
		}
		IWCell nextc = null;
		for (int i = pathIdx; i < _routeTarget.path.Count; i++) {
			IWPathData pd = _routeTarget.path[i];
			if (c == null) {
				foreach (IWCell cc in _visibleCells) {
					if (pd.cd.cell == cc) {
						nextc = cc;
						break;
					}
				}
			} else {
				nextc = c;
			}
			if (nextc != null) {
				if (nextc == pd.cd.cell) {
					if (i == pathIdx && pd.exit != 0) {
						nextc.HideDirectionArrow();
						nextc.ShowDirectionArrow(pd.entry, pd.exit);
					}
					if (_onNextTarget != null && pd.key == _routeTarget.key && pd.key == nextc.GetKey()) {
						foreach (IWDestination dest in nextc.Destinations) {
							if ((dest.AccessFrom & _routeTarget.entry) > 0 && dest.Type == _routeTarget.type) {
								_onNextTarget(new object[] { dest, _routeTarget, _routeIdx, _route.Count });
								break;
							}
						}
					}
					nextc = null;
				}
			}
		}
	}

	/// <summary>
	/// Returns the side of the first entry waypoint from which wp can be reached without leaving
	/// cell c, or 0 when none reaches it. The visited set is shared by all entries, so a waypoint
	/// already walked from an earlier entry is not walked again from a later one.
	/// </summary>
	public IWDirection GetCellEntryFromWaypoint(TrafficWaypoint wp, IWCell c)
	{
		c.GetAllTrafficEntries(_roadData, _roadDataCache);
		_exitAvailableHelper.Clear();
		foreach (IWRoadData d in _roadData) {
			if (d.waypoint == null) {
				continue;
			}
			TrafficWaypoint wpWaypoint = d.waypoint;
			if (wpWaypoint.Destinations != null && wpWaypoint.Destinations.Length > 0) {
				if (_FindCellWaypoint(wpWaypoint, wp, c.Transf)) {
					return d.direction;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Follows single-destination chains in a loop and recurses only where a waypoint branches. A
	/// walk stops at a repeat or at a waypoint outside parent's hierarchy, and returns true only on
	/// meeting wp.
	/// </summary>
	private bool _FindCellWaypoint(TrafficWaypoint w, TrafficWaypoint wp, Transform parent)
	{
		while (w != null) {
			if (w == wp) {
				return true;
			}
			if (_exitAvailableHelper.ContainsKey(w)) {
				return false;
			}
			_exitAvailableHelper.Add(w, true);
			if (!SSTools.IsParentTransform(w.Transf, parent)) {
				return false;
			}
			if (w.Destinations != null) {
				if (w.Destinations.Length > 1) {
					foreach (TrafficWaypoint ti in w.Destinations) {
						if (_FindCellWaypoint(ti, wp, parent)) {
							return true;
						}
					}
					return false;
				} else if (w.Destinations.Length > 0) {
					w = w.Destinations[0];
				} else {
					return false;
				}
			} else {
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Combined or zero flags return 0.
	/// </summary>
	public static IWDirection GetOppositeDirection(IWDirection exit)
	{
		if (exit == IWDirection.IWNorth) {
			return IWDirection.IWSouth;
		} else if (exit == IWDirection.IWSouth) {
			return IWDirection.IWNorth;
		} else if (exit == IWDirection.IWEast) {
			return IWDirection.IWWest;
		} else if (exit == IWDirection.IWWest) {
			return IWDirection.IWEast;
		}
		return 0;
	}

	/// <summary>
	/// A vertical difference wins over a horizontal one, so (0,0) to (1,1) gives North. Rising x is
	/// West, which matches the neighbour convention.
	/// </summary>
	public static IWDirection GetExitDirection(int fromX, int fromY, int toX, int toY)
	{
		IWDirection exit = 0;
		if (toY > fromY) {
			exit = IWDirection.IWNorth;
		} else if (toY < fromY) {
			exit = IWDirection.IWSouth;
		} else if (toX > fromX) {
			exit = IWDirection.IWWest;
		} else if (toX < fromX) {
			exit = IWDirection.IWEast;
		}
		return exit;
	}

	/// <summary>
	/// Seeds the search with the neighbours behind each exit that the entry lanes of wp's side can
	/// reach, leaving out the side entered. wp must lie on a path from one of c's entries;
	/// otherwise from stays null.
	/// </summary>
	private void PreparePathPool(TrafficWaypoint wp, IWCell c)
	{
		IWDirection entry = GetCellEntryFromWaypoint(wp, c);
		TrafficWaypoint[] from = null;
		switch (entry) {
			case IWDirection.IWNorth: from = c.TrafficNorthEntries; break;
			case IWDirection.IWEast: from = c.TrafficEastEntries; break;
			case IWDirection.IWWest: from = c.TrafficWestEntries; break;
			case IWDirection.IWSouth: from = c.TrafficSouthEntries; break;
		}
		IWPathData pd = null;
		if (c.IsExit(IWDirection.IWNorth) && entry != IWDirection.IWNorth) {
			if (IsExitAvailable(from, c.TrafficNorthExits, c.Transf)) {
				pd = new IWPathData(c.X, c.Y + 1, IWDirection.IWSouth);
				pd.prev = null;
				pd.cd = _cells[pd.key];
				// Manhattan distance to the target: a node at (1,2) with the target at (3,0) gets
				// 2 + 2 = 4.
				pd.distance = Math.Abs(_routeTarget.x - pd.X) + Math.Abs(_routeTarget.y - pd.Y);
				_pathPool.Add(pd);
				AddVisitedPath(pd);
			}
		}
		if (c.IsExit(IWDirection.IWSouth) && entry != IWDirection.IWSouth) {
			if (IsExitAvailable(from, c.TrafficSouthExits, c.Transf)) {
				pd = new IWPathData(c.X, c.Y - 1, IWDirection.IWNorth);
				pd.prev = null;
				pd.cd = _cells[pd.key];
				pd.distance = Math.Abs(_routeTarget.x - pd.X) + Math.Abs(_routeTarget.y - pd.Y);
				_pathPool.Add(pd);
				AddVisitedPath(pd);
			}
		}
		if (c.IsExit(IWDirection.IWWest) && entry != IWDirection.IWWest) {
			if (IsExitAvailable(from, c.TrafficWestExits, c.Transf)) {
				pd = new IWPathData(c.X + 1, c.Y, IWDirection.IWEast);
				pd.prev = null;
				pd.cd = _cells[pd.key];
				pd.distance = Math.Abs(_routeTarget.x - pd.X) + Math.Abs(_routeTarget.y - pd.Y);
				_pathPool.Add(pd);
				AddVisitedPath(pd);
			}
		}
		if (c.IsExit(IWDirection.IWEast) && entry != IWDirection.IWEast) {
			if (IsExitAvailable(from, c.TrafficEastExits, c.Transf)) {
				pd = new IWPathData(c.X - 1, c.Y, IWDirection.IWWest);
				pd.prev = null;
				pd.cd = _cells[pd.key];
				pd.distance = Math.Abs(_routeTarget.x - pd.X) + Math.Abs(_routeTarget.y - pd.Y);
				_pathPool.Add(pd);
				AddVisitedPath(pd);
			}
		}
	}

	/// <summary>
	/// True if any non-null entry lane reaches any non-null exit without leaving parent's
	/// hierarchy. The visited set is cleared for every pair so that walks stay independent.
	/// </summary>
	public bool IsExitAvailable(TrafficWaypoint[] wps, TrafficWaypoint[] exits, Transform parent)
	{
		foreach (TrafficWaypoint wp in wps) {
			if (wp == null) {
				continue;
			}
			foreach (TrafficWaypoint exit in exits) {
				if (exit == null) {
					continue;
				}
				_exitAvailableHelper.Clear();
				if (_IsExitAvailable(wp, exit, parent)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Dictionary.Add throws on a repeat, so Expand checks IsPathVisited before calling
	/// AddNewPathData.
	/// </summary>
	private void AddVisitedPath(IWPathData pd)
	{
		string key = pd.key + "_" + pd.entry.ToString();
		_pathVisited.Add(key, true);
	}

	private bool IsPathVisited(string key, IWDirection entry)
	{
		string ky = key + "_" + entry.ToString();
		return _pathVisited.ContainsKey(ky);
	}

	/// <summary>
	/// Depth-first walk along Destinations. A null destination, or one outside parent, makes this
	/// node return false at once without trying later destinations.
	/// </summary>
	private bool _IsExitAvailable(TrafficWaypoint wp, TrafficWaypoint exit, Transform parent)
	{
		if (exit == wp) {
			return true;
		}
		if (_exitAvailableHelper.ContainsKey(wp)) {
			return false;
		}
		_exitAvailableHelper.Add(wp, true);
		if (wp.Destinations != null) {
			foreach (TrafficWaypoint next in wp.Destinations) {
				if (exit == next) {
					return true;
				}
				if (next == null) {
					return false;
				}
				if (!SSTools.IsParentTransform(next.Transf, parent)) {
					return false;
				}
				if (_IsExitAvailable(next, exit, parent)) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Greedy best-first search: nodes are ranked only by Manhattan distance to the target, not by
	/// steps taken. The goal is the target cell entered from an allowed side. On success the chain
	/// is rebuilt start-first, excluding the start cell, with exits filled in; when the pool runs
	/// dry it returns null.
	/// </summary>
	private List<IWPathData> FindPathToTarget()
	{
		while (_pathPool.size > 0) {
			_pathPool.Sort(
				delegate(IWPathData left, IWPathData right) {
					return right.distance - left.distance;
				}
			);
			IWPathData pd = _pathPool[_pathPool.size - 1];
			_pathPool.RemoveAt(_pathPool.size - 1);

			if (pd.X == _routeTarget.x && pd.Y == _routeTarget.y && (_routeTarget.entry & pd.entry) > 0) {
				List<IWPathData> result = new List<IWPathData>();
				string keys = string.Empty;
				while (pd != null) {
					if (keys.Length > 0) {
						keys += ", ";
					}
					keys += pd.key;
					result.Add(pd);
					if (pd.prev != null) {
						pd.prev.exit = GetOppositeDirection(pd.entry);
					}
					pd = pd.prev;
				}
				Debug.Log("Path: " + keys);
				result.Reverse();
				return result;
			} else {
				Expand(pd);
			}
		}
		return null;
	}

	/// <summary>
	/// Uses the prefab's IWCell rather than an instance, so cells that are not loaded can be
	/// searched. Each neighbour is added once per entry side, and the target cell only from a side
	/// its entry allows.
	/// </summary>
	private void Expand(IWPathData parent)
	{
		IWCell c = _prefabs[parent.cd.prefabid].GetComponent<IWCell>();
		TrafficWaypoint[] from = null;
		if (parent.entry == IWDirection.IWEast) {
			from = c.TrafficEastEntries;
		} else if (parent.entry == IWDirection.IWNorth) {
			from = c.TrafficNorthEntries;
		} else if (parent.entry == IWDirection.IWSouth) {
			from = c.TrafficSouthEntries;
		} else if (parent.entry == IWDirection.IWWest) {
			from = c.TrafficWestEntries;
		}
		if (c.IsExit(IWDirection.IWNorth) && parent.entry != IWDirection.IWNorth) {
			if (IsExitAvailable(from, c.TrafficNorthExits, c.Transf)) {
				string key = parent.X + "_" + (parent.Y + 1);
				if (!IsPathVisited(key, IWDirection.IWSouth)) {
					if (key == _routeTarget.key) {
						if ((_routeTarget.entry & IWDirection.IWSouth) > 0) {
							AddNewPathData(parent, parent.X, parent.Y + 1, IWDirection.IWSouth);
						}
					} else {
						AddNewPathData(parent, parent.X, parent.Y + 1, IWDirection.IWSouth);
					}
				}
			}
		}
		if (c.IsExit(IWDirection.IWSouth) && parent.entry != IWDirection.IWSouth) {
			if (IsExitAvailable(from, c.TrafficSouthExits, c.Transf)) {
				string key = parent.X + "_" + (parent.Y - 1);
				if (!IsPathVisited(key, IWDirection.IWNorth)) {
					if (key == _routeTarget.key) {
						if ((_routeTarget.entry & IWDirection.IWNorth) > 0) {
							AddNewPathData(parent, parent.X, parent.Y - 1, IWDirection.IWNorth);
						}
					} else {
						AddNewPathData(parent, parent.X, parent.Y - 1, IWDirection.IWNorth);
					}
				}
			}
		}
		if (c.IsExit(IWDirection.IWWest) && parent.entry != IWDirection.IWWest) {
			if (IsExitAvailable(from, c.TrafficWestExits, c.Transf)) {
				string key = (parent.X + 1) + "_" + parent.Y;
				if (!IsPathVisited(key, IWDirection.IWEast)) {
					if (key == _routeTarget.key) {
						if ((_routeTarget.entry & IWDirection.IWEast) > 0) {
							AddNewPathData(parent, parent.X + 1, parent.Y, IWDirection.IWEast);
						}
					} else {
						AddNewPathData(parent, parent.X + 1, parent.Y, IWDirection.IWEast);
					}
				}
			}
		}
		if (c.IsExit(IWDirection.IWEast)  && parent.entry != IWDirection.IWEast) {
			if (IsExitAvailable(from, c.TrafficEastExits, c.Transf)) {
				string key = (parent.X - 1) + "_" + parent.Y;
				if (!IsPathVisited(key, IWDirection.IWWest)) {
					if (key == _routeTarget.key) {
						if ((_routeTarget.entry & IWDirection.IWWest) > 0) {
							AddNewPathData(parent, parent.X - 1, parent.Y, IWDirection.IWWest);
						}
					} else {
						AddNewPathData(parent, parent.X - 1, parent.Y, IWDirection.IWWest);
					}
				}
			}
		}
	}

	/// <summary>
	/// The neighbour's key must be in _cells, or the lookup throws; the search therefore cannot
	/// leave the loaded map data.
	/// </summary>
	private void AddNewPathData(IWPathData parent, int x, int y, IWDirection entry)
	{
		IWPathData pd = new IWPathData(x, y, entry);
		pd.prev = parent;
		pd.cd = _cells[pd.key];
		pd.distance = Math.Abs(_routeTarget.x - pd.X) + Math.Abs(_routeTarget.y - pd.Y);
		_pathPool.Add(pd);
		AddVisitedPath(pd);
	}

	/// <summary>
	/// Tests the sides in the order north, south, east, west and reports the first side with an
	/// exit whose entries include wp; the out value is that side.
	/// </summary>
	public static bool GetCellEntry(IWCell cell, TrafficWaypoint wp, out IWDirection exit)
	{
		if (cell.IsExit(IWDirection.IWNorth) && cell.IsNorthEntry(wp)) {
			exit = IWDirection.IWNorth;
			return true;
		} else if (cell.IsExit(IWDirection.IWSouth) && cell.IsSouthEntry(wp)) {
			exit = IWDirection.IWSouth;
			return true;
		} else if (cell.IsExit(IWDirection.IWEast) && cell.IsEastEntry(wp)) {
			exit = IWDirection.IWEast;
			return true;
		} else if (cell.IsExit(IWDirection.IWWest) && cell.IsWestEntry(wp)) {
			exit = IWDirection.IWWest;
			return true;
		}
		exit = 0;
		return false;
	}

	/// <summary>
	/// A temporary target at c lets PreparePathPool compute distances. The returned list is the
	/// shared _pathPool itself, which the next search clears, so callers must copy it before
	/// planning again.
	/// </summary>
	public BetterList<IWPathData> GetAdjacentCells(IWCell c, TrafficWaypoint w)
	{
		IWRouteData tmp = _routeTarget;
		IWDirection entry = GetCellEntryFromWaypoint(w, c);
		_routeTarget = new IWRouteData(c.X, c.Y, entry);
		_pathVisited.Clear();
		_pathPool.Clear();
		PreparePathPool(w, c);
		_routeTarget = tmp;
		return _pathPool;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Ready when there is no minimap or the minimap reports ready.
	/// </summary>
	public bool IsReady()
	{
		return IWMinimap.Instance == null || IWMinimap.Instance.IsReady();
	}
}
