// Stand-in for the in-app purchase plug-in's event arguments (purchase pending, receipt received/failed/cancelled, store items received).
using System;
using System.Collections.Generic;

namespace Zenmetor.Plugins.AInAppPurchase
{
	public class PurchasePendingEventArgs : EventArgs
	{
		public PurchasePendingEventArgs(ResponseOrigin responseOrigin)
		{
			ResponseOrigin = responseOrigin;
		}

		public ResponseOrigin ResponseOrigin { get; private set; }
	}

	/// <summary>Receipt is null when the purchase failed or was cancelled; Sku is always set.</summary>
	public class ReceiptReceivedEventArgs : EventArgs
	{
		public ReceiptReceivedEventArgs(string sku, Receipt receipt)
		{
			Sku = sku;
			Receipt = receipt;
		}

		public string Sku { get; private set; }

		public Receipt Receipt { get; private set; }
	}

	public class StoreItemsReceivedEventArgs : EventArgs
	{
		public StoreItemsReceivedEventArgs(ResponseStatus status, IList<ItemDescription> items)
		{
			Status = status;
			Items = items;
		}

		public ResponseStatus Status { get; private set; }

		public IList<ItemDescription> Items { get; private set; }
	}
}
