using UnityEngine;

public class FireTriggerHelper : MonoBehaviour
{
	private IWGameManager _iwg;
	private IWFire _fire;

	/// <summary>
	/// Null when the game manager is not an IWGameManager.
	/// </summary>
	private IWGameManager IWG
	{
		get { 
			if (_iwg == null) {
				_iwg = GameManager.Instance() as IWGameManager;
			}
			return _iwg;
		}
	}

	private IWFire Fire
	{
		get { 
			if (_fire == null) {
				_fire = GetComponentInParent <IWFire> ();
			}
			return _fire;
		}
	}

	void OnTriggerEnter( Collider other )
	{
		// The player's vehicle at the fire makes this the fire the fire button acts on.
		if (other.tag == "IWTrigger")
		{
			IWFire.current = Fire;
			IWG.ShowFireButton(true);
		}
	}

	void OnTriggerExit( Collider other )
	{
		if (other.tag == "IWTrigger")
		{
			IWG.ShowFireButton(false);

			if (IWFire.current == Fire)
				IWFire.current = null;
		}
	}

}
