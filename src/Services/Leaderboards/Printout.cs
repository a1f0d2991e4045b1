using System.Collections.Generic;

namespace Services.Leaderboards
{
	/// <summary>
	/// What a leaderboard screen shows: the top entries and the player's own.
	/// </summary>
	public class Printout
	{
		public class Entry
		{
			public long position;
			public string playerName;
			public long rankPoints;
		}

		public List<Entry> top = new List<Entry>();
		public Entry playerEntry;
	}
}
