/*
 * Plain holder for an ID, an array of prefab objects and a settable data index.
 */
using UnityEngine;

public class TrailerProperties : MonoBehaviour 
{
	public int		ID;
	
	public GameObject[]	Prefab;
	
	private int	_dataIdx;

	public int DataIdx
	{
		get { return _dataIdx; }
		set { _dataIdx = value; }
	}
}
