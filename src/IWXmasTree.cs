/*
 * Cycles the lights renderer's slot through Mats, one step every CycleTime seconds and wrapping at
 * the end. The first change, CycleTime after Start, shows index 1 when Mats has more than one
 * entry.
 */
using UnityEngine;

public class IWXmasTree : IWAsset {
	
	public Renderer LightsRenderer;
	public Material[] Mats;
	public int MaterialSlot;
	
	public float CycleTime = 1f;
	
	private int _midx = 0;
	private float _changeTime;
	
	public void Start()
	{
		_changeTime = Time.time + CycleTime;
	}
	
	public void Update()
	{
		if (Time.time > _changeTime)
		{
			_changeTime = Time.time + CycleTime;
			_midx++;
			_midx %= Mats.Length;
			
			Material[] nmaterials = LightsRenderer.sharedMaterials;
			nmaterials[MaterialSlot] = Mats[_midx];
			LightsRenderer.sharedMaterials = nmaterials;
		}
	}
	
}
