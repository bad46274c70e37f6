/*
 * A scene singleton holding the effect objects. ActivateEffect forwards {effect number, active} to
 * the registered callback when one exists, and toggles Effects itself only otherwise. IWClimate
 * registers itself as that callback in Start.
 */
using UnityEngine;

public class IWEffectManager : MonoBehaviour
{
	public GameObject[] Effects;

	private static IWEffectManager _instance;
	
	public SSTools.CallbackArg _callback;



	public static IWEffectManager Instance {
		get {
			return _instance;
		}
	}

	private void Awake() {
		_instance = this;
	}
	
	public void SetCallback(SSTools.CallbackArg c) {
		this._callback = c;
	}

	public void ActivateEffect(int effectNumber, bool active) {
		if(this._callback != null) {
			this._callback(new object[] { effectNumber, active });
		} else {
			// Without a callback, effect numbers outside the array are ignored.
			if(effectNumber < Effects.Length) {
				Effects[effectNumber].SetActive(active);
			}
		}
	}
}
