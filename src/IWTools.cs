/*
 * Holds scene references to an IWManager and a destination template object.
 */
using UnityEngine;

public class IWTools : MonoBehaviour {

	public IWManager Manager;
	public GameObject DestinationTemplate;
}
