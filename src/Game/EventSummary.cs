// Must be in this namespace to avoid miriad of exceptions throws everyhere.
namespace Game
{
	/// <summary>
	/// Per-race results, used for analytics and counters.
	/// </summary>
	public struct EventSummary
	{
		// Analytics
		public Analytics.EventResults eventResults;
		public WinLose winLose;
		/// <summary>
		/// Client-side SC reward figure.
		/// </summary>
		public int clientRewardSC;
		
		public System.Collections.Generic.Dictionary<TapZone, int> tapsCount;
		/// <summary>
		/// Tap total, alongside the per-zone counts in tapsCount.
		/// </summary>
		public int totalTaps;
		public TapZone startTapZone;
		public bool hasCrashed;
		public StuntCrashReason crashReason;
		
		public System.Collections.Generic.Dictionary<string,int> tricksRating;

		/// <summary>
		/// When set, this race is left out of placement counters.
		/// </summary>
		public bool skipPlacementCounters;
		public bool playerLeadingAllRace;
	}
}
