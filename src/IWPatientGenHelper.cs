/*
 * Component that holds one integer set in the inspector, StartNumber.
 */
using UnityEngine;

public class IWPatientGenHelper : MonoBehaviour
{
	public int StartNumber;
}
