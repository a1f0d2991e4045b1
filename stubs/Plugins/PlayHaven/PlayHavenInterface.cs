// Stand-in for the PlayHaven ads plug-in (PlayHavenInterface): shows no content, pays no reward, sends no tracking.
using System;

/// <summary>
/// Placement requests (made through AAds.PlayHaven.Show) end at once with OnDismiss for the
/// placement: there is no content to show. OnError, OnRewarded and OnPurchaseInitiated are never
/// raised, since no content ever runs. The badge count is 0.
/// </summary>
public static class PlayHavenInterface
{
	/// <summary>placementId</summary>
	public static event Action<string> OnDismiss;

	/// <summary>placementId, error description</summary>
	public static event Action<string, string> OnError;

	/// <summary>reward name, quantity</summary>
	public static event Action<string, int> OnRewarded;

	/// <summary>productId</summary>
	public static event Action<string> OnPurchaseInitiated;

	public static void Init(string appToken, string secretCode)
	{
	}

	/// <summary>No request stays in flight, so there is nothing to cancel.</summary>
	public static void CancelCurrentContentRequest()
	{
	}

	public static int GetBadgeNumber()
	{
		return 0;
	}

	/// <summary>Tracking of a store purchase; nothing is sent.</summary>
	public static void SendIapTrackingRequest(string productId, PlayHaven.PurchaseResolution resolution)
	{
	}

	/// <summary>Tracking of a virtual-goods purchase; nothing is sent.</summary>
	public static void SendVgpResolutionRequest(PlayHaven.PurchaseResolution resolution)
	{
	}

	internal static void DismissWithoutContent(string placementId)
	{
		if (OnDismiss != null) OnDismiss(placementId);
	}
}
