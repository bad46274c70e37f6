/*
 * An asset trigger that, when a collider tagged IWTrigger enters it, asks the effect manager for
 * effect 2 if Snow is set and effect 1 otherwise, passing its Outdoors flag. It saves as two ints:
 * 1 or 0 for outdoors, then 2 for snow or 1 for rain.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IWEffectTrigger : IWAsset
{
	public bool Outdoors = true;
	public bool Snow;



	public override void DeSerializeCustom (object custom)
	{
		IList l = custom as IList;
		this.Outdoors = System.Convert.ToInt32(l[0]) > 0;
		// Any positive first value loads as outdoors, and any second value other than 2 loads as
		// no snow.
		this.Snow = System.Convert.ToInt32(l[1]) == 2;
	}

	public override object SerializeCustom ()
	{
		return new List<int>() { this.Outdoors ? 1 : 0, !this.Snow ? 1 : 2 };
	}

	private void OnTriggerEnter(Collider other) {
		IWEffectManager effman = IWEffectManager.Instance;
		if(effman != null) {
			if(other.tag == "IWTrigger") {
				effman.ActivateEffect(!this.Snow ? 1 : 2, this.Outdoors);
			}
		}
	}
}
