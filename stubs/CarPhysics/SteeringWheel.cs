// Stand-in for the car physics package (SteeringWheel): turns the cabin's steering wheel with the car's steering.
using UnityEngine;

public class SteeringWheel : MonoBehaviour
{
	// Steering wheel angle at full lock.
	private const float MaxAngle = 450f;

	public CarController carController;

	private Quaternion _baseRotation;

	private void Start()
	{
		_baseRotation = transform.localRotation;
	}

	private void Update()
	{
		if (carController != null)
			transform.localRotation = _baseRotation * Quaternion.Euler(0f, 0f, -carController.steerInput * MaxAngle);
	}
}
