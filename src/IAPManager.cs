/*
 * Singleton Unity IAP listener that registers the store's consumable products and credits
 * validated purchases to the LocalPlayer. Initialize must run first: it sets up the configuration
 * and starts UnityPurchasing, which later calls OnInitialized. Only after that do Ready,
 * AllProducts and the purchase methods have a controller to use. The store calls ProcessPurchase
 * for each purchase, and its result decides whether the transaction is finished.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;


public class IAPManager : IStoreListener
{
	private IStoreController 		_controller;
	private IExtensionProvider 		_extensions;
	private ConfigurationBuilder 	_confbuilder;
	private LocalPlayer 			_local;

	private static IAPManager _instance;
	public static IAPManager Instance 
	{
		get {
			if (_instance == null) {
				_instance = new IAPManager ();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Becomes true once OnInitialized has stored the controller, and stays false after
	/// OnInitializeFailed.
	/// </summary>
	public bool Ready
	{ 
		get {
			return _controller != null;
		}
	}

	public Product[] AllProducts
	{
		get {
			return _controller.products.all;
		}
	}

	public void Initialize( LocalPlayer lp )
	{
		_local = lp;

		_confbuilder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance () );

		_confbuilder.Configure<UnityEngine.Purchasing.IGooglePlayConfiguration>().SetPublicKey( Globals.GooglePlayKey );

		_confbuilder.AddProduct ("com.jallerel.eas.12k", ProductType.Consumable);
		_confbuilder.AddProduct ("com.jallerel.eas.30k", ProductType.Consumable);
		_confbuilder.AddProduct ("com.jallerel.eas.100k", ProductType.Consumable);

		_confbuilder.AddProduct ("com.jallerel.eas.b1", ProductType.Consumable);
		_confbuilder.AddProduct ("com.jallerel.eas.b7", ProductType.Consumable);
		_confbuilder.AddProduct ("com.jallerel.eas.b30", ProductType.Consumable);






		// Asynchronous: the result arrives in OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize (this, _confbuilder);

	}

	public Product GetProduct(string id)
	{
		if (_controller != null) {
			return _controller.products.WithID (id);
		}

		return null;
	}


	public void InitiatePurchase(Product p)
	{
		_controller.InitiatePurchase (p);
	}

	public void InitiatePurchase( string id )
	{
		_controller.InitiatePurchase ( id );
	}
		
	/// <summary>
	/// Confirms a purchase that ProcessPurchase left Pending, which ends that transaction.
	/// </summary>
	public void CompletePurchase( Product p )
	{
		_controller.ConfirmPendingPurchase( p );
	}

	public void Restore()
	{
		_extensions.GetExtension <IAppleExtensions> ().RestoreTransactions((bool result) => {
		});
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		_controller = controller;
		_extensions = extensions;

		// Shared flag that IntroManager reads so a later start skips a second initialization.
		Globals.BillerReady = true;

		foreach (Product p in _controller.products.all) {
			Debug.Log( p.definition.id + " " + p.metadata.localizedTitle + " " + p.metadata.localizedPriceString );
		}
	}

	public void OnInitializeFailed (InitializationFailureReason error)
	{
		Debug.Log( "IAP InitializeFailed " + error.ToString() );
	}

	/// <summary>
	/// A Pending result keeps the transaction open so the store reports it again later. Nothing is
	/// credited until a receipt validates.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs e )
	{
		if (ValidatePurchase (e)) {
			_local.AddPurchase ( e.purchasedProduct );
			return PurchaseProcessingResult.Complete;
		}

		return PurchaseProcessingResult.Pending;
	}

	private bool ValidatePurchase( PurchaseEventArgs e )
	{
		bool validated = true;

		// Validation throws IAPSecurityException for a receipt that fails the check, and the catch
		// turns that into false.
		CrossPlatformValidator validator = new CrossPlatformValidator (GooglePlayTangle.Data (), AppleTangle.Data (), Application.identifier );

		try {

			IPurchaseReceipt[] result = validator.Validate( e.purchasedProduct.receipt );

			Debug.Log( "Receipt is valid. Contents:");

			foreach( IPurchaseReceipt p in result )
			{
				Debug.Log( p.productID );
				Debug.Log( p.purchaseDate );
				Debug.Log( p.transactionID );
			}
		return validated;
		}
		catch( IAPSecurityException )
		{
			Debug.Log("Invalid receipt, not unlocking content");
			return false;
		}

	}


	public void   OnPurchaseFailed (Product i,PurchaseFailureReason p){}
}
