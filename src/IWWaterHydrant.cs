/*
 * Tells the IWGameManager when a player vehicle enters the hydrant's trigger and when its last
 * collider leaves, counting colliders so overlaps report once. Disabling clears the count without
 * a report.
 */
using UnityEngine;

public class IWWaterHydrant : IWAsset {
	
	private int _counter = 0;
	
	void OnTriggerEnter(Collider other)
	{
		if (other.attachedRigidbody.GetComponent<VehicleInputManager>())
		{
			if (_counter == 0)
				(GameManager.Instance() as IWGameManager).OnWaterHydrant(true);
			
			_counter++;
		}
	}
	
	void OnTriggerExit(Collider other)
	{		
		if (other.attachedRigidbody.GetComponent<VehicleInputManager>())
		{
			_counter--;
			if (_counter == 0)
				(GameManager.Instance() as IWGameManager).OnWaterHydrant(false);
		}
	}
	
	void OnDisable()
	{
		_counter = 0;
	}
}
