// Stand-in for the car physics package (CarDynamics): the car's environment values.
using UnityEngine;

public class CarDynamics : MonoBehaviour
{
	// kg per cubic metre, at sea level.
	public float airDensity = 1.2041f;
}
