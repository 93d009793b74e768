// Stand-in for Unity IAP (UnityEngine.Purchasing): the catalogue's products at Billing's prices, ready at once; a purchase fails as unpaid unless a test marked it paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseFailureReason { UserCancelled, PaymentDeclined }

	/// <summary>The host's side of the store.</summary>
	public static class Billing
	{
		/// <summary>The catalogue: price of each product id (USD); the store offers no other ids.</summary>
		public static readonly Dictionary<string, decimal> prices = new Dictionary<string, decimal> { { "coins_100", 0.99m }, { "coins_550", 4.99m }, { "coins_1200", 9.99m } };
		public static readonly List<string> confirmed = new List<string>();
		private static readonly List<string> paid = new List<string>();
		private static int transactions;

		/// <summary>The next purchase of this product is paid: the store hands it to ProcessPurchase.</summary>
		public static void MarkPaid(string productId) { paid.Add(productId); }

		internal static bool TakePaid(string productId) { return paid.Remove(productId); }
		internal static string NextTransaction() { return "GPA.stand-in." + ++transactions; }
	}

	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<string> ids = new List<string>();
		public static ConfigurationBuilder Instance(IPurchasingModule first) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type) { ids.Add(id); return this; }
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get { return id; } }
	}

	public class ProductMetadata
	{
		public decimal localizedPrice { get; internal set; }
		/// <summary>
		/// The price string, currency code, title and description have fixed forms here, unlike
		/// Unity, where the store supplies them for the user's country and language.
		/// </summary>
		public string localizedPriceString { get { return "$" + localizedPrice.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture); } }
		public string isoCurrencyCode { get { return "USD"; } }
		public string localizedTitle { get; internal set; }
		public string localizedDescription { get { return ""; } }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; internal set; }
		/// <summary>
		/// Always true in this stub; in Unity it is false for a product the store could not offer.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }
	}

	public class ProductCollection
	{
		public Product[] all { get; internal set; }
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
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
		void InitiatePurchase(string productId, string payload);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public static class UnityPurchasing
	{
		/// <summary>The catalogue is local: the store reports itself initialized at once.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, builder.ids);
			listener.OnInitialized(store, store);
		}

		private sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			private readonly IStoreListener _listener;
			public ProductCollection products { get; private set; }

			public Store(IStoreListener listener, List<string> ids)
			{
				_listener = listener;
				products = new ProductCollection
				{
					all = ids.Where(Billing.prices.ContainsKey).Select(id =>
						new Product { definition = new ProductDefinition { id = id }, metadata = new ProductMetadata { localizedPrice = Billing.prices[id], localizedTitle = id } }).ToArray()
				};
			}

			public void InitiatePurchase(string productId, string payload)
			{
				var product = products.WithID(productId);
				Engine.Schedule(0f, () =>
				{
					if (!Billing.TakePaid(productId)) { _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
					product.transactionID = Billing.NextTransaction();
					product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + payload + "\"}";
					// This stub ignores the returned result: only ConfirmPendingPurchase adds the
					// transaction to Billing.confirmed, whereas Unity also finishes a purchase for
					// which ProcessPurchase returns Complete.
					_listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				});
			}

			public void ConfirmPendingPurchase(Product product) { Billing.confirmed.Add(product.transactionID); }
			public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
			/// <summary>
			/// Reports success at once and replays no earlier purchase, unlike Unity on Apple
			/// stores, which first hands restored transactions to ProcessPurchase.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) { callback(true); }
		}
	}
}
