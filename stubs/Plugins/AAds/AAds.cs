// Stand-in for the maker's ads plug-in facade (AAds.PlayHaven, AAds.Tapjoy): shows nothing; a placement request ends as dismissed with no content.
/// <summary>
/// Reached without a using (VGPResultContent.cs) and through "using Zenmetor.Plugins.AAds;"
/// (Services/Playhaven.cs, Services/Tapjoy.cs), hence the global namespace.
/// </summary>
public static class AAds
{
	public static class PlayHaven
	{
		static readonly System.Collections.Generic.List<string> requests = new System.Collections.Generic.List<string>();

		/// <summary>The placements the game asked to show, oldest first; none of them was shown.</summary>
		public static System.Collections.Generic.IList<string> Requests { get { return requests.AsReadOnly(); } }

		public static void ClearRequests()
		{
			requests.Clear();
		}

		/// <summary>Nothing to show: the request is kept in Requests and ends at once through PlayHavenInterface.OnDismiss.</summary>
		public static void Show(string placement)
		{
			requests.Add(placement);
			PlayHavenInterface.DismissWithoutContent(placement);
		}

		/// <summary>Reports a virtual-goods purchase outcome to the ad network; nothing is sent.</summary>
		public static void ReportResolution(string itemId, int order, string resolution)
		{
		}
	}

	public static class Tapjoy
	{
		/// <summary>Reports a completed pay-per-action to the network; nothing is sent.</summary>
		public static void ActionComplete(string actionId)
		{
		}
	}
}
