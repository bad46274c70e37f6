/*
 * Holds inspector settings (asset, destination type, percentage, offsets) and has no behaviour of
 * its own.
 */
using UnityEngine;

public class IWDestGenHelper : MonoBehaviour
{
	public float RoadOffset = 2f;
	public IWAsset Asset;
	public IWDestinationType DestType;
	public int Percentage;
	public bool ClearPrevious;
	public Vector3 Offset;
}
