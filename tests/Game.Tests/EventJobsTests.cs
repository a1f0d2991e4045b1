/*
 * Drives the game's event flows end to end: each test starts the game offline through GameRun,
 * calls Env.play the way the screens would, and reads the results back through Env.play.info and
 * the pending notifications in Env.play.state. Ref looks entries up by id, Pending filters
 * notifications by type, and Race joins StartEvent and FinishEvent using a summary built by
 * RaceEnd. Some tests start the game again on the same folder to check that the outcome was saved
 * and reloaded. For time-bound cases, a test moves a durable's end into the past or waits briefly,
 * then runs a frame before asserting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Server;
using UnityEngine;
using Xunit;

/// <summary>
/// Events, ranked PvP, leaderboards, notifications and timed patches,
/// from the started game through Env.play.
/// </summary>
public class EventJobsTests
{
	/// <summary>
	/// Looks up an entity of the given type in the reference data of the game as currently started,
	/// so it is only usable after GameRun.Start.
	/// </summary>
	static T Ref<T>(string id) where T : EntityRef
	{
		return Env.play.reference.Get<T>(id);
	}

	/// <summary>
	/// Narrows the pending notifications to one concrete type, so a test can count level-ups or
	/// unlocks without the other notifications in the list getting in the way.
	/// </summary>
	static List<T> Pending<T>() where T : Notification
	{
		return Env.play.state.pendingNotifications.OfType<T>().ToList();
	}

	/// <summary>
	/// What the race gives at its end: both riders' results, the player's as won or lost.
	/// </summary>
	static EventSummary RaceEnd(WinLose result)
	{
		// The results object is stored on Env.play and also placed in the returned summary, so
		// both refer to one object. The opponent's won flag is always the opposite of the
		// player's, and both attempt lists stay empty.
		Env.play.currentEventResults = new Analytics.EventResults()
		{
			playerResult = new Analytics.EventResults.PilotResult() { won = result == WinLose.Win, attemptValues = new List<float>() },
			opponentResult = new Analytics.EventResults.PilotResult() { won = result != WinLose.Win, attemptValues = new List<float>() }
		};
		return new EventSummary() { winLose = result, eventResults = Env.play.currentEventResults };
	}

	/// <summary>
	/// An event run as the map screen starts it and the race ends it.
	/// </summary>
	static void Race(string eventId, WinLose result)
	{
		StaticEventRef evt = Ref<StaticEventRef>(eventId);
		// The profile holds only the event reference. Start and finish run back to back with no
		// frames between them, so no timers advance during the race.
		Env.play.currentEvent = new EventProfile() { evt = evt };
		Env.play.StartEvent(evt);
		Env.play.FinishEvent(evt, RaceEnd(result));
	}

	[Fact]
	public void Finishing_the_tier_one_story_rewards_levels_up_unlocks_tier_two_and_is_kept()
	{
		string folder = GameRun.NewDataFolder();
		GameRun.Start(folder);
		IPlayInfo info = Env.play.info;
		// Setting the tutorial to shop-complete leaves the story chain at its second mission,
		// which the next assertion checks before any race.
		Env.play.SaveTutorialState(TutorialState.SHOP_COMPLETE);
		Assert.Equal(Ref<StaticEventRef>("t1_story_m2"), info.GetCurrentEventInChain(Ref<StaticEventChainRef>("t1_story")));
		// Baselines are taken after the tutorial state is saved, and every later expectation is
		// written as a delta from them.
		int sc = info.GetSoftCurrencyOwned(), hc = info.GetHardCurrencyOwned(), energy = info.GetResources().pveEnergy;

		// The exhibition is raced first: one win costs a single PvE energy and pays 120 soft
		// currency.
		Race("t1ch1_e1", WinLose.Win);
		Assert.Equal(energy - 1, info.GetResources().pveEnergy);
		Assert.Equal(sc + 120, info.GetSoftCurrencyOwned());
		Race("t1_story_m2", WinLose.Win);
		Race("t1_story_m3", WinLose.Win);
		Race("t1_story_m4", WinLose.Win);

		// 30 (the story's first race, won by the tutorial) + 25 + 50 + 30 + 30 xp pass level 2 at 100
		// (+5 HC); the story chain pays its base 300 and opens tier 2.
		Assert.Equal(2, info.GetCurrentLevel());
		// In race order: 120 from the exhibition, 250, 180 and 200 from the three story wins, and
		// the chain's 300, giving the 1050 that is checked again after the restart.
		Assert.Equal(sc + 120 + 250 + 180 + 200 + 300, info.GetSoftCurrencyOwned());
		// The 5 is the level-2 reward, and the other 4 hard currency comes from the race rewards.
		Assert.Equal(hc + 2 + 1 + 1 + 5, info.GetHardCurrencyOwned());
		Assert.Equal(2, info.GetCurrentTier());
		// Exactly one level-up and one tier-unlock notification are expected, plus one achievement
		// notification whose list includes ach_beat_t1.
		Assert.Single(Pending<LevelUpNotification>());
		Assert.Single(Pending<UnlockEventGroupNotification>());
		Assert.Contains("ach_beat_t1", Pending<AchievementCompleteNotification>().Single().achievements);

		// Restarting on the same folder reloads the saved state. From here on, reads go through
		// Env.play.info again instead of reusing the info captured before the restart.
		GameRun.Start(folder);
		Assert.Equal(2, Env.play.info.GetCurrentTier());
		Assert.Equal(sc + 1050, Env.play.info.GetSoftCurrencyOwned());
		Assert.True(Env.play.info.IsEventChainComplete(Ref<StaticEventChainRef>("t1_story")));
	}

	[Fact]
	public void A_replayed_event_pays_the_again_reward_and_restarts_cost_energy()
	{
		GameRun.Start(GameRun.NewDataFolder());
		IPlayInfo info = Env.play.info;
		Env.play.SaveTutorialState(TutorialState.SHOP_COMPLETE);
		Race("t1ch1_e1", WinLose.Win);
		// Baselines are taken after the first win, so the assertions below count only the replay.
		int sc = info.GetSoftCurrencyOwned(), energy = info.GetResources().pveEnergy;

		// The start, the in-race restart and the post-race restart are expected to cost three PvE
		// energy in all.
		Env.play.StartEvent(Ref<StaticEventRef>("t1ch1_e1"));
		Env.play.RestartEventInRace(Ref<StaticEventRef>("t1ch1_e1"));
		Env.play.FinishEvent(Ref<StaticEventRef>("t1ch1_e1"), RaceEnd(WinLose.Lose));
		Assert.True(info.CanRestartPVEEventPostRace(Ref<StaticEventRef>("t1ch1_e1"), WinLose.Lose));
		// The post-race restart is allowed only because the lost finish made
		// CanRestartPVEEventPostRace true, as asserted just before.
		Env.play.RestartEventPostRace(Ref<StaticEventRef>("t1ch1_e1"), WinLose.Lose);
		Env.play.FinishEvent(Ref<StaticEventRef>("t1ch1_e1"), RaceEnd(WinLose.Win));

		Assert.Equal(energy - 3, info.GetResources().pveEnergy);
		// The lost finish and the won finish of the replay add 10 and 60, not the 120 that the
		// first win paid.
		Assert.Equal(sc + 10 + 60, info.GetSoftCurrencyOwned());
	}

	[Fact]
	public void The_daily_chain_completes_into_a_cooldown_that_locks_it_until_it_ends()
	{
		GameRun.Start(GameRun.NewDataFolder());
		StaticEventChainRef daily = Ref<StaticEventChainRef>("t1_qualification");
		int sc = Env.play.info.GetSoftCurrencyOwned();

		// A win followed by a loss still completes the two-mission daily chain. The expected gain
		// is 80 + 10 + 100 across the two races and the chain's completion.
		Race("t1_qualification_m1", WinLose.Win);
		Race("t1_qualification_m2", WinLose.Lose);

		Assert.Equal(sc + 80 + 10 + 100, Env.play.info.GetSoftCurrencyOwned());
		Assert.True(Env.play.info.IsEventChainLocked(daily));
		Assert.Single(Pending<DailyEventCompleteNotification>());

		// Single also proves that exactly one cooldown durable exists. Its end is moved one second
		// into the past and a frame is run, after which the chain is unlocked, a cooldown
		// notification is pending and the chain is back at its first mission.
		DailyEventCooldown cooldown = Env.play.state.durables.OfType<DailyEventCooldown>().Single();
		cooldown.durableToBeFinished = DateTime.UtcNow.AddSeconds(-1);
		GameRun.Frames(1);

		Assert.False(Env.play.info.IsEventChainLocked(daily));
		Assert.Single(Pending<DailyEventCooldownNotification>());
		Assert.Equal(Ref<StaticEventRef>("t1_qualification_m1"), Env.play.info.GetCurrentEventInChain(daily));
	}

	[Fact]
	public void Ranked_pvp_finds_the_proxys_opponent_and_a_win_streak_earns_rank_a_buff_and_a_prize()
	{
		string folder = GameRun.NewDataFolder();
		GameRun.Start(folder);
		IPlayInfo info = Env.play.info;
		// Rank points per win are read from the game, so the expected rank of 3 * rankPerWin does
		// not depend on the configured value.
		int rankPerWin = info.GetCurrentPvPRankWin();
		int hc = info.GetHardCurrencyOwned();
		Cmd_findRankedPvpEvent.ResponseTransfered found = null;

		for (int race = 0; race < 3; race++)
		{
			// The response is reset for each race, so the wait below ends only on this race's own
			// matchmaking answer.
			found = null;
			Env.play.FindRankedPVPEvent(RaceMode.Motocross, response => found = response);
			// RunUntil reports whether the condition came true within its limit of 1000, and the
			// assertion fails the test on a timeout.
			Assert.True(FrameLoop.RunUntil(() => found != null, 1000));
			Assert.Equal(MatchmakingResult.OK, found.status);
			// The matchmaking answer and the ranked event stored in state must name the same
			// static event.
			Assert.Equal(Ref<StaticEventRef>(found.staticEventId), Env.play.state.rankedPVPEvent.staticEvent);
			int tickets = info.GetResources().pvpEnergy;
			// The third start passes true and is expected to take two tickets instead of one.
			Env.play.StartRankedPVPEvent(race == 2);
			Assert.Equal(tickets - (race == 2 ? 2 : 1), info.GetResources().pvpEnergy);
			Env.play.FinishRankedPVPEvent(RaceEnd(WinLose.Win));
		}

		Assert.Equal("Happy Jim", found.opponentName);
		Assert.Equal(RaceMode.Motocross, Ref<StaticEventRef>(found.staticEventId).rules.raceMode);
		Assert.Equal(3 * rankPerWin, Env.play.state.pvpRank);
		Assert.NotNull(info.GetOngoingRankPointsBuff());
		// Three straight wins are expected to reach streak tier ws_2, producing a single
		// notification.
		WinStreakAchieveNotification streak = Pending<WinStreakAchieveNotification>().Single();
		Assert.Equal("ws_2", streak.winStreakTier);

		// The streak prize is paid only when the notification is marked read: 10 hard currency
		// arrives then, and the notification leaves the pending list.
		Env.play.MarkNotificationAsRead(streak);
		Assert.Equal(hc + 10, info.GetHardCurrencyOwned());
		Assert.Empty(Pending<WinStreakAchieveNotification>());

		// After the restart, both the rank and the prize are still present, so each was saved.
		GameRun.Start(folder);
		Assert.Equal(3 * rankPerWin, Env.play.state.pvpRank);
		Assert.Equal(hc + 10, Env.play.info.GetHardCurrencyOwned());
	}

	[Fact]
	public void Enough_season_tokens_grant_the_seasons_main_prize_on_sync()
	{
		GameRun.Start(GameRun.NewDataFolder());
		SeasonRef season = Env.play.info.GetOngoingSeason();
		Assert.Equal("season_2", season.id);
		// The token count is written straight into state. After SyncSeasons, 20 tokens remain, so
		// the main prize took 100 of the 120.
		Env.play.state.tokensOwned[season.token] = 120;

		Env.play.SyncSeasons();

		Assert.NotNull(Env.play.info.GetOwnedVehicleState(Ref<VehicleRef>("t2b2")));
		Assert.Equal(20, Env.play.info.GetOngoingSeasonTokensOwned());
		Assert.Single(Pending<SeasonPrizeNotification>());
	}

	[Fact]
	public void The_leaderboards_sync_gives_the_screens_the_running_weekly_board()
	{
		GameRun.Start(GameRun.NewDataFolder());
		bool refreshed = false;

		Env.leaderboards.RefreshLeaderboards(() => refreshed = true);
		// Waits for the refresh callback before reading any board.
		Assert.True(FrameLoop.RunUntil(() => refreshed, 1000));

		LeaderboardInfo weekly = Env.leaderboards.GetLeaderboardByTimeScope(TimeScope.Week);
		Assert.Equal("lb_weekly", weekly.leaderboard);
		Assert.Null(Env.leaderboards.GetLeaderboardByTimeScope(TimeScope.Season));
		// The weekly board is expected to end within the hour, 59 to 60 minutes from now, and its
		// end is the active completion time. No season board is running.
		Assert.InRange(Env.leaderboards.GetTimeToLeaderboardComplete(weekly).TotalMinutes, 59, 60);
		Assert.Equal(weekly.end, Env.leaderboards.GetActiveLeaderboardCompleteTime());
		// A completed sync is expected to stamp lastLeaderboardSync, so the field no longer holds
		// its default.
		Assert.NotEqual(default(DateTime), Env.play.state.lastLeaderboardSync);
	}

	[Fact]
	public void Starts_and_restarts_without_the_energy_or_tickets_they_cost_are_refused()
	{
		GameRun.Start(GameRun.NewDataFolder());
		IPlayInfo info = Env.play.info;
		Env.play.SaveTutorialState(TutorialState.SHOP_COMPLETE);
		// The cheat spends all but one of each resource, leaving 1 PvE energy and 1 PvP ticket.
		Env.play.Cheat(new Cheat() { spendPVEEnergy = info.GetResources().pveEnergy - 1, spendPVPEnergy = info.GetResources().pvpEnergy - 1 });
		StaticEventRef boss = Ref<StaticEventRef>("t2_story_m2");
		StaticEventRef expo = Ref<StaticEventRef>("t1ch1_e1");

		// The tier-2 boss start is refused: no last event is recorded and the single energy is
		// left untouched.
		Env.play.StartEvent(boss);
		Assert.Null(Env.play.state.lastEventState.eventRef);
		Assert.Equal(1, info.GetResources().pveEnergy);

		// The exhibition start takes the last energy. Both restarts then find none, so energy
		// stays at 0 rather than going negative.
		Env.play.StartEvent(expo);
		Env.play.RestartEventInRace(expo);
		Env.play.RestartEventPostRace(expo, WinLose.Lose);
		Assert.Equal(expo, Env.play.state.lastEventState.eventRef);
		Assert.Equal(0, info.GetResources().pveEnergy);

		// With one ticket left, the start that took two tickets in the ranked test is refused:
		// tickets stay at 1 and no PvP mechanic assistance is running.
		Env.play.StartRankedPVPEvent(true);
		Assert.Equal(1, info.GetResources().pvpEnergy);
		Assert.Null(info.GetOngoingMechanicAssistance(PvMode.PvP));
	}

	[Fact]
	public void An_active_patch_puts_items_on_sale_until_its_timing_ends()
	{
		GameRun.Start(GameRun.NewDataFolder());
		// One frame runs before any price is read.
		GameRun.Frames(1);
		VehicleRef bike = Ref<VehicleRef>("t1b2");
		TrickGradeRef trick = Ref<TrickGradeRef>("t1t2_s1");

		// The shipped override: the bike's sale runs until 2099, the trick's ended in 2016.
		Assert.Equal(1200, bike.get_price_SC());
		Assert.Equal(new DateTime(2099, 1, 1), Env.play.info.GetSaleStateForItem(bike).ends);
		Assert.NotNull(Env.play.info.GetSaleStateForGroup(PatchGroup.Bike));
		Assert.Equal(400, trick.get_price_SC());
		Assert.Null(Env.play.info.GetSaleStateForItem(trick));

		// A new schedule, as DCPUpdate hands it on, whose sale ends two seconds from now.
		string end = DateTime.UtcNow.AddSeconds(2).ToString("yyyy-MM-dd HH:mm:ss");
		// The new override replaces the shipped one: the trick goes on sale at 200, and the bike,
		// which it no longer covers, goes back to 1500.
		Env.play.AssignReferenceOverride(System.Text.Encoding.UTF8.GetBytes("<overrides><override groups=\"Trick\"><timings><timing start=\"2020-01-01 00:00:00\" end=\"" + end
			+ "\"/></timings><records><record refClass=\"TrickGradeRef\" id=\"t1t2_s1\" isOnSale=\"true\" saleprice_SC=\"200\"/></records></override></overrides>"));
		GameRun.Frames(1);
		Assert.Equal(200, trick.get_price_SC());
		Assert.Equal(1500, bike.get_price_SC());
		int sc = Env.play.info.GetSoftCurrencyOwned();
		// A purchase made while the sale runs is charged the sale price of 200.
		Env.play.PurchaseTrickGrade(trick, Purchase.DurableBySC);
		Assert.Equal(sc - 200, Env.play.info.GetSoftCurrencyOwned());

		// Waits in real time past the two-second end, then runs a frame. The trick is back at 400
		// and no trick-group sale remains.
		System.Threading.Thread.Sleep(2100);
		GameRun.Frames(1);
		Assert.Equal(400, trick.get_price_SC());
		Assert.Null(Env.play.info.GetSaleStateForGroup(PatchGroup.Trick));
	}
}
