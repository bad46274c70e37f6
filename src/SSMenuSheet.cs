using UnityEngine;

/// <summary>
/// Menu sheet that shows the player's funds and sells items: a Locked panel for items that cannot
/// be bought yet, a BuyIAP button for items sold in the store, and the funds label.
/// </summary>
public class SSMenuSheet : MenuSheet
{
	public GameObject Locked;
	public GameObject BuyIAP;
	public UILabel Funds;

	/// <summary>
	/// The funds label is refreshed each time the sheet comes up, so it shows money earned or spent
	/// elsewhere.
	/// </summary>
	public override void ActivateSheet()
	{
		base.ActivateSheet();
		UpdateFunds();
	}

	public virtual void UpdateFunds()
	{
		Funds.text = "$" + _local.Funds.ToString();
	}

	/// <summary>
	/// Runs after the server confirmed a store purchase or a refund. The in-app button of the item
	/// on show follows whether that store item is now held.
	/// </summary>
	public virtual void OnBuyIAPCompleted(APIResponse r)
	{
		string iapid = GetActiveIAPItem();

		if (!string.IsNullOrEmpty(iapid))
		{
			BuyIAP.SetActive(!_local.IsIap(iapid));
		}
	}

	/// <summary>
	/// Starts a store purchase. The store answers later through IAPManager, and MenuGameManager
	/// sends the receipt to the server, which ends in OnBuyIAPCompleted.
	/// </summary>
	protected void DoBuyIAP(string iapid)
	{
		// The store can only sell once it is initialised.
		if (!IAPManager.Instance.Ready)
		{
			_manager.Notification.Add("Store not available, please try again later!", false);
			return;
		}

		IAPManager.Instance.InitiatePurchase(iapid);
	}

	/// <summary>
	/// The store id of the item on show; sheets selling store items override it.
	/// </summary>
	protected virtual string GetActiveIAPItem()
	{
		return null;
	}
}
