// Stand-in for the Android in-app purchase plug-in (Zenmetor.Plugins.AInAppPurchase.AInAppPurchase): no store, so every purchase fails unpaid unless a test approves it.
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AInAppPurchase
{
	/// <summary>
	/// There is no store. A purchase request ends with PurchaseFailed (nothing is paid), a store-item
	/// query ends with StoreItemsReceived carrying ResponseStatus.Failed and no items, and nothing is
	/// owned. Only a test's own call to ApproveNextPurchase makes the next request end with
	/// ReceiptReceived. Events are raised at once, from inside the request, with a null sender.
	/// </summary>
	public static class AInAppPurchase
	{
		static bool approveNextPurchase;
		static int approvedCount;

		/// <summary>Never raised: no purchase waits on a store here.</summary>
		public static event EventHandler<PurchasePendingEventArgs> PurchasePending;

		public static event EventHandler<ReceiptReceivedEventArgs> ReceiptReceived;

		public static event EventHandler<ReceiptReceivedEventArgs> PurchaseFailed;

		/// <summary>Never raised: with no store there is no purchase screen to cancel.</summary>
		public static event EventHandler<ReceiptReceivedEventArgs> PurchaseCancelled;

		public static event EventHandler<StoreItemsReceivedEventArgs> StoreItemsReceived;

		/// <summary>
		/// TEST ONLY. Makes the next RequestPurchase succeed: it raises ReceiptReceived with a receipt
		/// for the requested sku (a fresh token, Data marked as a test receipt) instead of failing.
		/// One call approves one purchase. Game code must never call this.
		/// </summary>
		public static void ApproveNextPurchase()
		{
			approveNextPurchase = true;
		}

		/// <summary>With no store, the only capability there is is StoreCapability.None.</summary>
		public static bool IsSupported(StoreCapability capability)
		{
			return capability == StoreCapability.None;
		}

		public static void RequestPurchase(string sku, ItemType type, string developerPayload)
		{
			if (approveNextPurchase)
			{
				approveNextPurchase = false;
				approvedCount++;
				string token = "test-" + approvedCount + "-" + Guid.NewGuid().ToString("N");
				Receipt receipt = new Receipt(sku, type, token, "test receipt, approved by a test (no store, no money): sku=" + sku + "; token=" + token);
				Raise(ReceiptReceived, new ReceiptReceivedEventArgs(sku, receipt));
				return;
			}
			Raise(PurchaseFailed, new ReceiptReceivedEventArgs(sku, null));
		}

		public static void QueryStoreItems(IList<string> skus)
		{
			Raise(StoreItemsReceived, new StoreItemsReceivedEventArgs(ResponseStatus.Failed, new List<ItemDescription>()));
		}

		/// <summary>Nothing was ever bought, so there is nothing to report.</summary>
		public static void QueryOwnedItems()
		{
		}

		static void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
		{
			if (handler != null) handler(null, args);
		}
	}
}
