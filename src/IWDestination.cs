/*
 * Records a destination's traffic waypoint, owning asset, type and the direction it is reached
 * from; it also runs in edit mode.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class IWDestination : MonoBehaviour
{
	public TrafficWaypoint Waypoint;
	public IWAsset Asset;
	/// <summary>
	/// Serialized but hidden in the inspector, so code sets it through AccessFrom.
	/// </summary>
	[SerializeField, HideInInspector]
	private IWDirection _accessFrom;
	public IWDirection AccessFrom { get { return this._accessFrom; }
		set { this._accessFrom = value; }
	}
	public IWDestinationType Type = IWDestinationType.IWDestination1;
}
