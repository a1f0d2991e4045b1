// Stand-in for the store product/transaction plug-in (Zenmetor.IAP): no store, so no product is ever validated and no transaction happens.
using System;
using System.Collections.Generic;

namespace Zenmetor
{
	/// <summary>
	/// ValidateProducts finds none of the products (there is no store to ask), so validatedProducts
	/// stays empty. No transaction is ever opened, so the transaction events are never raised.
	/// </summary>
	public static class IAP
	{
		public sealed class Product
		{
			public string productIdentifier { get; set; }

			public decimal price { get; set; }
		}

		static readonly List<Product> validated = new List<Product>();

		/// <summary>productId</summary>
		public static event Action<string> onTransactionCancelled;

		/// <summary>productId, localized error description, error code</summary>
		public static event Action<string, string, int> onTransactionFailed;

		public static IList<Product> validatedProducts { get { return validated.AsReadOnly(); } }

		public static void ValidateProducts(string[] productIdentifiers)
		{
			validated.Clear();
		}

		/// <summary>No transaction is open, so there is nothing to close.</summary>
		public static void FinalizeTransaction(string productIdentifier)
		{
		}
	}
}
