// Stand-in for the in-app purchase receipt (Zenmetor.Plugins.AInAppPurchase.Receipt); only a test-approved purchase makes one.
namespace Zenmetor.Plugins.AInAppPurchase
{
	public class Receipt
	{
		public Receipt(string sku, ItemType type, string token, string data)
		{
			Sku = sku;
			Type = type;
			Token = token;
			Data = data;
		}

		public string Sku { get; private set; }

		public ItemType Type { get; private set; }

		public string Token { get; private set; }

		/// <summary>The raw receipt text.</summary>
		public string Data { get; private set; }

		/// <summary>True once the game has confirmed (consumed) the purchase.</summary>
		public bool Confirmed { get; private set; }

		public void Confirm()
		{
			Confirmed = true;
		}
	}
}
