/*
 * Tracks the player's vehicle at a patient pickup: entering the trigger makes the parent IWPatient
 * current and shows the patient button, and leaving hides the button. The game manager and the
 * patient are looked up on first use and cached.
 */
using UnityEngine;

public class PatientTriggerHelper : MonoBehaviour
{
	private IWGameManager _iwg;
	private IWPatient _patient;

	private IWGameManager IWG
	{
		get { 
			if (_iwg == null) {
				_iwg = GameManager.Instance() as IWGameManager;
			}
			return _iwg;
		}
	}

	private IWPatient Patient
	{
		get { 
			if (_patient == null) {
				_patient = GetComponentInParent <IWPatient> ();
			}
			return _patient;
		}
	}

	void OnTriggerEnter( Collider other )
	{
		// The player's vehicle at the pickup makes this the patient the patient button loads.
		if (other.tag == "IWTrigger")
		{
			IWPatient.current = Patient;
			IWG.ShowPatientButton(true);
		}
	}

	void OnTriggerExit( Collider other )
	{
		if (other.tag == "IWTrigger")
		{
			IWG.ShowPatientButton(false);

			// Clears current only while it still points at this patient, so a patient whose
			// trigger was entered since then stays current.
			if (IWPatient.current == Patient)
				IWPatient.current = null;
		}
	}

}
