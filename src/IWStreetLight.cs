/*
 * On enable, child lights follow IWClimate's night flag; without a climate instance they stay
 * unchanged.
 */
using UnityEngine;

public class IWStreetLight : IWAsset {

	void OnEnable() {
		if (IWClimate.Instance) {
			
			foreach(Light lt in GetComponentsInChildren<Light>()) {
				lt.enabled = IWClimate.Instance.Night;
			}
			
		}
	}
}
