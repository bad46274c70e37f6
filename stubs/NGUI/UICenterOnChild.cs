// Stand-in for the NGUI UI library (UICenterOnChild): records the child its scrolled list is centred on and reports when done.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnFinished();

	/// <summary>
	/// Runs once the list has settled on the centred child.
	/// </summary>
	public OnFinished onFinished;

	private GameObject _centeredObject;

	public GameObject centeredObject
	{
		get { return _centeredObject; }
	}

	/// <summary>
	/// Centres on the target at once (nothing is drawn, so there is no scrolling to wait for) and
	/// runs onFinished. A null target changes nothing.
	/// </summary>
	public void CenterOn(Transform target)
	{
		if (target == null)
		{
			return;
		}
		_centeredObject = target.gameObject;
		if (onFinished != null)
		{
			onFinished();
		}
	}
}
