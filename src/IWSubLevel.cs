/*
 * Describes a sub level placed into a larger grid and maps cell keys of the form "x_y" between the
 * sub level's own grid and the parent grid. The offset is AttachLocation minus AnchorLocation,
 * each rounded to a whole number.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class IWSubLevel
{
	public string Name;
	public Vector2 AttachLocation;
	public Vector2 AnchorLocation;
	public bool LoadCells;
	public bool LoadAssets;
	/// <summary>
	/// These are private without SerializeField, so Unity's serializer does not store these flags.
	/// </summary>
	private bool _attachFoldout;
	private bool _anchorFoldout;
	private bool _foldout;

	public bool AttachFoldout {
		get { return _attachFoldout; }
		set { _attachFoldout = value; }
	}

	public bool AnchorFoldout {
		get { return _anchorFoldout; }
		set { _anchorFoldout = value; }
	}

	public bool Foldout {
		get { return _foldout; }
		set { _foldout = value; }
	}
	
	public IWSubLevel()
	{}
	
	public IWSubLevel(IDictionary d)
	{
		// The dictionary must hold "name" and two-element "attach" and "anchor" lists whose
		// numbers are boxed longs; any other number type fails the cast.
		Name = d["name"] as string;
		IList attach = d["attach"] as IList;
		IList anchor = d["anchor"] as IList;
		AttachLocation.x = (int)((long)attach[0]);
		AttachLocation.y = (int)((long)attach[1]);
		AnchorLocation.x = (int)((long)anchor[0]);
		AnchorLocation.y = (int)((long)anchor[1]);
		LoadCells = SSTools.GetDictBool ("loadcells", d);
		LoadAssets = SSTools.GetDictBool ("loadassets", d);
		
	}
	
	public string GetKey(string dkey)
	{
		// With attach (10,5) and anchor (2,1), "3_4" becomes "11_8", and GetReverseKey turns
		// "11_8" back into "3_4". A key without "_" makes Substring throw.
		int idx = dkey.IndexOf("_");
		int x = int.Parse(dkey.Substring(0, idx));
		int y = int.Parse(dkey.Substring(idx+1));
		x = x + Mathf.RoundToInt(AttachLocation.x) + (Mathf.RoundToInt(AnchorLocation.x) * -1);
		string sy = (y + Mathf.RoundToInt(AttachLocation.y) + (Mathf.RoundToInt(AnchorLocation.y) * -1)).ToString();
		
		return x.ToString() + "_" + sy;
	}
	
	public string GetReverseKey(string dkey)
	{
		int idx = dkey.IndexOf("_");
		int x = int.Parse(dkey.Substring(0, idx));
		int y = int.Parse(dkey.Substring(idx+1));
		x = x - Mathf.RoundToInt(AttachLocation.x) + Mathf.RoundToInt(AnchorLocation.x);
		string sy = (y - Mathf.RoundToInt(AttachLocation.y) + Mathf.RoundToInt(AnchorLocation.y)).ToString();
		
		return x.ToString() + "_" + sy;
	}
}
