/*
 * Opens the parent hospital's door when an IWTrigger-tagged collider enters this trigger and
 * closes it when one leaves. The hospital lookup is cached on first use.
 */
using UnityEngine;

public class HospitalDoorHelper : MonoBehaviour
{

	private IWHospital _hospital;

	private IWHospital Hospital
	{
		get { 
			if (_hospital == null) {
				_hospital = GetComponentInParent <IWHospital> ();
			}
			return _hospital;
		}
	}

	void OnTriggerEnter( Collider other )
	{
		if (other.tag == "IWTrigger")
		{
			Hospital.OpenDoor();
		}
	}

	void OnTriggerExit( Collider other )
	{
		if (other.tag == "IWTrigger")
		{
			Hospital.CloseDoor();
		}
	}
}
