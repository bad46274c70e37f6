using UnityEngine;

/// <summary>
/// Patient panel of the world HUD. AmbulanceVehicle keeps it while a patient is loaded; nothing
/// reads or drives it yet.
/// </summary>
public class PatientUI : MonoBehaviour
{
}
