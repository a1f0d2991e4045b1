using System;
using System.Collections.Generic;
using Game;
using zenmetor.Telbeto;

namespace Services.Leaderboards
{
	/// <summary>
	/// The leaderboards running now, as the last sync with the game server gave them, and their
	/// printouts read from the online leaderboards.
	/// </summary>
	public class Leaderboards : Service
	{
		List<LeaderboardInfo> activeLeaderboards = new List<LeaderboardInfo>();

		public void RefreshLeaderboards(Action onRefreshed)
		{
			Env.play.SyncLeaderboards(response =>
			{
				activeLeaderboards = response.activeLeaderboards ?? new List<LeaderboardInfo>();
				LangUtils.InvokeEvent(onRefreshed);
			});
		}

		public LeaderboardInfo GetLeaderboardByTimeScope(TimeScope timeScope)
		{
			return activeLeaderboards.Find(l => l.Leaderboard(Env.play.reference).timeScope == timeScope);
		}

		public TimeSpan GetTimeToLeaderboardComplete(LeaderboardInfo leaderboard)
		{
			TimeSpan left = leaderboard.end - Env.playTime.UtcNow;
			return left > TimeSpan.Zero ? left : TimeSpan.Zero;
		}

		/// <summary>
		/// When the first running leaderboard ends; DateTime.MinValue with none running.
		/// </summary>
		public DateTime GetActiveLeaderboardCompleteTime()
		{
			DateTime first = DateTime.MinValue;
			foreach (LeaderboardInfo leaderboard in activeLeaderboards)
			{
				if (first == DateTime.MinValue || leaderboard.end < first) first = leaderboard.end;
			}
			return first;
		}

		/// <summary>
		/// Reads the top entries (down to cap) and then the player's own entry.
		/// </summary>
		public void GetLeaderboardPrintout(LeaderboardInfo leaderboard, int cap, Action<Printout> onReady, Action onFailed)
		{
			Env.telbeto.GetLeaderboardEntriesByRankRange(leaderboard.leaderboardTelbeToName, 1, cap, topMessage =>
			{
				if (!topMessage.succeeded)
				{
					LangUtils.InvokeEvent(onFailed);
					return;
				}
				Env.telbeto.GetLeaderboardPlayerEntry(leaderboard.leaderboardTelbeToName, playerMessage =>
				{
					if (!playerMessage.succeeded)
					{
						LangUtils.InvokeEvent(onFailed);
						return;
					}
					Printout printout = new Printout();
					foreach (LeaderboardEntry entry in topMessage.entries) printout.top.Add(ToEntry(entry));
					printout.playerEntry = playerMessage.entries.Count > 0 ? ToEntry(playerMessage.entries[0]) : new Printout.Entry() { playerName = Env.play.info.GetNickname() };
					LangUtils.InvokeEvent(onReady, printout);
				});
			});
		}

		static Printout.Entry ToEntry(LeaderboardEntry entry)
		{
			return new Printout.Entry() { position = entry.rank, rankPoints = entry.value, playerName = entry.playerInfo != null ? entry.playerInfo.nickName : "" };
		}
	}
}
