/*
 * Sends events to Nanigans: StartUp initializes it with the Facebook app ID, TrackTutorialComplete
 * logs a fixed event, and TrackPurchase records revenue only when Env.iaps, its received-items map
 * and a matching item all exist.
 */
using System;
using System.Collections.Generic;
using Game;
using Result = zenmetor.Telbeto.Result;

namespace Services
{
	public class NanigansSrv : Service
	{
		public NanigansSrv()
		{
		}

		public override void StartUp()
		{
			Zenmetor.Nanigans.Init(Zenmetor.Facebook.GetAppID());
		}

		public void TrackPurchase(IAPRef iap)
		{
			if (Env.iaps != null)
			{
				//Track the purchase event via Nanigans
				Zenmetor.Plugins.AInAppPurchase.ItemDescription currency = null;
				Dictionary<string, Zenmetor.Plugins.AInAppPurchase.ItemDescription> ItemsRecieved = Env.iaps.ItemsRecieved;
				if (ItemsRecieved != null)
				{
					// Keys are matched trimmed and lower-cased, so " Gems_Pack " looks up
					// "gems_pack".
					ItemsRecieved.TryGetValue(iap.productId.Trim().ToLower(), out currency);
				}
				if (currency != null)
				{
					AStats.Nanigans.TrackRevenue(currency.Sku, Convert.ToDecimal(iap.defaultPrice));
				}
			}
		}

		public void TrackTutorialComplete()
		{
			AStats.Nanigans.LogEvent("TUTORIAL_COMPLETE_NAME", string.Empty);
		}
	}
}
