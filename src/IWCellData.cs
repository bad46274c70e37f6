/*
 * Holds one world cell's saved description and converts it to and from a string-keyed dictionary
 * through the Data property. The description covers the prefab id, an optional destination list,
 * altitude, assets and NPC targets. The getter writes a key only when its part is set or
 * non-default. The setter resets any part whose key is missing, so applying a dictionary replaces
 * every part rather than merging. Nested assets and NPC targets are converted by their own Data
 * properties.
 */
using System;
using System.Collections.Generic;

public class IWCellData {
	public int prefabid;
	public IWCell cell;
	public uint randomseed;
	public bool destinations;
	public int altitude = 0;
	public BetterList<int> destassets;
	public BetterList<IWNPCData> npctargets;
	/// <summary>
	/// Unlike destassets and npctargets, which the setter creates on demand, assets exists from
	/// construction, so the getter reads its Count without a null check.
	/// </summary>
	public BetterList<IWAssetData> assets = new BetterList<IWAssetData>();
	public int maxnpcs;
	public int minnpcs;
	public IWSubLevel sublevel;

	public IWCellData() : this(0, null) {
	}

	public IWCellData(int prefid) : this(prefid, null) {
	}

	public IWCellData(int prefid, IWCell c) {
		this.prefabid = prefid;
		this.cell = c;
	}

	public override string ToString() {
		return prefabid.ToString();
	}

	public System.Collections.IDictionary Data {
		get {
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("id", prefabid);
			// The destinations flag, not the list's length, decides whether "dst" is written, so
			// an empty list is still saved when the flag is set.
			if(this.destinations) {
				List<int> da = new List<int>();
				foreach(int i in this.destassets) {
					da.Add(i);
				}
				dict.Add("dst", da);
			}
			// An altitude of 0 is left out, and the setter turns a missing "alt" back into 0.
			if(this.altitude != 0) {
				dict.Add("alt", this.altitude);
			}
			if(assets.Count > 0) {
				List<object> list = new List<object>();
				foreach(IWAssetData asd in assets) {
					list.Add(asd.Data);
				}
				dict.Add("assets", list);
			}
			// The NPC block is written only when there is at least one target, so min and max
			// alone are never saved.
			if(npctargets != null && npctargets.Count > 0) {
				Dictionary<string, object> npc = new Dictionary<string, object>();
				npc.Add("min", minnpcs);
				npc.Add("max", maxnpcs);
				List<System.Collections.IList> l = new List<System.Collections.IList>();
				foreach(IWNPCData tg in npctargets) {
					l.Add(tg.Data);
				}
				npc.Add("targets", l);
				dict.Add("npcs", npc);
			}


			return dict;
		}
		set {
			this.prefabid = SSTools.GetDictInt("id", value);
			if(value.Contains("dst")) {
				this.destinations = true;
				System.Collections.IList l = value["dst"] as System.Collections.IList;
				if(l != null) {
					if(destassets == null) {
						destassets = new BetterList<int>();
					} else {
						destassets.Clear();
					}
					foreach(object ob in l) {
						// Each entry is unboxed as long and then narrowed, so the list must hold
						// boxed Int64 values; a boxed int here throws InvalidCastException. For
						// example, a boxed 7L becomes 7.
						destassets.Add((int)((long)ob));
					}
				}
			} else {
				this.destinations = false;
				if(destassets != null) {
					destassets.Clear();
				}
			}
			if(value.Contains("alt")) {
				altitude = SSTools.GetDictInt("alt", value);
			} else {
				altitude = 0;
			}
			if(value.Contains("assets")) {
				System.Collections.IList list = value["assets"] as System.Collections.IList;
				assets.Clear();
				// "assets" must be a list of lists; each inner list fills a new IWAssetData.
				foreach(System.Collections.IList l in list) {
					IWAssetData asd = new IWAssetData();
					asd.Data = l;
					assets.Add(asd);
				}
			} else {
				assets.Clear();
			}
			if(value.Contains("npcs")) {
				System.Collections.IDictionary npc = value["npcs"] as System.Collections.IDictionary;
				this.minnpcs = SSTools.GetDictInt("min", npc);
				this.maxnpcs = SSTools.GetDictInt("max", npc);
				// An "npcs" entry must also carry "targets", a list of lists, each of which fills
				// a new IWNPCData.
				System.Collections.IList list = npc["targets"] as System.Collections.IList;
				if(npctargets == null) {
					npctargets = new BetterList<IWNPCData>();
				} else {
					npctargets.Clear();
				}
				foreach(System.Collections.IList l in list) {
					IWNPCData data = new IWNPCData();
					data.Data = l;
					npctargets.Add(data);
				}
			} else {
				// A missing "npcs" key zeroes both limits and empties any existing targets.
				this.minnpcs = 0;
				this.maxnpcs = 0;
				if(npctargets != null) {
					npctargets.Clear();
				}
			}
		}
	}
}
