// Stand-in for Unity IAP (UnityEngine.Purchasing): the billing service. No store is reached: the
// products the game configures are listed, and every purchase answers unpaid through the game's own
// OnPurchaseFailed. Only a test's own call to PayWithTestReceipt makes purchases complete.
using System;

namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		// The receipt that purchases complete with; null (unpaid) unless a test sets it.
		static string testReceipt;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			listener.OnInitialized(new StandInStore(listener, new ProductCollection(builder.productIds)), new StandInExtensions());
		}

		// For tests only: purchases complete with this receipt (null: unpaid again).
		public static void PayWithTestReceipt(string receipt)
		{
			testReceipt = receipt;
		}

		class StandInStore : IStoreController
		{
			readonly IStoreListener listener;

			public ProductCollection products { get; private set; }

			public StandInStore(IStoreListener listener, ProductCollection products)
			{
				this.listener = listener;
				this.products = products;
			}

			public void InitiatePurchase(Product product)
			{
				if (testReceipt == null)
				{
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					return;
				}
				product.receipt = testReceipt;
				listener.ProcessPurchase(new PurchaseEventArgs(product));
			}
		}

		class StandInExtensions : IExtensionProvider, IAppleExtensions
		{
			public T GetExtension<T>()
			{
				return (T)(object)this;
			}

			// Nothing was ever paid, so there is nothing to restore.
			public void RestoreTransactions(Action<bool> callback)
			{
				callback(true);
			}
		}
	}
}
