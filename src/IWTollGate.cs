/*
 * Opens and closes a toll gate barrier as vehicles pass its trigger. Player vehicles and traffic
 * are counted separately, per entering collider. The first traffic entry opens the gate and the
 * last traffic exit closes it. A player's entry either opens a free gate or notifies the
 * CarGameManager, which is notified again when the last player collider leaves a priced gate.
 */
using UnityEngine;

public class IWTollGate : IWAsset {
	public bool Ferry = false;
	public Transform Gate;
	public Collider GateCollider;
	
	/// <summary>
	/// At or below 0.01 the gate counts as free and opens for the player without a game manager
	/// call.
	/// </summary>
	public float PriceInAdValue = 0.1f;
	public bool Active = true;
	
	private TweenRotation _tw;
	
	private int _counter = 0;
	private int _npccounter = 0;
	
	protected void Start()
	{
		_tw = Gate.GetComponent<TweenRotation>();
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (!Active)
			return;
		
		// Each collider of a rigidbody fires its own trigger events, so a single vehicle can raise
		// a count above one; only changes to or from zero act.
		VehicleInputManager aim = other.attachedRigidbody.GetComponent<VehicleInputManager>();
		if (aim)
		{
			if (_counter == 0)
			{
				if (PriceInAdValue <= 0.01f)
					Open();
				else
					(GameManager.Instance() as CarGameManager).OnTollGate(true, this);
			}
			
			_counter++;
		}
		else
		{
			SimpleTraffic st = other.attachedRigidbody.GetComponent<SimpleTraffic>();
			if (st)
			{
				if (_npccounter == 0)	
					Open();
				
				_npccounter++;
			}
		}			
	}
	
	void OnTriggerExit(Collider other)
	{
		if (!Active)
			return;
		
		VehicleInputManager aim = other.attachedRigidbody.GetComponent<VehicleInputManager>();
		if (aim)
		{
			_counter--;
			if (_counter == 0 && PriceInAdValue > 0.01f)
				(GameManager.Instance() as CarGameManager).OnTollGate(false, this);
		}
		else
		{
			SimpleTraffic st = other.attachedRigidbody.GetComponent<SimpleTraffic>();
			if (st)
			{
				_npccounter--;
				if (_npccounter == 0)
					Close();
			}
		}
	}
	
	/// <summary>
	/// Opening disables the collider so vehicles pass through, and Close re-enables it so the gate
	/// blocks again.
	/// </summary>
	public void Open()
	{
		GateCollider.enabled = false;
		_tw.enabled = true;
		_tw.PlayForward();
	}
	
	public void Close()
	{
		GateCollider.enabled = true;
		_tw.enabled = true;
		_tw.PlayReverse();
	}
	
	void OnDisable()
	{
		// Disabling clears the player and traffic counts and returns the gate to its closed pose
		// with a solid collider.
		_counter = 0;
		_npccounter = 0;
		if (_tw)
		{
			_tw.ResetToBeginning();
			_tw.enabled = false;
		}
		Gate.localRotation = Quaternion.identity;
		GateCollider.enabled = true;
	}
	
	public override object SerializeCustom()
	{
		return new System.Collections.Generic.List<object>() { Ferry, PriceInAdValue, Active };
	}
	
	public override void DeSerializeCustom(object custom)
	{
		System.Collections.IList clist = custom as System.Collections.IList;
		// Entries are read in the order SerializeCustom writes them: ferry flag, price, active.
		// Fewer than three entries resets all three to defaults.
		if (clist != null && clist.Count > 2)
		{
		
			Ferry = System.Convert.ToBoolean(clist[0]);
			PriceInAdValue = (float)System.Convert.ToDouble(clist[1]);
			Active = System.Convert.ToBoolean(clist[2]);
		}
		else
		{
			PriceInAdValue = 0.1f;
			Active = true;
			Ferry = false;
		}
	}
}
