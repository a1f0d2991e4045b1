/*
 * Applies the result of a finished race event to the player's saved state, and manages trick
 * ownership, purchase, delivery and equipping. FinishEvent is the hub. It records the win in its
 * chain's run record and grants currency and XP. It updates statistics through CountEventStats and
 * CountEventResults and reports achievements. When a whole chain is complete it pays the chain
 * bonus, starts daily cooldowns and unlocks the next event group. All methods share the mutable
 * playState, including its pendingNotifications list and its durables list, which hold timed
 * cooldowns and deliveries. Each mutating action has a matching ...Validation method that builds a
 * PlayRulesValidationResult by chaining checks, so later checks run only if earlier ones pass.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

using Analytics;

namespace Game
{
	public partial class PlayRules : IPlayInfo
	{
		// ----- EVENTS -----
		
		public void FinishEvent(StaticEventRef evt, EventSummary summary)
		{
			StaticEventChainRef evtChain = evt.parentEvtChain;
			// For a non-daily chain this is also null until the first win in that chain creates
			// the run record below.
			StaticEventChainState eventChainState = GetEventChainRun(evtChain); //NOTE: for daily events will be null
			
			if (playState.lastEventState != null)
				playState.lastEventState.eventRef = null;

			// The base reward depends on whether the race was won or lost; SC is then raised by
			// the bonuses below before anything is granted.
			EventReward eventReward = GetEventReward(evt, summary.winLose);

			// Daily races count every finished race whatever the outcome; dailyRacesCompleted is
			// reset to 0 when the chain's cooldown ends in HandleDailyEventCooldownFinished.
			if (evtChain.isDaily)
			{
				playState.dailyRacesCompleted++;
				playState.totalDailyRacesPlayed++;
			}
			else
			{
				// count in events completed only if WIN (not for daily events)
				if (summary.winLose == WinLose.Win)
				{
					if (eventChainState == null)
					{
						// The run record is created lazily and stored in staticEventChainsRunned,
						// so later calls to GetEventChainRun find the same record.
						eventChainState = new StaticEventChainState { eventChain = evtChain };
						playState.staticEventChainsRunned.Add(eventChainState);
					}

					// The Contains guard keeps eventsCompleted free of duplicates when the same
					// event is won again.
					if (!eventChainState.eventsCompleted.Contains(evt))
						eventChainState.eventsCompleted.Add(evt);
				}
			}

			// award currency and xp
			if (summary.winLose == WinLose.Win && !evtChain.isDaily)
				eventReward.SC += GetCustomizationBonus(GetSelectedVehicle()); //sc for customized bike
			
			// Client-reported SC is added for every outcome and every chain type, after the
			// customization bonus, which applies only to non-daily wins.
			eventReward.SC += summary.clientRewardSC;
	
			// A daily run accumulates its SC across races; the total moves to lastDailyRunRewardSC
			// when the chain completes.
			if(evtChain.isDaily)
				playState.currentDailyRunRewardSC += eventReward.SC;

			// award HC and SC
			if (eventReward.HC > 0)
				AcquireCurrency(CurrencyType.HC, eventReward.HC, CurrencySource.GAME);
			// Zero or negative amounts skip the grant calls entirely.
			if (eventReward.SC > 0)
				AcquireCurrency(CurrencyType.SC, eventReward.SC, CurrencySource.GAME);
			if (eventReward.XP > 0)
				GrantXP(eventReward.XP);

			// Always counted as PvE here; the PvMode parameter lets the same counter serve PvP
			// results too.
			CountEventStats(evt, summary, PvMode.PvE);
			CheckOffers(evt, summary);
			
			// This condition matches the one that guaranteed a run record above, so
			// eventChainState is non-null here. Example: a non-daily win paying 120 SC adds 120 to
			// this run's total.
			if (!evtChain.isDaily && summary.winLose == WinLose.Win)
				eventChainState.totalEarnedThisRun_SC += eventReward.SC;
			
			StaticEventGroupRef eventGroup = GetEventGroupForTier(evtChain.tier);
			// A progress of 1 or more means the group is fully done; CloseTier is then reported on
			// every finish for as long as the group stays complete.
			float progress = GetEventGroupProgress(eventGroup);
			if (progress >= 1)
			{
				ReportAchievementWithParam(AchievementType.CloseTier, evtChain.tier.ToString(), 1);
			}


			CheckGlobalEventProgress();

			// Only a win of the final event in a story chain's event list reports BeatTier; Last()
			// throws if the chain has no events.
			if (evtChain.isStory && evtChain.events.Last() == evt && summary.winLose == WinLose.Win)
			{
				ReportAchievementWithParam(AchievementType.BeatTier, evtChain.tier.ToString(), 1);
			}
			
			// count in events chain completed only if ALL EVENTS SUCCESSFULLY COMPLETED by player
			if (IsEventChainComplete(evtChain))
			{
				// Daily chains have no run record, hence the guard; the run total is rotated into
				// last-run and reset so a replay starts from zero.
				if (eventChainState != null)
				{
					eventChainState.totalEarnedLastRun_SC = eventChainState.totalEarnedThisRun_SC;
					eventChainState.totalEarnedThisRun_SC = 0;
				}

				// award SC
				AcquireCurrency(CurrencyType.SC, evtChain.reward_baseSC, CurrencySource.GAME);

				if (evtChain.isDaily)
				{
					playState.lastDailyRunRewardSC = playState.currentDailyRunRewardSC;
					playState.currentDailyRunRewardSC = 0;

					// Adds a timed durable that blocks this daily chain until the configured
					// number of hours has passed.
					StartDailyEventChainCooldown(evtChain);

					playState.pendingNotifications.Add(new DailyEventCompleteNotification { completedChain = evtChain.id });
				}

				// unlock next eventGroup
				if (evtChain.unlockEventGroup != null)
				{
					// The tier is captured before unlocking, so a tier increase can be detected by
					// comparing against it afterwards.
					int currentTierExisted = GetCurrentTier();
					UnlockEventGroup(evtChain.unlockEventGroup);

					playState.pendingNotifications.Add(new UnlockEventGroupNotification { unlockedEventGroup = evtChain.unlockEventGroup.id });

					Env.play.exclusions.RemoveExclusions<Exclusion>();

					int tier = GetCurrentTier();
					// report Tier up?
					if (tier > currentTierExisted)
					{
						// A tier increase resets the count of races played off-tier.
						playState.racesPlayedOffTier = 0;

						// The analytics event is sent only when the profile has analytics tracking
						// enabled.
						if (profile.trackAnalytics)
							Env.kontagent.PROG__TIER_UP(tier);
					}

					// A separate profile flag gates this tier report. The advice that follows
					// fires whenever a chain unlocks a group while the current tier is 2 or 3,
					// even if the tier did not change.
					if (profile.reportPlayhaven && tier > currentTierExisted)
						Env.playhaven.Handle_TierUnlocked(tier);


					// Warning Advice
					if (tier >= 2 && tier <= 3)
						playState.pendingNotifications.Add(new AdviceNotification { advice = Advice.EquipTrick_After_New_Tier_Unlocked });
				}
			}

			// if there's any ongoing assistance related to this evt, handle race count
			MechanicCountAssistance countAssistance = GetOngoingMechanicCountAssistance(PvMode.PvE);
			// The ongoing PvE assistance counts every finished race, win or lose, including daily
			// races.
			if (countAssistance != null) countAssistance.countCurrent++;
		}

		private void CheckGlobalEventProgress()
		{
			// Every group with a tier above 0 is included, whether or not the player has reached
			// it.
			List<StaticEventGroupRef> eventGroupsExperienced = reference.GetAll<StaticEventGroupRef>().Where(a => a.tier > 0).ToList();

			float allCompleted = 0;

			foreach(var eventGroup in eventGroupsExperienced)
			{
				// Each fully completed group contributes at least 1. Example: four groups at 1, 1,
				// 1 and 0.5 sum to 3.5, which is below 4, so nothing is reported. With no tiered
				// groups, 0 >= 0 and the achievement is reported.
				allCompleted += GetEventGroupProgress(eventGroup);
			}

			if (allCompleted >= eventGroupsExperienced.Count)
			{
				ReportAchievement(AchievementType.CloseAllTiers, 1);
			}
		}

		public PlayRulesValidationResult FinishEventValidation(StaticEventRef evt, EventSummary summary)
		{
			PlayRulesValidationResult outcome = new PlayRulesValidationResult();
			// Only the event parameter is checked; the summary is not validated.
			if (ValidateParam(evt, "evt", outcome).result)
			{
				// nothing for now...
			}
			return outcome;
		}

		public void StartDailyEventChainCooldown(StaticEventChainRef evtChain)
		{
			// With dailyEventCooldownHours set to 24, for example, the cooldown ends 24 hours
			// after it starts; DateTimeUtcNow is read separately for each of the two fields.
			playState.durables.Add(new DailyEventCooldown {
				evtChain = evtChain.id,
				durableStarted = DateTimeUtcNow(),
				durableToBeFinished = DateTimeUtcNow() + new TimeSpan(gameCfg.dailyEventCooldownHours, 0, 0)
			});
			
		}

		public void HandleDailyEventCooldownFinished(DailyEventCooldown cooldown)
		{
			playState.pendingNotifications.Add(new DailyEventCooldownNotification { cooldownedChain = cooldown.evtChain });
			// Resetting this lets the daily race counter start again for the next run of the
			// chain.
			playState.dailyRacesCompleted = 0;
		}
		
		public void UnlockEventGroup(StaticEventGroupRef evtGroup)
		{
			// Appends to the unlocked list; FinishEvent reads GetCurrentTier before and after this
			// call to detect a tier change.
			playState.staticEventGroupsUnLocked.Add(evtGroup);
		}

		private bool IsTutorialCompleted()
		{
			// Counts as complete only in exactly the SHOP_COMPLETE state, whereas the restart
			// checks below accept any state at or beyond it.
			return playState.tutorialState == TutorialState.SHOP_COMPLETE;
		}

		void CountEventResults(EventResults results, RaceMode raceMode)
		{
			// if we lost, get out
			if (results == null || results.playerResult == null || results.playerResult.won == false)
				return;

			// different tests per race mode
			float difference = results.playerResult.finalValue - results.opponentResult.finalValue;

			switch (raceMode)
			{
				case RaceMode.Motocross:
					// The margin is negated so that a lower player value gives a positive margin.
					// Example: player 60.0, opponent 65.5 gives -5.5, negated to 5.5, which meets
					// the 5 threshold.
					difference = -difference;

					if (difference >= 5f)
					{
						ReportAchievementWithParam(AchievementType.WinNSecMore, "5", 1);
					}
					else if ((difference > 0f) && (difference <= 0.1f))
					{
						ReportAchievementWithParam(AchievementType.WinNSecLess, "0.1", 1);
					}
					break;

				case RaceMode.Freestyle:
					// Freestyle reports either a margin of 10 or more, or a margin approximately
					// equal to 0.1.
					if (difference >= 10f)
					{
						ReportAchievementWithParam(AchievementType.WinNPointsMore, "10", 1);
					}
					else if (Mathf.Approximately(difference, 0.1f))
					{
						ReportAchievementWithParam(AchievementType.WinByNPoints, "0.1", 1);
					}

					// The per-jump comparison runs only when both sides made the same number of
					// attempts. Every jump must beat the opponent's by more than 5: 30 against 24
					// passes, but 30 against 25 fails.
					if (results.playerResult.attemptValues.Count == results.opponentResult.attemptValues.Count)
					{
						bool wonAllJumps = true;
						for (int i=0; i<results.playerResult.attemptValues.Count; ++i)
						{
							float jumpDifference = results.playerResult.attemptValues[i] - results.opponentResult.attemptValues[i];
							if (jumpDifference <= 5f)
							{
								wonAllJumps = false;
								break;
							}
						}

						if (wonAllJumps)
						{
							ReportAchievementWithParam(AchievementType.WinByNPointsAdvantageOnJumps, "5", 1);
						}
					}
					break;

				case RaceMode.SpeedAndStyle:
					// Removing the player's time bonus leaves only the style part of the margin,
					// so a negative value means the player won despite a lower style score.
					difference -= results.playerResult.speedAndStyle_TimeBonus;

					if (difference > 10f)
					{
						ReportAchievementWithParam(AchievementType.WinNTotalPointsAdvantage, "10", 1);
					}

					if (difference < 0f)
					{
						ReportAchievement(AchievementType.WinDespiteLowerStyleScore, 1);
					}

					// A time bonus of zero or less is treated as the player not finishing first.
					if (results.playerResult.speedAndStyle_TimeBonus <= 0f)
					{
						ReportAchievement(AchievementType.WinDespiteSecondPlace, 1);
					}
					break;

				case RaceMode.StepUp:
					// Any margin below 5, including zero or negative values, falls to the second
					// check.
					if (difference >= 5f)
					{
						ReportAchievementWithParam(AchievementType.WinNMetersMore, "5", 1);
					}
					else if (difference <= 0.1f)
					{
						ReportAchievementWithParam(AchievementType.WinNMetersLess, "0.1", 1);
					}

					if (results.playerResult.attemptValues.Count == results.opponentResult.attemptValues.Count)
					{
						bool wonAllJumps = true;
						for (int i=0; i<results.playerResult.attemptValues.Count; ++i)
						{
							float jumpDifference = results.playerResult.attemptValues[i] - results.opponentResult.attemptValues[i];
							// Unlike the freestyle check, a per-jump margin of exactly 5 still
							// counts here.
							if (jumpDifference < 5f)
							{
								wonAllJumps = false;
								break;
							}
						}

						if (wonAllJumps)
						{
							ReportAchievementWithParam(AchievementType.WinNMetersHigher, "5", 1);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Seeds the four race modes with 0 so the indexer increments in CountEventStats never hit
		/// a missing key.
		/// </summary>
		void EnsureRaceModeMap(Dictionary<RaceMode, int> map)
		{
			if (!map.ContainsKey(RaceMode.Freestyle)) map.Add(RaceMode.Freestyle, 0);
			if (!map.ContainsKey(RaceMode.Motocross)) map.Add(RaceMode.Motocross, 0);
			if (!map.ContainsKey(RaceMode.SpeedAndStyle)) map.Add(RaceMode.SpeedAndStyle, 0);
			if (!map.ContainsKey(RaceMode.StepUp)) map.Add(RaceMode.StepUp, 0);
		}

		void EnsureRaceModeMaps()
		{
			EnsureRaceModeMap(playState.totalRacesWonByType);
			EnsureRaceModeMap(playState.totalRacesLostByType);
			EnsureRaceModeMap(playState.totalPVPRacesWonByType);
			EnsureRaceModeMap(playState.totalPVPRacesLostByType);
		}

		private void CountEventStats(StaticEventRef evt, EventSummary summary, PvMode pvMode)
		{
			EnsureRaceModeMaps();

			// The crash total is lifetime, and the achievement is reported with the running count.
			if (summary.hasCrashed)
			{
				playState.crashesCount++;

				ReportAchievement(AchievementType.CrashNTimes, playState.crashesCount);
			}

			CountEventResults(summary.eventResults, evt.rules.raceMode);
			
			// skipPlacementCounters suppresses both win and loss counting; the else branch counts
			// every outcome other than Lose as a win.
			if (summary.winLose == WinLose.Lose && !summary.skipPlacementCounters)
			{
				++playState.totalRacesLost;
				++playState.totalRacesLostByType[evt.rules.raceMode];

				if (pvMode == PvMode.PvP)
				{
					++playState.totalPVPRacesLost;
					++playState.totalPVPRacesLostByType[evt.rules.raceMode];

					ReportAchievement(AchievementType.LoseNPVPRaces, playState.totalPVPRacesLost);
					ReportAchievementWithParam(AchievementType.LoseNPVPRacesTyped, evt.rules.raceMode.ToString(), playState.totalPVPRacesLostByType[evt.rules.raceMode]);
				}
				else
				{
					// The PvE loss count is derived as total losses minus PvP losses. Example: 12
					// total and 4 PvP reports 8.
					ReportAchievement(AchievementType.LoseNRaces, playState.totalRacesLost - playState.totalPVPRacesLost);
				}

				// Freestyle losses have their own streak; non-freestyle PvP losses do not touch
				// losesAtRow.
				if (evt.rules.raceMode == RaceMode.Freestyle)
				{
					playState.freestyleLosesAtRow++;
				}
				else if (pvMode == PvMode.PvE)
				{
					playState.losesAtRow++;
				}
			}
			else if (!summary.skipPlacementCounters)
			{
				++playState.totalRacesWon;
				++playState.totalRacesWonByType[evt.rules.raceMode];

				if(pvMode == PvMode.PvP)
				{
					++playState.totalPVPRacesWon;
					++playState.totalPVPRacesWonByType[evt.rules.raceMode];

					ReportAchievement(AchievementType.WinNPVPRaces, playState.totalPVPRacesWon);
					ReportAchievementWithParam(AchievementType.WinNPVPRacesTyped, evt.rules.raceMode.ToString(), playState.totalPVPRacesWonByType[evt.rules.raceMode]);
				}
				else
				{
					// PvE wins for this mode are derived the same way: mode wins minus PvP mode
					// wins.
					int raceModePWon = playState.totalRacesWonByType[evt.rules.raceMode] - playState.totalPVPRacesWonByType[evt.rules.raceMode];
					ReportAchievementWithParam(AchievementType.WinNRacesTyped, evt.rules.raceMode.ToString(), raceModePWon);
					ReportAchievement(AchievementType.WinNPVERaces, playState.totalRacesWon - playState.totalPVPRacesWon);
				}

				// A win resets the streak for its category, including PvP wins in non-freestyle
				// modes.
				if (evt.rules.raceMode == RaceMode.Freestyle)
				{
					playState.freestyleLosesAtRow = 0;
				}
				else
				{
					playState.losesAtRow = 0;
				}

				if (evt.rules.raceMode == RaceMode.Motocross)
				{
					if (summary.playerLeadingAllRace)
					{
						ReportAchievement(AchievementType.KeepLeadThroughoutRace, 1);
					}
				}
			}

			// advice after more than 5 loses in a row
			if (playState.losesAtRow > 5 && GetOngoingMechanicAssistance(PvMode.PvE) == null)
			{
				// More than 5 means the sixth loss in a row. The advice is skipped while mechanic
				// assistance is active. Resetting the streak means the next advice needs another
				// six losses.
				playState.pendingNotifications.Add(new AdviceNotification()); // EquipRandomTrick
				playState.losesAtRow = 0;
			}

			if (summary.winLose == WinLose.Win)
			{
				// On a win, pending advice about hiring a mechanic is dropped; other advice stays.
				List<AdviceNotification> adviceNotifications = this.GetPendingNotifications<AdviceNotification>();

				for (int i = 0; i < adviceNotifications.Count; i++)
				{
					if (adviceNotifications[i].advice != Advice.Hire_Mechanic_After_Several_Loses)
						continue;

					// If win while advice, advice no longer usefull
					playState.pendingNotifications.Remove(adviceNotifications[i]);
				}
			}

			// advice after 5 freestyle loses in a row = upgrade trick
			if (summary.winLose == WinLose.Lose && evt.rules.raceMode == RaceMode.Freestyle &&
				playState.freestyleLosesAtRow >= 5)
			{
				// The freestyle threshold is at least 5, so it fires on the fifth loss, one
				// earlier than the general streak above.
				playState.pendingNotifications.Add(new AdviceNotification { advice = Advice.UpgradeTrick_After_Several_Freestyle_Loses });
				playState.freestyleLosesAtRow = 0;
			}

			// Per-type tap counts are merged into lifetime totals while this race's total is
			// summed locally.
			int totalTaps = 0;

			if (summary.tapsCount != null)
			{
				foreach (var tap in summary.tapsCount.Keys)
				{
					if (!playState.tapsCount.ContainsKey(tap))
						playState.tapsCount.Add(tap, summary.tapsCount[tap]);
					else
						playState.tapsCount[tap] = playState.tapsCount[tap] + summary.tapsCount[tap];

					totalTaps += summary.tapsCount[tap];

					if (summary.tapsCount[tap] > 0)
					{
						// Reported with the lifetime total, and only for tap types actually used
						// this race.
						ReportAchievementWithParam(AchievementType.NTapsOfType, tap.ToString(), playState.tapsCount[tap]);
					}
				}

				// all taps the same achievement
				foreach (var tap in summary.tapsCount.Keys)
				{
					// Compares against summary.totalTaps rather than the local sum; the first
					// matching type is reported, and when summary.totalTaps is 0 any type with a
					// zero count matches.
					if (summary.tapsCount[tap] == summary.totalTaps)
					{
						ReportAchievementWithParam(AchievementType.AllTapsSame, tap.ToString(), 1);
						break;
					}
				}
			}

			// A win with no tap data, or with all counts summing to zero, counts as winning
			// without taps.
			if ((summary.tapsCount == null || totalTaps == 0) && summary.winLose == WinLose.Win)
			{
				ReportAchievement(AchievementType.WinNoHands, 1);
			}


			if (summary.startTapZone == TapZone.PERFECT)
			{
				playState.perfectStartsCount ++;

				ReportAchievement(AchievementType.PerfectStartsN, playState.perfectStartsCount);
			}

			// Trick ratings are summed into lifetime per-trick totals.
			if (summary.tricksRating != null)
			{
				foreach (var trick in summary.tricksRating.Keys)
				{
					if (!playState.tricksRating.ContainsKey(trick))
						playState.tricksRating.Add(trick, summary.tricksRating[trick]);
					else
						playState.tricksRating[trick] = playState.tricksRating[trick] + summary.tricksRating[trick];
				}
			}
			
			//#Player Placement overhaul 
			if (IsTutorialCompleted() && !summary.skipPlacementCounters)
			{
				// The story and non-story success and fail counters run only after the tutorial
				// and when placement counting is not skipped.
				bool isStory = evt.parentEvtChain.isStory;

				if (summary.winLose == WinLose.Lose)
				{
					if (isStory)
						playState.totalStoryFail++;
					else
						playState.totalNotStoryFail++;
				}
				else
				{
					if (isStory)
						playState.totalStorySuccess++;
					else
						playState.totalNotStorySuccess++;
				}

				if (profile.reportPlayhaven)
				{
					// The four running totals are sent after being updated, so they include this
					// race.
					var missionEndProfile = new Services.Playhaven.MissionEndProfile
						{
							isStory = isStory,
							pvMode = pvMode,
							raceMode = evt.rules.raceMode,
							result = summary.winLose,
							totalFails = playState.totalNotStoryFail,
							totalWins = playState.totalNotStorySuccess,
							totalStoryWins = playState.totalStorySuccess,
							totalStoryFails = playState.totalStoryFail
						};

					Env.playhaven.Handle_MissionEnd(missionEndProfile);
				}
			}
		}

		//--------------------------------------------------------------------------------------------
		// Forwards
		
		public List<StoryCutsceneRef> GetEventIntroSequence(StaticEventRef evt)
		{
			// The three forwards return the event's own lists, not copies.
			return evt.storyIntro;
		}

		public List<StoryCutsceneRef> GetEventWinSequence(StaticEventRef evt)
		{
			return evt.storyWin;
		}
		
		public List<StoryCutsceneRef> GetEventLoseSequence(StaticEventRef evt)
		{
			return evt.storyLose;
		}
		
		// - - - - - - - - - - - -
		// - PVP
		// - - - - - - - - - - - -
		public bool CanRestartPVPEventInRace()
		{
			// Restarting a PvP event is never allowed, during or after the race.
			return false;
		}
		
		public bool CanRestartPVPEventPostRace()
		{
			return false;
		}
		
		// - - - - - - - - - - - -
		// - PVE
		// - - - - - - - - - - - -
		public bool CanRestartPVEEventInRace(StaticEventRef evt)
		{
			// Relies on the enum order of TutorialState: any state before SHOP_COMPLETE blocks a
			// restart, as do a missing parent chain and daily chains.
			if (playState.tutorialState < TutorialState.SHOP_COMPLETE)
				return false;

            if (evt.parentEvtChain == null)
                return false;

			if (evt.parentEvtChain.isDaily) 
				return false;
			
			return true; 
		}
		
		public bool CanRestartPVEEventPostRace(StaticEventRef evt, WinLose result)
		{
			if (playState.tutorialState < TutorialState.SHOP_COMPLETE)
				return false;

			// Unlike the in-race check, a post-race restart is also refused after a win.
			if (result == WinLose.Win) 
				return false;

			if (evt.parentEvtChain == null)
				return false;
			
			if (evt.parentEvtChain.isDaily)
				return false;
			
			return true;
		}
		
		public void RestartEventInRace(StaticEventRef evt)
		{
			// A restart costs the same resources as starting the event.
			ConsumeResources(GetResourcesRequiredToStartEvent(evt));
		}
		
		public PlayRulesValidationResult RestartEventInRaceValidation(StaticEventRef evt)
		{
			PlayRulesValidationResult outcome = new PlayRulesValidationResult();
			// These nested ifs have no braces, so the resource check runs only if the parameter
			// check passes; both restart kinds validate as StartPVE.
			if (ValidateParam(evt, "evt", outcome).result)
			if (ValidateResourcesForEvent(evt, ValidationCase.StartPVE, false, outcome).result)
			{
				// nothing for now...
			}
			return outcome;
		}
		
		public void RestartEventPostRace(StaticEventRef evt, WinLose result)
		{
			ConsumeResources(GetResourcesRequiredToStartEvent(evt));
		}
		
		public PlayRulesValidationResult RestartEventPostRaceValidation(StaticEventRef evt, WinLose winLoseResult)
		{
			PlayRulesValidationResult outcome = new PlayRulesValidationResult();
			if (ValidateParam(evt, "evt", outcome).result)
			if (ValidateResourcesForEvent(evt, ValidationCase.StartPVE, false, outcome).result)
			{
				// nothing for now...
			}
			return outcome;
		}
		
		
		//--------------------------------------------------------------------------------------------
		// Story Ref

		public StoryCharacterRef GetStoryBoss(int tier)
		{
			// The boss is the last character of the tier in reference order; Last() throws if the
			// tier has none.
			return
				reference.GetAll<StoryCharacterRef>()
				         .Where(ch => ch.tier == tier)
				         .Last();
		}

		public List<StoryCharacterRef> GetStoryMinions(int tier)
		{
			// Minions are every other character in the tier; GetStoryBoss throws first if the tier
			// is empty.
			StoryCharacterRef boss = GetStoryBoss(tier);

			return reference.GetAll<StoryCharacterRef>()
							.Where(ch => ch.tier == tier &&
										 ch != boss)
							.ToList();
		}

		// ----- INVENTORY / TRICKS  -----
		
		public List<TrickRef> GetAllTricksInStore()
		{
			// Excludes AI-only tricks and any trick whose owned grade, or first grade if unowned,
			// is Invisible.
			return reference.GetAll<TrickRef>()
			            	.Where(i => i.usedByAIOnly == false &&
										GetTrickGradePurchaseState(GetTrickCurrentOrDefaultGrade(i)) != PurchaseState.Invisible)
							.ToList();
		}
		
		public List<TrickRef> GetOwnedTricks()
		{
			// tricksOwned holds one grade per owned trick, because InstallTrickGrade replaces the
			// old grade, so this maps one-to-one to tricks.
			return playState.tricksOwned.Select(tg => tg.parentTrick).ToList();
		}
		
		public TrickGradeRef GetTrickCurrentGrade(TrickRef trick)
		{
			return playState.tricksOwned.Where(tg => tg.parentTrick == trick).FirstOrDefault();
		}

		public TrickGradeRef GetTrickCurrentOrDefaultGrade(TrickRef trick)
		{
			// Unowned tricks fall back to their first grade, which requires grades to be
			// non-empty.
			TrickGradeRef grade = playState.tricksOwned.Where(tg => tg.parentTrick == trick).FirstOrDefault();
			if (grade != null)
				return grade;

			return trick.grades[0];
		}

		public TrickRef GetTrick(TrickGradeRef trickGrade)
		{
			return trickGrade.parentTrick;
		}

		public int GetTrickRank(TrickRef trick)
		{
			TrickGradeRef grade = GetTrickCurrentGrade(trick);
			

			// Rank is 1-based, with 0 meaning not owned. Example: owning grades[2] gives rank 3.
			if (grade != null)
				return trick.grades.IndexOf(grade) + 1;
			else
				return 0;
		}
		
		public int GetTrickGradeRank(TrickGradeRef trickGrade)
		{
			return trickGrade.parentTrick.grades.IndexOf(trickGrade) + 1;
		}
		
		public TrickGradeRef GetTrickNextGrade(TrickRef trick)
		{
			TrickGradeRef grade = GetTrickCurrentGrade(trick);
			// An unowned trick's next grade is its first; a trick at its last grade has no next
			// and returns null.
			if (grade == null)
				return trick.grades[0];

			int gradeIndex = trick.grades.IndexOf(grade);
			if (gradeIndex == trick.grades.Count - 1)
				return null; // all grades unlocked

			return trick.grades[gradeIndex + 1];
		}
		
		public bool CanTrickBePurchasedForFree(TrickGradeRef trickGrade)
		{
			TrickRef trick = GetTrick(trickGrade);
			// Free only when the requirement is positive and the lifetime PvP rank reaches it.
			// Example: a requirement of 500 with rank 600 is free; a requirement of 0 is never
			// free.
			return (trick.pvpRPRequired <= playState.lifetimePvPRank &&
					trick.pvpRPRequired > 0);
		}
    
		public int GetRPLimitForTrickGrade(TrickGradeRef trickGrade)
		{
			TrickRef trick = GetTrick(trickGrade);
			return trick.pvpRPRequired;
		}
		
		public PurchaseState GetTrickGradePurchaseState(TrickGradeRef trickGrade)
		{
			// Check if it's delivering
			bool isDelivering = GetOngoingDurables<TrickGradeDelivery>().Exists(d => d.trickGrade == trickGrade.id);
			// A pending delivery takes precedence over every other state.
			if (isDelivering)
				return PurchaseState.Delivering;
			
			TrickRef trick = GetTrick(trickGrade);
			if (GetOwnedTricks().Contains(trick))
			{ 
				// trick already owned by player (at least another grade)
				int gradeRank = GetTrickGradeRank(trickGrade);
				// Example: owning rank 2, grades of rank 1 or 2 are Purchased, rank 3 is
				// Available, and rank 4 or higher is Locked.
				int currentGradeRank = GetTrickGradeRank(GetTrickCurrentGrade(trick));
				if (gradeRank <= currentGradeRank) // if it's <= player's current grade rank -> it's already purchased
					return PurchaseState.Purchased;
				else if (gradeRank == currentGradeRank + 1) // if it's current grade rank + 1 -> it's unlocked to purchase
					return PurchaseState.Available;
				else if (gradeRank > currentGradeRank + 1) // if it's > current grade rank + 1 -> it's still locked
					return PurchaseState.Locked;
			}

			// trick not owned at all?
			if (trickGrade.inStore)
			{	// is in store?
				// Only unowned tricks reach here; a tier at or below the player's current tier can
				// be bought, free, or locked by the RP requirement.
				if (trick.tier <= GetCurrentTier()) // is it availabe? checks current tier vs trick tier.
				{
					if (CanTrickBePurchasedForFree(trickGrade))
						return PurchaseState.AvailableForFree;
					
					if (trick.pvpRPRequired > 0)
						return PurchaseState.LockedByRPLimit;

					return PurchaseState.Available;
				}
				else // if (trick.tier > GetCurrentTier())
				{
					// Above the player's tier, an unmet RP requirement is shown in preference to
					// the plain tier lock.
					if (!CanTrickBePurchasedForFree(trickGrade) && trick.pvpRPRequired > 0)
						return PurchaseState.LockedByRPLimit;

					return PurchaseState.Locked;
				}
			}
			
			// Grades not in the store are invisible unless owned or being delivered.
			return PurchaseState.Invisible; // was is not in store (inStore == false)
		}
		
		public void PurchaseTrickGrade(TrickGradeRef trickGrade, Purchase purchase)
		{
			switch (purchase)
			{
				case Purchase.InstantByHC:
					// Sink HC
					SinkCurrency(trickGrade, ItemCategory.trick, CurrencyType.HC, trickGrade.get_price_HC());

					// Install new Trick
					InstallTrickGrade(trickGrade);

					break;
				// With an SC purchase, a delivery time of zero installs at once; otherwise a timed
				// durable is started and installation happens when it finishes.
				case Purchase.DurableBySC:
					// Sink SC
					SinkCurrency(trickGrade, ItemCategory.trick, CurrencyType.SC, trickGrade.get_price_SC());

					// Install new Trick
					if (trickGrade.deliveryTime_Mins == 0)
						InstallTrickGrade(trickGrade);
					else
						StartTrickGradeDelivering(trickGrade);

					break;
				case Purchase.FreeByRPLimit:
					// No price
					
					// Install new Trick
					InstallTrickGrade(trickGrade);
					break;

				default:
					// Any other purchase kind throws after nothing has been charged.
					throw new Exception("unhandled enum state");
			}
		}
		
		public PlayRulesValidationResult PurchaseTrickGradeValidation(TrickGradeRef trickGrade, Purchase purchase)
		{
			PlayRulesValidationResult outcome = new PlayRulesValidationResult();
			if (ValidateParam(trickGrade, "trickGrade", outcome).result)
			if (ValidatePurchase(purchase, trickGrade, outcome).result)
			if (ValidateTrickGrade(trickGrade, ValidationCase.Purchase, outcome).result)
			{
				// nothing for now...
			}
			return outcome;
		}
		
		public void StartTrickGradeDelivering(TrickGradeRef trickGrade)
		{
			// Example: a deliveryTime_Mins of 90 gives a TimeSpan of 1 hour 30 minutes.
			playState.durables.Add(new TrickGradeDelivery {
				durableStarted = DateTimeUtcNow(),
				durableToBeFinished = DateTimeUtcNow() + new TimeSpan(0, trickGrade.deliveryTime_Mins, 0),
				trickGrade = trickGrade.id
			});
        }
        
		public TrickGradeDelivery GetTrickGradeDeliveryState(TrickGradeRef trickGrade)
		{
			// First() throws if no delivery is pending for this grade, so it fits only grades in
			// the Delivering state.
			return this.GetOngoingDurables<TrickGradeDelivery>().First(d => d.trickGrade == trickGrade.id);
		}
		
		public void HandleTrickGradeDelivering(TrickGradeDelivery trickGradeDelivery)
		{
			// Installs the grade and queues a notification; the durable itself is not removed in
			// this method.
			InstallTrickGrade(trickGradeDelivery.TrickGrade(reference));
	
			playState.pendingNotifications.Add(new TrickGradeDeliveryNotification { deliveredTrickGrade = trickGradeDelivery.trickGrade });
		}
		
		public void ForceTrickGradeDelivering(TrickGradeDelivery trickGradeDelivery)
		{
			TrickGradeRef trickGrade = trickGradeDelivery.TrickGrade(reference);
			// Speeding up costs deliveryPrice_HC. The durable is removed before installing, so the
			// grade no longer reads as Delivering.
			SinkCurrency(trickGrade, ItemCategory.speedup, CurrencyType.HC, trickGrade.deliveryPrice_HC);

			// Remove delivery
			playState.durables.Remove(trickGradeDelivery);

			// Install new Trick
			InstallTrickGrade(trickGradeDelivery.TrickGrade(reference));
		}
		
		public PlayRulesValidationResult ForceTrickGradeDeliveringValidation(TrickGradeDelivery trickGradeDelivery)
		{
			PlayRulesValidationResult outcome = new PlayRulesValidationResult();
			if (ValidateParam(trickGradeDelivery, "trickGradeDelivery", outcome).result)
			{
				// The delivery stores only an id, so the grade is looked up first; the ref, grade
				// and force checks then run in sequence.
				var trickGrade = reference.Find<TrickGradeRef>(trickGradeDelivery.trickGrade);
				if (ValidateRef(trickGrade, "TrickGradeRef", trickGradeDelivery.trickGrade, outcome).result)
				if (ValidateTrickGrade(trickGrade, ValidationCase.Delivery, outcome).result)
				if (ValidateForce(trickGrade, outcome).result)
				{
					// nothing for now...
				}
			}			
			return outcome;
		}
		
		public void InstallTrickGrade(TrickGradeRef trickGrade)
		{
			TrickRef trick = GetTrick(trickGrade);

			if (GetOwnedTricks().Contains(trick))
			{ 
				// already owned, upgrade to next grade (remove old one)
				if (trick.grades.Last() == trickGrade)
				{
					// UpgradeTrickFull fires only when an owned trick is upgraded to its last
					// grade, not when a first purchase happens to be the last grade.
					ReportAchievement( AchievementType.UpgradeTrickFull, 1);
				}

				// The old grade is replaced rather than kept, preserving one grade per trick in
				// tricksOwned.
				playState.tricksOwned.Remove(GetTrickCurrentGrade(trick));
				playState.tricksOwned.Add(trickGrade);
			}
			else
			{ 
				// not owned yet, new trick bought
				playState.tricksOwned.Add(trickGrade);
			}
			
			ReportAchievement( AchievementType.LearnTrick, 1);

			int countTiers = 0;
			// Counts how many of tiers 1 through 5 contain at least one owned trick.
			for (int i = 1; i <= 5; i++)
			{
				var first = playState.tricksOwned.Find(t => GetTrick(t).tier == i);
				if (first != null)
					countTiers++;
			}
			ReportAchievement( AchievementType.LearnEachTierTrick, countTiers);


			// Counts owned tricks in the same tier as the one just installed.
			int countInTier = playState.tricksOwned.FindAll(t => GetTrick(t).tier == trick.tier).Count();


			ReportAchievementWithParam( AchievementType.LearnAllTricksInTier, trick.tier.ToString(), countInTier);

			GrantXP(trickGrade.grantXp);
			
			// Ratings are recalculated after every ownership change.
			UpdatePVPRaitings();
		}
		
		public TrickSlot GetTrickSlot(TrickRef trick)
		{
			// A trick that is in no slot falls back to Slot1, so DeEquipTrick on such a trick
			// empties Slot1.
			foreach(var slot in playState.tricksEquipped.Keys)
			{
				if (playState.tricksEquipped[slot] == trick)
					return slot;
			}
			return TrickSlot.Slot1;
		}

		public void EquipTrick(TrickRef trick, TrickSlot slot)
		{
			// Overwrites whatever was in the slot, then recalculates ratings.
			playState.tricksEquipped[slot] = trick;
			
			UpdatePVPRaitings();
		}
		
		public PlayRulesValidationResult EquipTrickValidation(TrickRef trick, TrickSlot slot)
		{
			PlayRulesValidationResult outcome = new PlayRulesValidationResult();
			if (ValidateParam(trick, "trick", outcome).result)
			if (ValidateTrick(trick, ValidationCase.Own, outcome).result)
			{
				// nothing for now...
			}
			return outcome;
		}
		
		public void DeEquipTrickAt(TrickSlot slot)
		{
			// The slot key is kept with a null value; GetEquippedTricks skips nulls.
			playState.tricksEquipped[slot] = null;
			
			UpdatePVPRaitings();
		}
		
		public void DeEquipTrick(TrickRef trick)
		{
			DeEquipTrickAt(GetTrickSlot(trick));
		}
		
		public PlayRulesValidationResult DeEquipTrickValidation(TrickRef trick)
		{
			PlayRulesValidationResult outcome = new PlayRulesValidationResult();
			if (ValidateParam(trick, "trick", outcome).result)
			if (ValidateTrick(trick, ValidationCase.Own, outcome).result)
			{
				// nothing for now...
			}
			return outcome;
		}
		
		public TrickRef GetTrickAtSlot(TrickSlot slot)
		{
			// Returns null both for a missing slot key and for an emptied slot.
			if (playState.tricksEquipped.ContainsKey(slot))
				return playState.tricksEquipped[slot];
			else
				return null;
		}
		
		public SortedDictionary<TrickSlot, TrickRef> GetEquippedTricksBySlots()
		{
			// Returns playState's dictionary itself, sorted by slot, so changes made through it
			// affect saved state.
			return playState.tricksEquipped;
		}
		
		public List<TrickRef> GetEquippedTricks()
		{
			List<TrickRef> equipped = new List<TrickRef>();
			foreach(var slot in playState.tricksEquipped.Keys)
			{
				if (playState.tricksEquipped[slot] != null)
					equipped.Add(playState.tricksEquipped[slot]);
			}
			return equipped;
		}
		
		public List<TrickGradeRef> GetEquippedTricksGrades()
		{
			// An equipped trick with no owned grade maps to null.
			return GetEquippedTricks().Select(t => GetTrickCurrentGrade(t)).ToList();
		}

		public bool IsTrickEquipable(TrickRef trick)
		{
			// Equipable only when the trick's tier is at or below the player's current tier.
			return trick.tier <= GetCurrentTier();
		}
	}
}
