// Stand-in for the in-app purchase plug-in's enums (ItemType, ResponseOrigin, ResponseStatus, StoreCapability).
using System;

namespace Zenmetor.Plugins.AInAppPurchase
{
	[Flags]
	public enum ItemType
	{
		Consumable = 1
	}

	/// <summary>Why a store response came; UserPurchase answers a purchase the user started.</summary>
	public enum ResponseOrigin
	{
		UserPurchase
	}

	/// <summary>Failed is what the stand-in store answers to every query.</summary>
	public enum ResponseStatus
	{
		Success,
		Failed
	}

	public enum StoreCapability
	{
		None
	}
}
