/*
 * Shows a fading offer panel whose text depends on an offer type, then reports the player's
 * choice. Show sets the text and callbacks and fades the panel in. OnOk passes the type to its
 * callback and OnCancel calls its own. Both then fade out through Hide, and OnFinished deactivates
 * the object.
 */
using UnityEngine;
using static SSTools;

public class OfferUI : MonoBehaviour
{
	public UILabel Description;

	CallbackArg _okCallback;
	Callback _cancelCallback;
	EventDelegate _onFinishedDelegate;
	int _type;

	private void Hide()
	{
		TweenAlpha tweener = GetComponent<TweenAlpha>();
		if(_onFinishedDelegate == null)
		{
			_onFinishedDelegate = new EventDelegate(OnFinished);
		}

		tweener.SetOnFinished(_onFinishedDelegate);
		tweener.PlayReverse();
	}

	void OnFinished()
	{
		// Unhooking here keeps the handler from running again on a later fade-in.
		GetComponent<TweenAlpha>().RemoveOnFinished(_onFinishedDelegate);

		gameObject.SetActive(false);
	}

	public void OnOk()
	{
		if(_okCallback != null)
		{
			_okCallback(_type);
		}

		Hide ();
	}

	public void OnCancel()
	{
		if(_cancelCallback != null)
		{
			_cancelCallback();
		}

		Hide ();
	}

	public void Show(int type, int adValue, CallbackArg okCallback, Callback cancelCallback)
	{
		_type = type;
		// Types other than 1, 2 and 3 leave the previous description text in place.
		switch(type)
		{
		case(1):
			Description.text = "Watch video and get [FFFF00]$" + adValue.ToString() + "[-] in game funds!";
			break;

		case(2):
			Description.text = "Watch video\nto burn instantly [FF0000]1000KG[-] garbage!";
			break;

		case(3):
			Description.text = "Watch video and get your vehicle cleaned!";
			break;
		}

       

		_okCallback = okCallback;
		_cancelCallback = cancelCallback;

		gameObject.SetActive(true);
		TweenAlpha alpha = GetComponent<TweenAlpha>();
		// Clearing finished handlers prevents a fade-out still in progress from deactivating the
		// panel after this show.
		alpha.onFinished.Clear();
		alpha.value = 0.0f;
		alpha.PlayForward();
	}
}
