/*
 * Alternates between a normal and a low prefab id. For quality q above 0, one call in q+1 returns
 * normal: q=2 gives normal, low, low, normal. Reset restarts that cycle.
 */
using System;
using UnityEngine;

public class IWQuality
{
	private int _NormalPrefabId;
	private int _LowPrefabId;
	
	private int _count = 0;
	
	public IWQuality(int normal, int low)
	{
		_NormalPrefabId = normal;
		_LowPrefabId = low;
	}
	
	public int GetNextPrefabId(int quality)
	{
		// high quality
		if (quality == 0)
			return _NormalPrefabId;
		
		quality += 1;
		
		int v = (_count % quality);
		_count++;
		
		if (v == 0)
			return _NormalPrefabId;
		
		return _LowPrefabId;
	}
	
	public void Reset()
	{
		_count = 0;
	}
}

[Serializable]
public class IWQualityData
{
	public IWAsset Normal;
	public IWAsset Low;	
}
