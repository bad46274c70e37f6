// Stand-in for the car physics package (Wheel): a wheel's model, suspension and grip values.
using UnityEngine;

public class Wheel : MonoBehaviour
{
	public GameObject model;
	public float suspensionRate;
	// Sideways slip; the stand-in's car does not skid, so it stays 0.
	public float lateralSlip;
	public float gripSlip;
	public float gripVelo;
}
