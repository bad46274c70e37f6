// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing stand-in whose store answers unpaid unless a test's own call sets it to pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable,
		NonConsumable,
		Subscription
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined,
		ProductUnavailable
	}

	public enum PurchaseProcessingResult
	{
		Complete,
		Pending
	}

	public class ProductDefinition
	{
		public string id;
		public ProductType type;

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString;
		public string localizedTitle;
		public string localizedDescription;

		public ProductMetadata(string priceString, string title, string description)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			localizedDescription = description;
		}
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
		// Null until a purchase of this product has been paid.
		public string receipt;

		public Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}
	}

	public class ProductCollection
	{
		private Product[] _all;

		public ProductCollection(Product[] all)
		{
			_all = all;
		}

		public Product[] all
		{
			get { return _all; }
		}

		public Product WithID(string id)
		{
			foreach (Product p in _all)
			{
				if (p.definition.id == id)
					return p;
			}
			return null;
		}
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;

		public PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
		void InitiatePurchase(string productId);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension
	{
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IStoreConfiguration
	{
	}

	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}

	public interface IPurchasingModule
	{
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		/// <summary>
		/// Stand-in only: a test sets this to have the next purchase paid. Each purchase clears it.
		/// </summary>
		public static bool PayNextPurchase;

		private static StandardPurchasingModule _instance;

		public static StandardPurchasingModule Instance()
		{
			if (_instance == null)
				_instance = new StandardPurchasingModule();
			return _instance;
		}
	}

	public class ConfigurationBuilder
	{
		private GooglePlayConfiguration _googlePlay = new GooglePlayConfiguration();
		private List<ProductDefinition> _products = new List<ProductDefinition>();

		private ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			// Both module arguments are ignored here, whereas Unity IAP builds its store from the
			// modules it is given.
			return new ConfigurationBuilder();
		}

		internal List<ProductDefinition> Products
		{
			get { return _products; }
		}

		public T Configure<T>() where T : IStoreConfiguration
		{
			// Every T gets the one Google Play configuration, so a T that it does not implement
			// throws InvalidCastException; Unity IAP returns the configuration of the requested
			// store type.
			return (T)(IStoreConfiguration)_googlePlay;
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			_products.Add(new ProductDefinition(id, type));
			return this;
		}

		private class GooglePlayConfiguration : IGooglePlayConfiguration
		{
			public string PublicKey;

			public void SetPublicKey(string key)
			{
				PublicKey = key;
			}
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// The store comes up at once with the configured products and hands the listener its
		/// controller.
		/// </summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<Product> products = new List<Product>();
			// Each price is a fixed "-", and each title and description is the product id, where
			// Unity IAP fills this metadata from the store.
			foreach (ProductDefinition d in builder.Products)
				products.Add(new Product(d, new ProductMetadata("-", d.id, d.id)));

			StoreController controller = new StoreController(listener, new ProductCollection(products.ToArray()));
			// OnInitialized runs at once, inside Initialize, whereas Unity IAP reports
			// initialisation later, once the store answers.
			listener.OnInitialized(controller, controller);
		}
	}

	internal class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
	{
		private IStoreListener _listener;
		private ProductCollection _products;
		private List<Product> _pending = new List<Product>();

		public StoreController(IStoreListener listener, ProductCollection products)
		{
			_listener = listener;
			_products = products;
		}

		public ProductCollection products
		{
			get { return _products; }
		}

		public void InitiatePurchase(string productId)
		{
			Product p = _products.WithID(productId);
			if (p == null)
			{
				Debug.Log("IAP stand-in: unknown product " + productId);
				_listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
				return;
			}
			InitiatePurchase(p);
		}

		/// <summary>
		/// Unpaid unless StandardPurchasingModule.PayNextPurchase was set: then the product gets a
		/// receipt and goes to ProcessPurchase, and stays pending unless that returns Complete.
		/// </summary>
		public void InitiatePurchase(Product product)
		{
			bool pay = StandardPurchasingModule.PayNextPurchase;
			StandardPurchasingModule.PayNextPurchase = false;

			if (!pay)
			{
				Debug.Log("IAP stand-in: purchase of " + product.definition.id + " not paid");
				_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}

			product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"\"}";
			if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
				_pending.Add(product);
		}

		public void ConfirmPendingPurchase(Product product)
		{
			_pending.Remove(product);
		}

		public T GetExtension<T>() where T : IStoreExtension
		{
			return (T)(IStoreExtension)this;
		}

		// Nothing was ever bought on this store, so there is nothing to restore.
		public void RestoreTransactions(Action<bool> callback)
		{
			// This always reports failure at once, whereas Unity IAP asks the App Store to restore
			// past purchases.
			callback(false);
		}
	}
}
