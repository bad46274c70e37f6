using UnityEngine;

public class AerodynamicResistance : MonoBehaviour
{
	// Area that the object has facing forward or backwards, whatever you want
	public float Cx = 0.3f;
	public float Area = 1.858f;
	public float dragForce;

	private Rigidbody body;
	private CarDynamics cardynamics;

	// do only the first frame
	void Start () 
	{
		body = GetComponent<Rigidbody>();
		cardynamics = GetComponent<CarDynamics>();
	}

	// do this every fixedupdate (50 fps)
	void FixedUpdate () 
	{
		// v2 * 0.5 * Cx * Area
		if(body.velocity.sqrMagnitude <= 0.001f)
			dragForce = 0.0f;
		else
			dragForce = 0.5f * Cx * Area * cardynamics.airDensity * body.velocity.sqrMagnitude;
		
		// Applied against the velocity direction, so it only slows the body and never turns it.
		body.AddForce((-dragForce) * body.velocity.normalized);
	}
}
