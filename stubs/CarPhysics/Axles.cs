// Stand-in for the car physics package (Axles, Axle): the car's axles and their wheels and suspension.
using System.Collections.Generic;
using UnityEngine;

public class Axles : MonoBehaviour
{
	public Axle frontAxle = new Axle();
	public Axle rearAxle = new Axle();
	public Axle[] otherAxles = new Axle[0];

	public Wheel[] allWheels
	{
		get
		{
			List<Wheel> wheels = new List<Wheel>(frontAxle.wheels);
			wheels.AddRange(rearAxle.wheels);
			foreach (Axle a in otherAxles)
				wheels.AddRange(a.wheels);
			return wheels.ToArray();
		}
	}
}

[System.Serializable]
public class Axle
{
	public Wheel[] wheels = new Wheel[0];
	public float suspensionTravel = 0.2f;
	public float suspensionRate;
}
