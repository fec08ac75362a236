// Stand-in for Unity IAP (UnityEngine.Purchasing): the products the game configures, as the store lists them.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }

	public class ProductDefinition
	{
		public readonly string id;

		internal ProductDefinition(string id)
		{
			this.id = id;
		}
	}

	public class Product
	{
		public readonly ProductDefinition definition;
		// Every product the game configured is on sale.
		public bool availableToPurchase { get { return true; } }
		// The store's receipt of the purchase; null until one is paid.
		public string receipt { get; internal set; }

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
		}
	}

	public class ProductCollection
	{
		readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

		internal ProductCollection(IEnumerable<string> ids)
		{
			foreach (string id in ids)
				byId[id] = new Product(new ProductDefinition(id));
		}

		public Product WithID(string id)
		{
			Product product;
			return id != null && byId.TryGetValue(id, out product) ? product : null;
		}
	}

	public class PurchaseEventArgs
	{
		public readonly Product purchasedProduct;

		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public enum PurchaseProcessingResult { Complete }

	public enum PurchaseFailureReason { PaymentDeclined }

	// Never given: the stand-in store always initialises.
	public enum InitializationFailureReason { }
}
