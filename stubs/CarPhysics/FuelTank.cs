// Stand-in for the car physics package (FuelTank): the fuel the drivetrain burns while driving, in litres.
using UnityEngine;

public class FuelTank : MonoBehaviour
{
	public float tankCapacity = 50f;
	public float currentFuel = 50f;
	// Litres burnt since the game last cleared it.
	public float FuelConsumed;
}
