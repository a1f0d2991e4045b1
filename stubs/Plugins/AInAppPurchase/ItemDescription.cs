// Stand-in for a store item's description (Zenmetor.Plugins.AInAppPurchase.ItemDescription); the stand-in store lists none.
namespace Zenmetor.Plugins.AInAppPurchase
{
	public class ItemDescription
	{
		public ItemDescription(string sku, string price)
		{
			SKU = sku;
			Price = price;
		}

		public string SKU { get; private set; }

		/// <summary>The same value as SKU; the game reads it under both names.</summary>
		public string Sku { get { return SKU; } }

		/// <summary>The store's price text.</summary>
		public string Price { get; private set; }
	}
}
