/*
 * When an IWTrigger-tagged collider enters, records a completed patient, shows the hospital button
 * and hides the hospital particle. When it leaves, the particle is shown again and the button is
 * hidden.
 */
using UnityEngine;

public class HospitalTriggerHelper : MonoBehaviour
{
	private IWGameManager _iwg;
	private IWHospital _hospital;

	private IWGameManager IWG
	{
		get { 
			if (_iwg == null) {
				// Stays null if the current game manager is not an IWGameManager, and the lookup
				// is then retried on the next access.
				_iwg = GameManager.Instance() as IWGameManager;
			}
			return _iwg;
		}
	}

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
			IWG.OnPatientCompleted();
			IWG.ShowHospitalButton(true);

			Hospital.ShowParticle ( false );
		}
	}

	void OnTriggerExit( Collider other )
	{
		if (other.tag == "IWTrigger")
		{
			Hospital.ShowParticle ( true );

			IWG.ShowHospitalButton(false);
		}
	}

}
