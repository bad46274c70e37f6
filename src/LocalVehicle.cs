/*
 * Holds a vehicle's id, job count, distance and fuel, and converts them to and from a positional
 * list. Both directions use the order id, jobs, distance, fuel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSONSS;

public class LocalVehicle
{
	public int _id;
	public int _jobs;
	public int _distance;
	public float _fuel;
	
	public LocalVehicle(int id, int jobs, int distance, float fuel)
	{
		_id = id;
		_jobs = jobs;
		_distance = distance;
		_fuel = fuel;
	}
	
	/// <summary>
	/// The casts expect whole numbers boxed as long. A three-element list leaves fuel at 0.
	/// </summary>
	public LocalVehicle(IList lst)
	{
		_id = (int)(long)lst[0];
		_jobs = (int)(long)lst[1];
		_distance = (int)(long)lst[2];
        if (lst.Count > 3)
        {
            _fuel = (float)Convert.ToDouble(lst[3]);
        }
		
	}
	
	public IList Serialize()
	{	
		// Fuel is rounded to two decimals, so 3.14159 is stored as 3.14.
		return new List<object>() { _id, _jobs, _distance, (float)Math.Round(_fuel,2) };
	}
}
