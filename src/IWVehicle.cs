/*
 * Sets a vehicle's paint by placing one of Mats into slot MaterialSlot of VehicleMesh, where index
 * -1 means a random pick.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IWVehicle : IWAsset
{
	[SerializeField, HideInInspector]
	public int MaterialIndex = -1;
	
	public Material[] Mats;
	public int MaterialSlot;
	public Renderer VehicleMesh;
	
	public override void DeSerializeCustom(object custom)
	{
		if (custom != null)
		{
			IList clist = custom as IList;
			// materialindex
			MaterialIndex = Convert.ToInt32(clist[0]);
			SetMaterial(MaterialIndex);
		}
	}
	
	public override object SerializeCustom()
	{
		return new List<object>() { MaterialIndex };
	}
	
	public void SetMaterial(int idx)
	{
		// Indexes outside -1 to Mats.Length-1 are ignored. A stored -1 picks a fresh random
		// material on each load.
		if (idx >= -1 && idx < Mats.Length)
		{
			Material nmaterial = (idx == -1 ? Mats[UnityEngine.Random.Range(0, Mats.Length)] : Mats[idx]);
			Material[] nmaterials = VehicleMesh.sharedMaterials;
			nmaterials[MaterialSlot] = nmaterial;
			VehicleMesh.sharedMaterials = nmaterials;
		}
	}
}
