/*
 * Applies the player's progression rules to the shared play state: XP and level-ups, lifetime and
 * ranked PvP points, win-streak tiers and their rank-point buffs, mechanic assistances, cheats,
 * and the item inventory with its timed deliveries and socket buffs. Most changes are stored as
 * entries in `playState.durables` (timed or counted effects) or as notifications queued in
 * `playState.pendingNotifications`. A ranked PvP race runs in a fixed order: `FindRankedPVPEvent`
 * or `SetupRankedPVPEventOnClient` stores the race brief, `StartRankedPVPEvent` pays its
 * resources, and `FinishRankedPVPEvent` reads the brief, settles points and streaks, then clears
 * it. Config tables come from `reference` and tuning values from `gameCfg`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    public partial class PlayRules : IPlayInfo
    {
		/// <summary>
		/// Set only just before `GrantXP` calls itself, so the recursive call does not apply
		/// `grant_xp_coeff` a second time; `GrantXP` clears it on every call.
		/// </summary>
		bool xpAlreadyScaled = false;

		/// <summary>
		/// Applies the XP coefficient, adds the XP and advances at most one level per call; any
		/// extra levels are handled by calling itself again. Example: level 3 with 50 XP, level 4
		/// needing 100, and a raw grant of 30 with a coefficient of 2 gives 60 XP, so the total of
		/// 110 becomes level 4 with 10 XP left over.
		/// </summary>
		public void GrantXP(int xp)
		{
			if( xpAlreadyScaled == false )
				xp = Mathf.RoundToInt(xp * gameCfg.grant_xp_coeff);
			// The flag is cleared before the early return below, so a skipped grant cannot leave
			// it set for the next call.
			xpAlreadyScaled = false;

			if( (flags.ignoreXpGrant == true) || (xp == 0) )
				return;

			var lvls = reference.GetAll<LevelRef>();

			// At the top configured level, `FindLevelRef` returns the highest entry, so that
			// entry's `xpRequired` keeps acting as the threshold.
			LevelRef nextLevel = FindLevelRef(playState.level+1);

			playState.xp += xp;
			if(playState.xp >= nextLevel.xpRequired)
			{
				// level up
				playState.level++;
				// Carries over the XP above the threshold instead of resetting to zero.
				playState.xp -= nextLevel.xpRequired;

				// hard currency reward for level up
				AcquireCurrency(CurrencyType.HC, nextLevel.reward_HC, CurrencySource.GAME);

				// level up notification
				playState.pendingNotifications.Add(new LevelUpNotification() { newLevel=playState.level, reward_HC=nextLevel.reward_HC });

				// analytics
				if( profile.trackAnalytics == true )
				{
					Env.kontagent.PROG__LEVEL_UP(playState.level);
				}

				// all missing resources are auto refilled on level up
				GrantResources(GetResourcesCaps());

				//because current assets can have enough xp for several levels up we are making recalculation here
				var newNextLevel = FindLevelRef(playState.level+1);
				// To settle a further level, XP is set to one below the next threshold and the
				// rest is granted again. The total is unchanged: with 12 XP and a threshold of 5,
				// XP becomes 4 and 8 is granted, which gives 12 and another level-up. The
				// recursion ends once the XP left is below the next threshold.
				if (playState.xp >= newNextLevel.xpRequired)
				{
					var savedXp = playState.xp;
					playState.xp = newNextLevel.xpRequired - 1;
					//recursion
					xpAlreadyScaled = true;
					GrantXP(savedXp - playState.xp);
				}
			}
			//for XP grants the leaderboards sync is always required
			playState.pendingNotifications.Add(new GCLeaderboardsUpdateNotification());
		}

		/// <summary>
		/// Looks up the `LevelRef` with exactly this `level`. If none exists, it returns the entry
		/// with the highest positive level. It returns null only when no entry with a positive
		/// level exists.
		/// </summary>
		LevelRef FindLevelRef(int level)
		{
			List<LevelRef> lvls = reference.GetAll<LevelRef>();
			//find proper element for >this< level requirements
			LevelRef nextLevel = lvls.FirstOrDefault( (lvl) => lvl.level == level );

			//if we are on the max level which has no reference to next level we need to calculate next level manually
			if (nextLevel==null )
			{
				var maxLevel = 0;
				//search for max level element
				foreach(var lvl in lvls)
				{
					if(lvl.level>maxLevel)
					{
						maxLevel=lvl.level;
						nextLevel=lvl;
					}
				}
			}
			return nextLevel;
		}
	
		/// <summary>
		/// Adds lifetime rank points and queues a trick-unlock notification for each trick whose
		/// `pvpRPRequired` falls in the range (previous total, new total]. Example: going from 90
		/// to 110 unlocks a trick needing 100 but not one needing 90, so each threshold fires once
		/// over successive gains. Zero or negative amounts do nothing and queue nothing.
		/// </summary>
		void GainLifetimeRP(int amount)
		{
			if(amount <= 0)	return;
			int prev_lifeTimePvP = playState.lifetimePvPRank;
			playState.lifetimePvPRank += amount;

			//see if it's time to unlock some trick
			foreach(TrickRef trick in reference.GetAll<TrickRef>() )
			{
				if(trick.pvpRPRequired > prev_lifeTimePvP && trick.pvpRPRequired <= playState.lifetimePvPRank)
				{
					// unlock the trick
					playState.pendingNotifications.Add(new TrickUnlockedByRPNotification() { unlockedTrickId=trick.id });
				}
			}
			playState.pendingNotifications.Add(new GCLeaderboardsUpdateNotification());
		}

		public int GetCurrentLevel()
		{
			return playState.level;
		}

		public int GetCurrentXP()
		{
			return playState.xp;
		}

		/// <summary>
		/// Uses the same max-level fallback as `GrantXP`, so at the top level this returns the top
		/// entry's requirement.
		/// </summary>
		public int GetXPRequiredToNextLevel()
		{
			return FindLevelRef(playState.level+1).xpRequired;
		}

		public int GetLifetimeRP()
		{
			return playState.lifetimePvPRank;
		}

		/// <summary>
		/// The vehicle tier is clamped to 1..5 and used as a 1-based index, so tier 0 reads
		/// `tierSetups[0]` and tier 7 reads `tierSetups[4]`; `tierSetups` needs at least five
		/// entries.
		/// </summary>
		public TierSetupRef GetCurrentTierSetup()
		{
			int tier = GetSelectedVehicle().vehicle.tier;
			tier = Mathf.Clamp(tier, 1, 5);
			return gameCfg.tierSetups[tier-1];
		}

		/// <returns>PvP score for the winner</returns>
		public int GetCurrentPvPRankWin()
		{
			// A win adds three parts: the tier bonus, the base value from the config, and the
			// selected vehicle's rank bonus. A loss uses only the first two.
			return GetCurrentTierSetup().pvpRankPerWinBonus + gameCfg.pvpRankPerWin + GetSelectedVehicle().vehicle.get_grant_rankBonus();
		}

		/// <returns>PvP score for the looser</returns>
		public int GetCurrentPvPRankLose()
		{
			return GetCurrentTierSetup().pvpRankPerLoseBonus + gameCfg.pvpRankPerLose;
		}

		public int GetRankedPVPWinStreaksCount()
		{
			return playState.rankedPVPWinStreaks;
		}

		/// <summary>
		/// Picks the first tier whose inclusive range `winsFrom`..`winsTo` contains the current
		/// streak. A streak outside every range falls back to the last tier in the list, so the
		/// list must not be empty.
		/// </summary>
		public WinStreakTierRef GetRankedPVPCurrentWinStreakTier()
		{
			var wsTiers = reference.GetAll<WinStreakTierRef>();

			WinStreakTierRef wstr = wsTiers.Where( (wst) => wst.winsFrom <= playState.rankedPVPWinStreaks && wst.winsTo >= playState.rankedPVPWinStreaks ).FirstOrDefault();
			if( wstr == null )
				wstr = wsTiers[wsTiers.Count-1]; // the last win streak tier rules there are no longer

			return wstr;
		}

		/// <param name="raceResult">win or lose</param>
		public int GetRankedPVPBaseRankReward(WinLose raceResult)
        {
			return (raceResult == WinLose.Win) ? gameCfg.pvpRankPerWin : gameCfg.pvpRankPerLose;
        }

		public int GetRankedPVPWinsToNextWinStreakTier()
		{
			var wstr = GetRankedPVPCurrentWinStreakTier();
			
			// The `+ 1` moves the streak one past the current tier's upper bound. Example: with a
			// tier covering 3..5 and a streak of 4, this returns 2.
			return wstr.winsTo - playState.rankedPVPWinStreaks + 1;
		}

		#region private

		/// <param name="prize">win streak tier notification whose prize is granted</param>
		void GrantWinStreakTierPrize(WinStreakAchieveNotification prize)
		{
			// The tier is resolved from the notification's stored id. A tier with no prize grants
			// nothing here.
			WinStreakTierRef wstr = prize.WinStreakTier(reference);

			//though there may be no reward for the next tier while there is a wins buff coeff is changed
			if( wstr.prize != null )
			{
				GrantPrize(wstr.prize, DateTimeUtcNow());
			}
		}

		/// <summary>
		/// If several buffs are ongoing, only the first found is used.
		/// </summary>
		public RankPointsBuff GetOngoingRankPointsBuff()
		{
			List<RankPointsBuff> sboosts = GetOngoingDurables<RankPointsBuff>();
			return sboosts.FirstOrDefault();
		}

		void HandleRankPointsBuffOuttime(RankPointsBuff buff)
		{
		}


		#endregion // private

		#region ranked PVP

		//events with supportPvp == true are services which are used to setup pvp event

		public RankedPVPEventState FindRankedPVPEvent(string opponentUserId, RaceMode raceMode, PlayState oppPlayState)
		{
			// Picks a random matching race and stores it, together with the opponent's rating for
			// that mode, as the current brief that `FinishRankedPVPEvent` later reads.
			StaticEventRef evt = GetMatchingRankedPVPRace(raceMode);
			playState.rankedPVPEvent = new RankedPVPEventState() {
				staticEvent = evt,
				opponentUserId = opponentUserId,
				opponentPvpRaiting = GetPvPRaitingForRaceMode(evt.rules.raceMode, oppPlayState)
			};
			return playState.rankedPVPEvent;
		}

		/// <summary>
		/// Does the same as `FindRankedPVPEvent`, but uses an event chosen elsewhere instead of
		/// picking one at random.
		/// </summary>
		public void SetupRankedPVPEventOnClient(StaticEventRef evt, PlayState oppPlayState, string oppUserId)
        {
			playState.rankedPVPEvent = new RankedPVPEventState()
			{
				staticEvent = evt,
				opponentUserId = oppUserId,
				opponentPvpRaiting = GetPvPRaitingForRaceMode(evt.rules.raceMode, oppPlayState)
			};
		}

		/// <summary>
		/// Maps each race mode to the matching stored rating field. Any mode not listed throws.
		/// </summary>
		int GetPvPRaitingForRaceMode(RaceMode raceMode, PlayState state)
        {
            switch (raceMode)
            {
				case RaceMode.Motocross: return state.pvpRaiting_Motocross;
				case RaceMode.SpeedAndStyle: return state.pvpRaiting_SpeedAndStyle;
				case RaceMode.StepUp: return state.pvpRaiting_StepUp;
				case RaceMode.Freestyle: return state.pvpRaiting_FreeStyle;
				default:
					throw new Exception("Unhandled state");
            }
        }

		/// <summary>
		/// Matches on PvP support, race mode, and the parent chain's tier equal to
		/// `cached_selectedVehicleTier`. `Random.Range` with integer arguments excludes the upper
		/// bound, so every match can be picked with equal chance. Throws when nothing matches.
		/// </summary>
		public StaticEventRef GetMatchingRankedPVPRace(RaceMode raceMode)
		{
			List <StaticEventRef> matchingRaces = reference.GetAll<StaticEventRef>()
				.Where(evt => evt.supportPvp && evt.rules.raceMode == raceMode && evt.parentEvtChain.tier == playState.cached_selectedVehicleTier).ToList();
			
			if(matchingRaces.Count == 0)
				throw new Exception("Can't find matching PVP event configuration for raceMode=" + raceMode);
			
			StaticEventRef raceToPlay = matchingRaces[UnityEngine.Random.Range(0,matchingRaces.Count)];
			return raceToPlay;
		}

		/// <param name="boosted">how the event run should be boosted</param>
		public void StartRankedPVPEvent(bool boosted)
		{
			// Resources are consumed before the optional boost is assigned. A boosted start needs
			// a PvP, race-counted assistance lasting one race; `First` throws if the config has
			// none.
			ConsumeResources( GetResourcesRequiredToStartPVPEvent(null, boosted) );
			if( boosted == true )
			{
				MechanicAssistanceRef mref = reference.GetAll<MechanicAssistanceRef>().First( m => m.pvMode == PvMode.PvP && m.durationType == DurationType.Races && m.durationValue == 1 );
				// Replaces any PvP assistance already running, through `AssignMechanicAssistance`.
				AssignMechanicAssistance(mref, PvMode.PvP);
			}
		}

		public PlayRulesValidationResult StartRankedPVPEventValidation(bool boosted)
        {
			PlayRulesValidationResult validation = new PlayRulesValidationResult();

			// Only the resource check is applied; its outcome is recorded in `validation`.
			if (ValidateResourcesForEvent(null, ValidationCase.StartPVP, boosted, validation).result)
			{
				
			}
			return validation;
        }

		/// <param name="summary">PVP event run race metrics summary</param>
		public void FinishRankedPVPEvent(EventSummary summary)
		{
			// Needs `playState.rankedPVPEvent` to have been set by `FindRankedPVPEvent` or
			// `SetupRankedPVPEventOnClient`; it is cleared at the end of this method.
			CountEventStats(playState.rankedPVPEvent.staticEvent, summary, PvMode.PvP);

			// Counts this race toward the PvP count-based assistance, which ends after
			// `countToBeFinished` races.
			MechanicCountAssistance oma = GetOngoingMechanicCountAssistance(PvMode.PvP);
			if( oma != null )
			{
				oma.countCurrent++;
			}

			int rp_diff;
			if(summary.winLose == WinLose.Win)
				rp_diff = GetCurrentPvPRankWin();
			else
				rp_diff = GetCurrentPvPRankLose();

			RankPointsBuff rbuff = GetOngoingRankPointsBuff();
			if( rbuff != null )
			{
				// The buff in effect before this race scales this race's points. Example: 20
				// points with `bonusRatio` 0.25 adds 5, for 25. The buff is replaced further down
				// only after this.
				rp_diff += Mathf.RoundToInt( rp_diff*rbuff.bonusRatio );
			}
			// The same amount goes to both the ranked total and the lifetime total; the lifetime
			// total ignores zero or negative amounts.
			playState.pvpRank += rp_diff;

			GainLifetimeRP(rp_diff);
			
			// memorize the current win streak tier
			WinStreakTierRef prevWSTier = GetRankedPVPCurrentWinStreakTier();

			// process the ranked PVP win streaks
			switch( summary.winLose )
			{
				case WinLose.Win:
				{
					// continue wins
					playState.rankedPVPWinStreaks++;

					// analytics
					if( profile.trackAnalytics == true )
					{
						// Reports the streak as it was before this win's increment.
						Env.kontagent.PROG__WINSTREAK_UP(playState.rankedPVPWinStreaks-1);
					}
				}
				break;

				case WinLose.Lose:
				{
					if( profile.trackAnalytics == true )
					{
						if(playState.rankedPVPWinStreaks > 0)
						{
							Env.kontagent.PROG__WINSTREAK_ENDS();
						}
					}

					if( profile.reportPlayhaven == true)
					{
						// Reports the tier held before this loss, which was captured before the
						// streak is reset below.
						Env.playhaven.Handle_WinstreakEnd(prevWSTier.wsTier);
					}

					playState.rankedPVPWinStreaks = 0; // reset the win streak
				}
				break;
			}

			// see what the tier is now
			WinStreakTierRef newWSTier = GetRankedPVPCurrentWinStreakTier();
			// On a tier rise, every rank-points buff is dropped, and a new one is added only for a
			// win. It lasts `rankBonusBuffTimeMins` and uses the new tier's `rankBonus`.
			if( newWSTier.wsTier > prevWSTier.wsTier ) // the player has earned the win streak bonus
			{
				ReportAchievementWithParam(AchievementType.WinStreakTierN, newWSTier.wsTier.ToString(), 1);

				playState.pendingNotifications.Add(new WinStreakAchieveNotification() { winStreakTier = newWSTier.id });

				// consume old buff
				playState.durables.RemoveAll(d => d is RankPointsBuff);

				// grant new buff
				if(summary.winLose == WinLose.Win) // do not maintain the buff by losing
					playState.durables.Add( new RankPointsBuff(){ durableStarted = DateTimeUtcNow(), durableToBeFinished = DateTimeUtcNow() + new TimeSpan(0,gameCfg.rankBonusBuffTimeMins,0), bonusRatio=newWSTier.rankBonus } );
			}
			else if( summary.winLose == WinLose.Lose ) // looser also lose the rank points boost
			{
				// A loss without a tier rise still removes any running rank-points buff.
				playState.durables.RemoveAll(d => d is RankPointsBuff);
			}

			// Compares the tier number with the tier count, so the reset happens when the tier
			// numbered equal to the number of tiers is reached.
			if(newWSTier.wsTier == GetMaxWinstreaksCount()) //resetting winstreaks when we reach maximal wintstreak to prevent granting buff again after playhaven's BR dropping
			{
				playState.rankedPVPWinStreaks=0;
			}

			playState.pvpRacesPlayed++;

			// Clears the brief so the next race needs a fresh setup.
			playState.rankedPVPEvent = null; // consume the PVP race brief

			//increase count for IAP purchaise buffs which are counted in PVP races
			IAPPurchaseBuff iapBuff = GetOngoingDurables<IAPPurchaseBuff>().FirstOrDefault();
			if( iapBuff != null )
			{
				iapBuff.countCurrent++;
			}
		}

		/// <summary>
		/// Recomputes the stored per-mode ratings from the selected vehicle's rating and the
		/// equipped tricks' average grade. Motocross and StepUp use the rounded vehicle rating,
		/// FreeStyle uses the scaled trick grade, and SpeedAndStyle blends the two. Example: with a
		/// vehicle rating of 80, a trick grade of 50, and coefficients of 0.6 and 0.4,
		/// SpeedAndStyle is 48 + 20 = 68.
		/// </summary>
		void UpdatePVPRaitings()
        {
			// calculate the tricks grade
			int tricksGrade = GetAvgTrickScore(GetEquippedTricksGrades(), StatsContext.UI);
			// calculate final bike rating
			float preciseBikeRating = GetVehicleStats(GetSelectedVehicle(), StatsContext.UI).Rating;
			int veh_rating = Mathf.RoundToInt(preciseBikeRating);

			playState.pvpRaiting_Motocross = veh_rating;
			playState.pvpRaiting_FreeStyle = Mathf.RoundToInt(tricksGrade * gameCfg.pvp_ratingFormula_frees_trickScoreCoeff);
			playState.pvpRaiting_SpeedAndStyle = Mathf.RoundToInt(gameCfg.pvp_ratingFormula_speeds_bikeRatingCoeff * veh_rating + tricksGrade * gameCfg.pvp_ratingFormula_speeds_trickScoreCoeff);
			playState.pvpRaiting_StepUp = veh_rating;
		}

		/// <summary>
		/// Counts the configured tiers; `FinishRankedPVPEvent` compares this count with the tier
		/// number.
		/// </summary>
		int GetMaxWinstreaksCount()
        {
			return reference.GetAll<WinStreakTierRef>().Count;
        }

		public PlayRulesValidationResult FinishRankedPVPEventValidation(EventSummary summary)
		{
			PlayRulesValidationResult validation = new PlayRulesValidationResult();

			return validation;
		}

		#endregion

		#region Mechanic assistance

		public List<MechanicAssistanceRef> GetAllMechanicAssistances(PvMode pvMode)
		{
			return reference.GetAll<MechanicAssistanceRef>().Where( m=>m.pvMode == pvMode ).ToList();
		}

		/// <summary>
		///  There can be only one mechanic assistance ongoing per game mode.
		/// </summary>
		/// <param name="mechanic">Mechanic to apply</param>
		public void PurchaseMechanicAssistance(MechanicAssistanceRef mechanic)
		{
			// Pays the HC price before assigning, so the new assistance replaces any one already
			// running for the same mode.
			SinkCurrency(mechanic, ItemCategory.mechanic, CurrencyType.HC, mechanic.get_price_HC());
			AssignMechanicAssistance(mechanic, mechanic.pvMode);			
		}

		public PlayRulesValidationResult PurchaseMechanicAssistanceValidation(MechanicAssistanceRef mechanic)
        {
			PlayRulesValidationResult validation = new PlayRulesValidationResult();

			if (ValidateParam(mechanic, "mechanic", validation).result)
			{
				// Checks the HC amount from `GetPurchaseItemCost` for an instant purchase, only
				// after the parameter check passes.
				if (ValidateHardCurrency(GetPurchaseItemCost(mechanic, Purchase.InstantByHC).HC, validation).result)
				{

				}
			}
			return validation;
        }

		/// <summary>
		/// Removes both kinds of assistance for the mode before adding the new one, which keeps at
		/// most one per mode. A missing assistance yields null, and removing null from the list
		/// changes nothing.
		/// </summary>
		void AssignMechanicAssistance(MechanicAssistanceRef mechanic, PvMode pvMode)
        {	
			//  remove current per game mode assistance if exist
			playState.durables.Remove(GetOngoingMechanicCountAssistance(pvMode));
			playState.durables.Remove(GetOngoingMechanicTimeAssistance(pvMode));

			switch( mechanic.durationType )
			{
				case DurationType.TimeMins:
					// A time-based assistance ends `durationValue` minutes from now.
					playState.durables.Add( new MechanicTimeAssistance(){ durableStarted = DateTimeUtcNow(), durableToBeFinished = DateTimeUtcNow() + new TimeSpan(0,mechanic.durationValue,0), mechanic=mechanic.id, pvMode=mechanic.pvMode } );
				break;

				case DurationType.Races:
					// A race-based assistance ends after `durationValue` races;
					// `FinishRankedPVPEvent` increments its count.
					playState.durables.Add( new MechanicCountAssistance(){ countToBeFinished=mechanic.durationValue, mechanic=mechanic.id, pvMode=mechanic.pvMode } );
				break;

				default:
					throw new Exception("Unhandled state");
			}
        }
		
		/// <summary>
		/// When both kinds exist for the mode, the time-based one is reported.
		/// </summary>
		public MechanicAssistanceRef GetOngoingMechanicAssistance(PvMode pvMode)
		{
			MechanicTimeAssistance mta = GetOngoingMechanicTimeAssistance(pvMode);
			if( mta != null )
				return mta.Mechanic(reference);

			MechanicCountAssistance mca = GetOngoingMechanicCountAssistance(pvMode);
			if( mca != null )
				return mca.Mechanic(reference);

			return null;
		}

		public MechanicCountAssistance GetOngoingMechanicCountAssistance(PvMode pvMode)
		{
			List<MechanicCountAssistance> mas = GetOngoingDurables<MechanicCountAssistance>();
			return mas.FirstOrDefault( m => m.pvMode == pvMode );
		}

		public MechanicTimeAssistance GetOngoingMechanicTimeAssistance(PvMode pvMode)
		{
			List<MechanicTimeAssistance> mas = GetOngoingDurables<MechanicTimeAssistance>();
			return mas.FirstOrDefault( m => m.pvMode == pvMode );
		}
		
		public void HandleMechanicAssistanceFinished(Durable assistance)
		{
			//	Do nothing for now
		}

		#endregion // Mechanic assistance

		#region Cheat

		/// <summary>
		///		By passing conditions neceserry for the normal gameplay!
		/// </summary>
		/// <param name="cheat">what to cheat</param>
		public void Cheat(Cheat cheat)
		{
			// A reset request returns at once and ignores every other field of the cheat.
			if(cheat.resetUser == true)
			{
				return;
			}

			if( cheat.addXP > 0 )
			{
				GrantXP(cheat.addXP);
			}

			// Currency totals are clamped to 0..`Int32.MaxValue`, so a negative amount can bring a
			// balance down to zero but not below it.
			playState.hardCurrencyOwned = Mathf.Clamp( playState.hardCurrencyOwned + cheat.addHC, 0, Int32.MaxValue);
			playState.softCurrencyOwned = Mathf.Clamp( playState.softCurrencyOwned + cheat.addSC, 0, Int32.MaxValue);
			// Rank points are added without clamping. A negative amount lowers `pvpRank`, but
			// `GainLifetimeRP` ignores it, so the lifetime total is unchanged.
			playState.pvpRank           +=                                                      cheat.addRP;

			GainLifetimeRP(cheat.addRP);

			if( !String.IsNullOrEmpty(cheat.buyIAP) )
			{
                PurchaseIAP(reference.Get<IAPRef>(cheat.buyIAP));
			}

			if(cheat.addLevel != 0)
			{
				// Jumping levels sets XP to zero and skips level-up rewards and notifications,
				// because `GrantXP` is not used.
				playState.level = Mathf.Clamp( playState.level + cheat.addLevel, 0, Int32.MaxValue);
				playState.xp = 0;
			}

			// Runs every time; with both spend amounts at zero, resources are consumed by zero
			// amounts.
			ConsumeResources( new Resource(){ pveEnergy = cheat.spendPVEEnergy, pvpEnergy = cheat.spendPVPEnergy } );

			if( !String.IsNullOrEmpty(cheat.finishPVEEvent) )
			{
				FinishEvent(reference.Get<StaticEventRef>(cheat.finishPVEEvent), new EventSummary());
			}

			// Completes only chains in the tier's group that are not complete yet and have a
			// story.
			if( cheat.completeTier > 0)
            {
				var group = GetEventGroupForTier(cheat.completeTier);
				foreach (var chain in group.chains)
                {

					if (!IsEventChainComplete(chain) && IsEventChainHasStory(chain))
					{
						CompleteEventChain(chain);
					}
                }
			}

			if ( cheat.completeTutorial == true )
			{
				Env.play.tutorial.tutorialDisabled = true;
				SaveTutorialState(TutorialState.SHOP_CONGRATULATIONS);

				// Makes sure this vehicle is owned and selected, and only then calls
				// `RemoveDefaultBikeIfPresent` with its state.
				VehicleRef defBike = reference.Get<VehicleRef>("t1b1");
				if ( playState.vehiclesOwned.Exists(i => i.vehicle == defBike) == false )
				{
					InstallVehicle(defBike);
				}
				SelectVehicle(GetOwnedVehicleState(defBike));

                RemoveDefaultBikeIfPresent(GetOwnedVehicleState(defBike));
            }

			if ( cheat.resetDailyCooldown == true )
            {
				var cooldown = GetOngoingDurables<DailyEventCooldown>().FirstOrDefault();
				if(cooldown != null)
                {
					// The cooldown's finish handler runs before the durable is removed, as if the
					// cooldown had expired normally.
					HandleDailyEventCooldownFinished(cooldown);
					playState.durables.Remove(cooldown);
				}
			}

			if ( cheat.grantMysteryBoxes == true )
            {
                // Adds one of each box named in `gameCfg.cheat_MysteryBoxes`; a repeated name adds
                // another box.
                foreach (var boxName in gameCfg.cheat_MysteryBoxes)
                {
                    PutItemToInventory(reference.Get<MysteryBoxRef>(boxName));
                }
            }
		}

        /// <summary>
        /// Throws for daily chains. Otherwise it creates a run record if the chain has none, then
        /// finishes each event not yet recorded as completed, in the chain's order, with an empty
        /// summary.
        /// </summary>
        private void CompleteEventChain(StaticEventChainRef chain)
        {
			if (chain.isDaily) {
				throw new Exception("Daily chains should not be auto completed");
			}

			StaticEventChainState run = GetEventChainRun(chain);
			if(run == null)
            {
				run = new StaticEventChainState() { eventChain = chain };
				playState.staticEventChainsRunned.Add(run);
			}

			chain.events.ForEach((i) =>
			{
				if (!run.eventsCompleted.Contains(i))
					FinishEvent(i, new EventSummary());
			});
        }
		#endregion

		public Dictionary<TapZone, int> GetTapsCount()
		{
			return playState.tapsCount;
		}

		public int GetCrashesCount()
		{
			return playState.crashesCount;
		}

		#region Store & Inventory

		/// <summary>
		/// Get all of the items which can be put to the inventory
		/// </summary>
		public List<ItemRef> GetInventotyItemsInStore()
		{
			// Combines the store-listed resource, trick-socket and vehicle-socket items, grouped
			// in that order.
			List<ItemRef> items = new List<ItemRef>();

			LangUtils.AddCollection<ItemRef>(items, reference.GetAll<ResourceItemRef>().FindAll( r => r.inStore ).Cast<ItemRef>() );
			LangUtils.AddCollection<ItemRef>(items, reference.GetAll<TrickSocketItemRef>().FindAll( ts => ts.inStore ).Cast<ItemRef>() );
			LangUtils.AddCollection<ItemRef>(items, reference.GetAll<VehicleSocketItemRef>().FindAll( vs => vs.inStore ).Cast<ItemRef>() );

			return items;
		}

		/// <summary>
		/// Expands the count map into repeated entries. Example: {A:2, B:1} gives [A, A, B].
		/// </summary>
		public List<ItemRef> GetInventory()
		{
			var outs = new List<ItemRef>();
			foreach(var kv in playState.inventory)
			{
				for(int i=0;i<kv.Value;++i)
				    outs.Add(kv.Key);
			}
			return outs;
		}

		/// <summary>
		/// Matches by item id rather than by reference, unlike the dictionary lookups used
		/// elsewhere in this file.
		/// </summary>
		public bool IsItemInInventory(ItemRef item)
        {
			foreach(var kv in playState.inventory)
            {
				if (kv.Key.id == item.id) return true;
            }
			return false;
        }

		/// <summary>
		/// Returns the state's own dictionary, so changes made by the caller change the inventory.
		/// </summary>
		public Dictionary<ItemRef, int> GetInventoryByQuantity()
		{
			return playState.inventory;
		}

		public void PutItemToInventory(ItemRef item)
		{
			PutItemsToInventory(item, 1);
		}

		/// <summary>
		/// Creates the entry or increases its count, so the map holds one entry per item.
		/// </summary>
		void PutItemsToInventory(ItemRef item, int count)
		{
			if( playState.inventory.ContainsKey(item) == false )
			{
				playState.inventory.Add(item, count);
			}
			else
			{
				playState.inventory[item] = playState.inventory[item]+count;
			}
		}

		/// <summary>
		/// An HC purchase pays `price_HC` times `count` and delivers at once. An SC purchase pays
		/// `price_SC` times `count` and delivers at once only when `deliveryTime_Mins` is 0;
		/// otherwise it starts a timed delivery.
		/// </summary>
		public void PurchaseItemToInventory(ItemRef item, int count, Purchase purchase)
		{
			switch( purchase )
			{
				case Purchase.InstantByHC:
					SinkCurrency(item, item.GetItemCategory(), CurrencyType.HC, item.get_price_HC() * count);
					PutItemsToInventory(item, count);
					break;

				case Purchase.DurableBySC:
					SinkCurrency(item, item.GetItemCategory(), CurrencyType.SC, item.get_price_SC() * count);
					if( item.deliveryTime_Mins != 0 )
					{
						StartInventoryItemDelivering(item, count);
					}
					else
					{
						PutItemsToInventory(item, count);
					}
					break;

				default:
					throw new Exception("unhandled enum state");
			}
		}

		public void StartInventoryItemDelivering(ItemRef item, int count)
		{
			// The delivery finishes `deliveryTime_Mins` minutes from now and carries the item id
			// and count.
			playState.durables.Add( new InventoryItemDelivery(){ durableStarted = DateTimeUtcNow(), durableToBeFinished=DateTimeUtcNow()+new TimeSpan(0, item.deliveryTime_Mins, 0), itemId = item.id, count=count } );
		}

		/// <summary>
		/// Adds the delivered count and queues a delivery notification. Removing the delivery
		/// durable is not done here.
		/// </summary>
		public void HandleInventoryItemDelivering(InventoryItemDelivery itemDelivery)
		{
			PutItemsToInventory(itemDelivery.Item(reference), itemDelivery.count);
			playState.pendingNotifications.Add(new InventoryItemDeliveryNotification(){ itemId=itemDelivery.itemId, count=itemDelivery.count });
		}

		/// <summary>
		/// Gets state of durable for given item
		/// </summary>
		/// <param name="item">item delivery which we want to update</param>
		/// <returns>Null if item is not currently delivered</returns>
		public InventoryItemDelivery GetInventoryItemDeliveryState(ItemRef item)
		{
			// When several deliveries of the same item are running, only the first is returned.
			return GetOngoingDurables<InventoryItemDelivery>().FirstOrDefault(d => d.itemId == item.id );
		}

		/// <summary>
		/// Recive an item right away. 
		/// You must have enog currency to play this!
		/// </summary>
		/// <param name="itemDelivery">item delivery to force</param>
		public void ForceInventoryItemDelivering( InventoryItemDelivery itemDelivery)
		{
			ItemRef item = itemDelivery.Item(reference);
			// `deliveryPrice_HC` is charged once, whatever the delivery's count. The durable is
			// removed before the items are added, so the delivery cannot complete a second time.
			SinkCurrency(item, item.GetItemCategory(), CurrencyType.HC, item.deliveryPrice_HC);
			playState.durables.Remove(itemDelivery);
			PutItemsToInventory(item, itemDelivery.count);
		}

		public void RemoveItemFromInventory(ItemRef item)
		{
			// The item must already be a key, because the indexer throws for a missing key.
			// Removing the entry at zero keeps the map free of zero counts.
			playState.inventory[item] = playState.inventory[item]-1;
			if(playState.inventory[item] == 0)
			{
				playState.inventory.Remove(item);
			}
		}

		/// <summary>
		/// Executes item it can be consumed from the inventory
		/// </summary>
		/// <param name="item">item which is being consumed</param>
		public void ConsumeInventoryItem(ItemRef item)
		{
			// Only resource items can be consumed; they grant their PvE and PvP energy and then
			// leave the inventory.
			if( item is ResourceItemRef )
			{
				GrantResources( new Resource() { pveEnergy = (item as ResourceItemRef).pveEnergy, pvpEnergy = (item as ResourceItemRef).pvpEnergy } );
				RemoveItemFromInventory(item);
			}
			else
			{
				throw new Exception("This item type cannot be consumed");
			}
		}

		public PlayRulesValidationResult ConsumeInventoryItemValidation(ItemRef item)
		{
			PlayRulesValidationResult validation = new PlayRulesValidationResult();

			// The error is set only after the item passes the parameter and ownership checks and
			// is not a resource item.
			if (ValidateParam(item, "item", validation).result && ValidateItem(item, ValidationCase.Own, validation).result && !(item is ResourceItemRef))
			{
				validation.SetError("Item " + item.id + " can not be consumed");
			}
			return validation;
		}

		/// <param name="trick">Supported trick</param>
		/// <param name="item">Trick socket item acompaining the trick</param>
		public void EquipInventoryTrickSocketItem(TrickRef trick, TrickSocketItemRef item)
		{
			// remove the buff from the currently equiped item
			TrickSocketItemBuff nb_prev = GetOngoingTrickSocketBuffs(trick).FirstOrDefault();
			// Ending the previous buff through its handler also removes the trick's current socket
			// mapping, before the new item is set below.
			if(nb_prev!=null)
			{
				HandleTrickSocketBuffOuttime(nb_prev);
				playState.durables.Remove(nb_prev);
			}

			if( playState.tricksSockets.ContainsKey(trick) == false )
			{
				playState.tricksSockets.Add(trick, item);
			}
			else
			{
				playState.tricksSockets[trick] = item;
			}
			
			RemoveItemFromInventory(item);

			// Each equipped trick socket item starts a new buff lasting `socketBuffTimeMins`.
			playState.durables.Add( new TrickSocketItemBuff { durableStarted = DateTimeUtcNow(), durableToBeFinished=DateTimeUtcNow()+new TimeSpan(0, gameCfg.socketBuffTimeMins, 0), trick=trick.id, trickSocketItem=item.id } );
		}

		public PlayRulesValidationResult EquipInventoryTrickSocketItemValidation(TrickRef trick, TrickSocketItemRef item)
		{
			PlayRulesValidationResult validation = new PlayRulesValidationResult();

			if (ValidateParam(trick, "trick", validation).result && ValidateParam(item, "item", validation).result && ValidateItem(item, ValidationCase.Own, validation).result)
			{
				
			}
			return validation;
		}

		/// <param name="vehicle">Vehicle to put the item into</param>
		/// <param name="socket">Owned vehicle socket</param>
		/// <param name="item">Attach or replace item into the given socket</param>
		public void EquipInventoryVehicleSocketItem(VehicleState vehicle, Socket socket, VehicleSocketItemRef item)
		{
			// Only the buff on this socket is ended; buffs on the vehicle's other sockets keep
			// running.
			VehicleSocketItemBuff nb_prev = GetOngoingVehicleSocketBuffs(vehicle).FirstOrDefault( b=>b.socket==socket );
			if(nb_prev!=null)
			{
				HandleVehicleSocketBuffOuttime(nb_prev);
				playState.durables.Remove(nb_prev);
			}

			if( vehicle.socketedItems.ContainsKey(socket) == false )
			{
				vehicle.socketedItems.Add(socket, item);
			}
			else
			{
				vehicle.socketedItems[socket] = item;
			}

			RemoveItemFromInventory(item);

			playState.durables.Add( new VehicleSocketItemBuff{ durableStarted = DateTimeUtcNow(), durableToBeFinished=DateTimeUtcNow()+new TimeSpan(0, gameCfg.socketBuffTimeMins, 0), vehicle=vehicle.vehicle.id, vehicleSocketItem=item.id, socket=socket } );
		}

		public PlayRulesValidationResult EquipInventoryVehicleSocketItemValidation(VehicleState vehicle, Socket socket, VehicleSocketItemRef item)
        {
			PlayRulesValidationResult validation = new PlayRulesValidationResult();

			if (ValidateParam(vehicle, "vehicle", validation).result && ValidateParam(item, "item", validation).result && ValidateItem(item, ValidationCase.Own, validation).result)
			{

			}
			return validation;
        }

		void HandleTrickSocketBuffOuttime(TrickSocketItemBuff buff)
		{
			// Removing the trick's socket mapping is what takes the socketed item away when its
			// buff ends.
			TrickRef trick = buff.Trick(reference);
			playState.tricksSockets.Remove(trick);
		}

		void HandleVehicleSocketBuffOuttime(VehicleSocketItemBuff buff)
		{
			// Empties the socket on the owned vehicle named in the buff.
			VehicleState vehicle = GetOwnedVehicleState(buff.Vehicle(reference));
			vehicle.socketedItems.Remove(buff.socket);
		}

		public List<VehicleSocketItemBuff> GetOngoingVehicleSocketBuffs(VehicleState vehicle)
		{
			return playState.durables.OfType<VehicleSocketItemBuff>().Where( d => d.vehicle==vehicle.vehicle.id ).ToList();
		}

		public List<TrickSocketItemBuff> GetOngoingTrickSocketBuffs(TrickRef trick)
		{
			return playState.durables.OfType<TrickSocketItemBuff>().Where( d=>d.trick==trick.id ).ToList();
		}

		/// <summary>
		///  Get what it is socketed at the moment.
		/// </summary>
		/// <returns>Null if the vehicle is not owned</returns>
		public List<VehicleSocketItemRef> GetVehicleSocketedItems(VehicleRef vehicle)
		{
			// Returns the socketed items without their socket keys.
			VehicleState vs = GetOwnedVehicleState(vehicle);
			if( vs != null )
			{
				return vs.socketedItems.Values.ToList();
			}
			return null;
		}

		public Dictionary<Socket,VehicleSocketItemRef> GetVehicleSocketedItemsBySockets(VehicleRef vehicle)
		{
			VehicleState vs = GetOwnedVehicleState(vehicle);
			if (vs != null)
			{
				// Returns the vehicle state's own dictionary, not a copy.
				return vs.socketedItems;
			}
			return null;
		}
		
		/// <summary>
		///  Get what it is socketed at the moment.
		/// </summary>
		/// <returns>Null if no item is socketed</returns>
		public List<TrickSocketItemRef> GetTrickSocketedItems(TrickRef trick)
		{
			// A trick holds at most one socket item, so the list has exactly one element or the
			// method returns null.
			if( playState.tricksSockets.ContainsKey(trick) == true )
			{
				return new List<TrickSocketItemRef>{ playState.tricksSockets[trick] };
			}
			return null;
		}

		#endregion // Store & Inventory

		#region Prize

		void GrantPrize(PrizeRef prize, DateTime dateGranted)
		{
			// The same date is used both to resolve the prize's contents and to grant them.
			GrantPackageItems(GetPrizeContent(prize, dateGranted), dateGranted);
		}

        #endregion

		#region MysteryBoxes

		/// <summary>
		/// Buys a mystery box and puts it into the inventory
		/// </summary>
		/// <param name="mbox">Mystery box to buy</param>
		public void PurchaseMysteryBox(MysteryBoxRef mbox, Purchase purchase)
		{
			// Both payment paths put a single box into the inventory immediately; unlike
			// `PurchaseItemToInventory`, there is no delivery wait.
			switch( purchase )
			{
				case Purchase.InstantByHC:
					SinkCurrency(mbox, ItemCategory.mbox, CurrencyType.HC, mbox.get_price_HC());
					PutItemToInventory(mbox);
					break;

				case Purchase.DurableBySC:
					SinkCurrency(mbox, ItemCategory.mbox, CurrencyType.SC, mbox.get_price_SC());
					PutItemToInventory(mbox);
					break;

				default:
					throw new Exception("unhandled enum state");
			}
		}

		public PlayRulesValidationResult PurchaseMysteryBoxValidation(MysteryBoxRef mbox, Purchase purchase)
		{
			PlayRulesValidationResult validation = new PlayRulesValidationResult();

			// The purchase check runs only after the parameter check passes.
			if (ValidateParam(mbox, "mbox", validation).result && ValidatePurchase(purchase, mbox, validation).result)
			{
				
			}
			return validation;
		}
        #endregion // MysteryBoxes
	}
}
