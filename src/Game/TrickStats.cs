/*
 * Score values for one trick, returned by IPlayInfo.GetTrickStats for a StatsContext.
 */
using System;


namespace Game
{
	public struct TrickStats
	{
		public Int32 BaseTrickScore;
		public Int32 PerfectKickOffBonus;
		public Single MinimalTrickScore;
		public Int32 FinalTrickScoreBonus;
	}
}
