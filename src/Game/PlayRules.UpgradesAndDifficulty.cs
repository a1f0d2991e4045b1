/*
 * Answers upgrade and difficulty questions for the selected vehicle by combining vehicle stats,
 * equipped parts, ongoing part deliveries and the opponent's tap-precision records. Stat deltas
 * come from briefly equipping a part and then re-equipping the previous one. Wheel recommendations
 * compare the bike's acceleration with that of a bike fitted entirely at its computed upgrade
 * level. Event difficulty returns Challenging for daily chains and otherwise dispatches by race
 * mode to bike, step-up or trick estimators, each of which keeps Extreme when no rule matches.
 * Opponent vehicles and scores are computed on separate instances built with the unsynced profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Localization;
using UnityEngine;

namespace Game
{
// Pulls together provider entities to form complete answers to various gameplay questions.
public partial class PlayRules : IPlayInfo
{
	/// <summary>
	/// Switches for the side effects of a PlayRules instance; both factories set all four flags
	/// together, either all on or all off.
	/// </summary>
	public struct Profile
	{
		public bool trackAnalytics;
		public bool reportPlayhaven;
		public bool trackAchievements;
		public bool serverSynced;


		public static Profile DefaultServerSynced()
		{
			return new Profile()
			{
				serverSynced = true,
				trackAnalytics = true,
				trackAchievements = true,
				reportPlayhaven = true
			};
		}


		// Defaults that are good for simulations and such, but not for real game logic
		public static Profile DefaultServerUnsynced()
		{
			// The opponent estimators below build their throwaway PlayRules instances with this
			// profile.
			return new Profile()
			{
				serverSynced = false,
				trackAnalytics = false,
				trackAchievements = false,
				reportPlayhaven = false
			};
		}
	};


	// Internal flags are field instead parameters for compatibility with all the hard-coded predecessors.
	struct Flags
	{
		public bool ignoreXpGrant;
		/// <summary>
		/// Raised by GetVehicleStatsDeltaForSpecifiedUpgrade around its trial equip and its
		/// restore.
		/// </summary>
		public bool ignoreAchievementsGrant;
	};

	/// <summary>
	/// Returns after-minus-before for five stats, measured in the UI context, and leaves the
	/// vehicle with the part it had before in that category.
	/// </summary>
	public VehicleStats GetVehicleStatsDeltaForSpecifiedUpgrade(VehicleState vehicle, VehiclePartRef upgrade)
	{
		// The flag stays raised across both EquipVehiclePart calls and is lowered only after the
		// original part is back.
		flags.ignoreAchievementsGrant = true;

		VehicleStats statsBefore = GetVehicleStats(vehicle, StatsContext.UI);
		VehiclePartRef equippedUpgrade = GetEquippedPartByCategory(vehicle, upgrade.category);
		EquipVehiclePart(vehicle, upgrade);
		VehicleStats statsAfter = GetVehicleStats(vehicle, StatsContext.UI);
		// Re-equips the part found before the trial, so the caller's vehicle ends as it started.
		EquipVehiclePart(vehicle, equippedUpgrade);

		flags.ignoreAchievementsGrant = false;

		// Example: Power 120 before and 135 after gives Power 15, and a weaker part gives negative
		// deltas.
		return new VehicleStats()
		{
			Grip = statsAfter.Grip - statsBefore.Grip,
			Power = statsAfter.Power - statsBefore.Power,
			Rating = statsAfter.Rating - statsBefore.Rating,
			Suspension = statsAfter.Suspension - statsBefore.Suspension,
			Weight = statsAfter.Weight - statsBefore.Weight
		};
	}

	/// <summary>
	/// Builds a fresh state holding the part at index level from each of the six part lists, so
	/// level must be a valid index in all six; for example, level 2 takes the third engine, body,
	/// brakes and so on.
	/// </summary>
	private VehicleState BuildVehicleStateForUpgradeLevel(VehicleRef vehicle, int level)
	{
		VehicleState vState = new VehicleState()
		{
			vehicle = vehicle
		};
		vState.partsEquipped.Add(vehicle.engines[level]);
		vState.partsEquipped.Add(vehicle.bodies[level]);
		vState.partsEquipped.Add(vehicle.brakes[level]);
		vState.partsEquipped.Add(vehicle.intakes[level]);
		vState.partsEquipped.Add(vehicle.suspensions[level]);
		vState.partsEquipped.Add(vehicle.wheels[level]);

		return vState;
	}

	/// <summary>
	/// Copies the vehicle and replaces each equipped part with the part of the same category from
	/// an ongoing delivery for this vehicle, when one exists.
	/// </summary>
	private VehicleState BuildVehicleStateWithPartsOnly(VehicleState vehicleState)
	{
		VehicleState newVState = new VehicleState()
		{
			vehicle = vehicleState.vehicle
		};
		using(IEnumerator<VehiclePartRef> enumerator = vehicleState.partsEquipped.GetEnumerator())
		{
			VehiclePartRef equipedPartRef;

			while(enumerator.MoveNext())
			{
				equipedPartRef = enumerator.Current;

				// Takes the first matching delivery; the ongoing deliveries are fetched again for
				// each equipped part.
				VehiclePartDelivery partDelivery = GetOngoingDurables<VehiclePartDelivery>().FirstOrDefault(
					i => i.vehicle == vehicleState.vehicle.id && i.VehiclePart(reference).category == equipedPartRef.category
				);

				if(partDelivery != null)
				{
					newVState.partsEquipped.Add(partDelivery.VehiclePart(reference));
				}
				else
				{
					newVState.partsEquipped.Add(equipedPartRef);
				}

			}
		}

		return newVState;
	}

	/// <summary>
	/// Returns a wheels reminder only when the bike needs one, a successor wheel exists, either
	/// currency covers its price and that wheel is not already being delivered; otherwise it
	/// returns null.
	/// </summary>
	public UpgradeRecommendation CheckUpgradeRecommendation()
	{
		if(NeedWheelspinRecommendation())
		{
			VehicleState vState = GetSelectedVehicle();
			VehiclePartRef nextWheels = GetVehiclePartSuccessor(vState.vehicle, GetEquippedPartByCategory(vState, VehiclePart.Wheels));

			// With no successor wheel there is nothing to remind about.
			if(nextWheels == null) return null;
			// Returns null only when both currencies fall short; for example, 500 soft against a
			// price of 800 still passes if 20 hard covers a price of 10.
			if(GetSoftCurrencyOwned() < nextWheels.get_price_SC() && GetHardCurrencyOwned() < nextWheels.get_price_HC()) return null;
			// Skips the reminder if the successor wheel is already being delivered for this
			// vehicle.
			if(GetOngoingDurables<VehiclePartDelivery>().FirstOrDefault(i => i.vehicle == vState.vehicle.id && i.vehiclePart == nextWheels.id) != null) return null;
			return new UpgradeRecommendation()
			{
				scenario = UpgradeRecommendation.Scenario.Reminder,
				recommendedPart = VehiclePart.Wheels,
				recommendationMessage = Strings.GetParticularString("Upgrade recommendation pop up", "[EE0000]LOW TRACTION!\n\n[FFFFFF]Your bike is unbalanced, upgrade your wheels to improve traction.")
			};

		}

		return null;
	}

	/// <summary>
	/// Tests whether buying the next part in the given category would leave the bike needing a
	/// wheels upgrade, and picks a reminder or a buy-first prompt.
	/// </summary>
	public UpgradeRecommendation CheckUpgradeRecommendationBeforePurchase(VehiclePart vehiclePart)
	{
		VehicleState vState = GetSelectedVehicle();
		// The candidate from GetVehiclePartSuccessor for the equipped part of the category being
		// bought; it is tested below as if it were equipped.
		VehiclePartRef comparedPartRef = GetVehiclePartSuccessor(vState.vehicle, GetEquippedPartByCategory(vState, vehiclePart));

		// Should we recommend this wheel specifically, if they plan to buy another?
		if(NeedWheelspinRecommendation(comparedPartRef))
		{
			// Wheels are the only category this method ever recommends.
			VehiclePart recommendedUpgradeType = VehiclePart.Wheels;
			VehiclePartRef recommendedUpgrade = GetVehiclePartSuccessor(vState.vehicle, GetEquippedPartByCategory(vState, recommendedUpgradeType));

			// If they are buying a wheels or already bought current needed wheel
			if(vehiclePart == recommendedUpgradeType || GetOngoingDurables<VehiclePartDelivery>().FirstOrDefault(i => i.vehicle == vState.vehicle.id && i.vehiclePart == recommendedUpgrade.id) != null)
				return null;
			else if(NeedWheelspinRecommendation())
				return new UpgradeRecommendation()
				{
					scenario = UpgradeRecommendation.Scenario.Reminder,
					recommendedPart = recommendedUpgradeType,
					recommendationMessage = Strings.GetParticularString("Upgrade recommendation pop up",
						"[EE0000]LOW TRACTION!\n\n[FFFFFF]Your bike is unbalanced, upgrade your wheels to improve traction.\n\n[00EE00]Go where now?")
				};
			else if(recommendedUpgrade == null)
				return null;
			// Reached when the bike is fine as equipped, the candidate would push it under the
			// wheelspin threshold and a successor wheel exists.
			return new UpgradeRecommendation()
			{
				scenario = UpgradeRecommendation.Scenario.CanBuyRecommended,
				recommendedPart = recommendedUpgradeType,
				recommendationMessage = Strings.GetParticularString("Upgrade recommendation pop up",
					"[EE0000]LOSING TRACTION!\n\n[FFFFFF]Before upgrading [00AAEE]{0}[FFFFFF], upgrade your wheels first to avoid losing traction.\n\n[00EE00]Go there now?")
			};

		}
		
		return null;
	}

	/// <summary>
	/// Tests the bike as it is currently equipped, with no candidate part.
	/// </summary>
	private bool NeedWheelspinRecommendation()
	{
		return NeedWheelspinRecommendation(null);
	}
	
	/// <summary>
	/// Returns true when the selected bike's acceleration, or its acceleration with pRef swapped
	/// in, falls below 0.9 of a reference bike built at GetBikeUpgradeLevel. It returns false at
	/// once when the equipped wheel is already the last one.
	/// </summary>
	private bool NeedWheelspinRecommendation(VehiclePartRef pRef)
	{
		VehicleState vState = GetSelectedVehicle();
		VehicleRef vRef = vState.vehicle;
		// A wheel index equal to wheelsIds.Count - 1 is the end of the wheels chain, so no wheel
		// is left to recommend.
		if(vRef.upgradeChainsByCategory[VehiclePart.Wheels].IndexOf(GetEquippedPartByCategory(vState, VehiclePart.Wheels)) == vRef.wheelsIds.Count - 1) return false;
		VehicleState state = BuildVehicleStateForUpgradeLevel(vRef, GetBikeUpgradeLevel(vState));
		float anyCaseAcceleration = GetAcceleration(state);
		float equippedBikeAcceleration = GetAcceleration(vState);
		float WHEEL_SPIN_COEFFICIENT = 0.9f;

		if(pRef != null)
		{
			// Starts from the bike with delivering parts swapped in, then replaces the candidate's
			// category with pRef.
			VehicleState newVState = BuildVehicleStateWithPartsOnly(vState);
			newVState.partsEquipped.RemoveAll(p => p.category == pRef.category);
			newVState.partsEquipped.Add(pRef);
			equippedBikeAcceleration = GetAcceleration(newVState);
		}

		// Example: 9.0 against a reference of 10.5 gives about 0.857, which is under 0.9, so true;
		// 9.6 gives about 0.914, so false.
		return (equippedBikeAcceleration / anyCaseAcceleration) < WHEEL_SPIN_COEFFICIENT;
	}

	/// <summary>
	/// Returns the lower of the wheels index and the highest index among the parts that are not
	/// wheels, brakes or suspension; the general level starts at 0 and only rises on a higher
	/// index.
	/// </summary>
	private int GetBikeUpgradeLevel(VehicleState vState)
	{
		VehicleRef vRef = vState.vehicle;
		int minUpgradeLevel = 0;
		int suspensUpgradeLevel = 0;
		int generalUpgradeLevel = 0;

		foreach(VehiclePart vPart in Enum.GetValues(typeof(VehiclePart)))
		{
			int level = vRef.upgradeChainsByCategory[vPart].IndexOf(GetEquippedPartByCategory(vState, vPart));
			// Brakes and suspension never affect the result.
			if(vPart != VehiclePart.Wheels && vPart != VehiclePart.Brakes && vPart != VehiclePart.Suspension && level > generalUpgradeLevel)
			{
				generalUpgradeLevel = level;
				continue;
			}
			else if(vPart == VehiclePart.Wheels)
			{
				minUpgradeLevel = level;
				suspensUpgradeLevel = level;
				continue;
			}
		}

		// Example: wheels at 5 with the best other part at 3 gives 3, and wheels at 2 gives 2.
		if(generalUpgradeLevel < minUpgradeLevel)
		{
			suspensUpgradeLevel = generalUpgradeLevel;
		}

		return suspensUpgradeLevel;
	}

	/// <summary>
	/// Returns the opponent's weight in one tap class divided by the total weight, summed over the
	/// precision records the race mode uses. It returns 0 when the total is 0 or the mode matches
	/// no case.
	/// </summary>
	private float GetAITapsPercent(OpponentRef opponent, RaceMode mode, TapZone tap)
	{
		RacePrecissionRef aiStepUp = reference.Get<RacePrecissionRef>(opponent.ai_stepUpId);
		RacePrecissionRef aiRace = reference.Get<RacePrecissionRef>(opponent.ai_startId);
		RacePrecissionRef aiTrick = reference.Get<RacePrecissionRef>(opponent.ai_stuntId);

		RacePrecissionRef aiOvertakeBehind = reference.Get<RacePrecissionRef>(opponent.ai_quitebehindId);
		RacePrecissionRef aiOvertakeBehindClose = reference.Get<RacePrecissionRef>(opponent.ai_closinginId);
		RacePrecissionRef aiOvertakeBehindClose2 = reference.Get<RacePrecissionRef>(opponent.ai_toetotoeId);
		RacePrecissionRef aiOvertakeAheadClose = reference.Get<RacePrecissionRef>(opponent.ai_rightbehindmeId);
		RacePrecissionRef aiOvertakeAhead = reference.Get<RacePrecissionRef>(opponent.ai_quiteaheadId);

		List<RacePrecissionRef> usedTapZones = new List<RacePrecissionRef>();

		switch(mode)
		{
			case RaceMode.Motocross:
			case RaceMode.SpeedAndStyle:
				// Motocross and SpeedAndStyle use the five positional records plus the start
				// record.
				usedTapZones.Add(aiOvertakeBehind);
				usedTapZones.Add(aiOvertakeBehindClose);
				usedTapZones.Add(aiOvertakeBehindClose2);
				usedTapZones.Add(aiOvertakeAheadClose);
				usedTapZones.Add(aiOvertakeAhead);
				usedTapZones.Add(aiRace);
				break;
			case RaceMode.Freestyle:
				usedTapZones.Add(aiTrick);
				break;
			case RaceMode.StepUp:
				usedTapZones.Add(aiRace);
				usedTapZones.Add(aiStepUp);
				break;
		}

		float tapsMaximalSum = 0f;
		float tapsCurrentSum = 0f;
		foreach(RacePrecissionRef precession in usedTapZones)
		{
			tapsMaximalSum += precession.GetSum();

			switch(tap)
			{
				case TapZone.PERFECT:
					tapsCurrentSum += precession.perfectRatio;
					break;
				// All three normal zones count normal1Ratio plus normal2Ratio.
				case TapZone.NORMAL1: case TapZone.NORMAL2: case TapZone.NORMAL3:
					tapsCurrentSum += precession.normal1Ratio + precession.normal2Ratio;
					break;
				// Early and late taps are counted together.
				case TapZone.EARLY: case TapZone.LATE:
					tapsCurrentSum += precession.earlyRatio + precession.lateRatio;
					break;
			}
		}
			
		// Example: one record with perfectRatio 3 and GetSum 10 gives 0.3 for PERFECT.
		return tapsMaximalSum > 0 ? tapsCurrentSum / tapsMaximalSum : 0f;
	}

	// Returns average trick score of specified tricks without computing wether some tricks are chained or not
	private float GetExactAvgTrickScore(List<TrickRef> tricks)
	{
		// A null or empty list returns 0 instead of dividing by zero.
		if(tricks == null || tricks.Count == 0) return 0f;

		float sum = 0f;
		foreach(TrickRef trick in tricks)
		{
			sum += GetTrickStats(trick, StatsContext.PvE).BaseTrickScore;
		}

		return sum / tricks.Count;
	}

	/// <summary>
	/// A strict band test; with fuzzyArea 0.033, 1.02 is on par with 1 but 1.04 is not.
	/// </summary>
	private bool IsBikeDynamicsOnPar(float playerAdvantage, float target, float fuzzyArea)
	{
		return Mathf.Abs(playerAdvantage - target) < fuzzyArea;
	}

	/// <summary>
	/// Classifies a bike race against the opponent's default AI vehicle, using three player
	/// advantages and flags that describe the opponent's tap mix. The bands on overallAdvantage are
	/// checked top to bottom, and any case left unmatched keeps Extreme.
	/// </summary>
	private Difficulty GetBikeDifficulty(StaticEventRef evt, VehicleState plVehicle, OpponentRef opponent)
	{
		Difficulty difficulty = Difficulty.Extreme;
		
		// The opponent vehicle is resolved on a separate instance with the unsynced profile, which
		// has analytics, achievements and sync flags off.
		PlayRules playRulesForOpponents = new PlayRules(reference, gameCfg.id, PlayRules.Profile.DefaultServerUnsynced());
		VehicleState aiDefVehicle = playRulesForOpponents.GetDefaultVehicleState(evt.aiVehicle);

		float winPerfectRatio = GetAITapsPercent(opponent, RaceMode.Motocross, TapZone.PERFECT);
		float winEarlyRatio = GetAITapsPercent(opponent, RaceMode.Motocross, TapZone.EARLY);
		bool winAllPerfect = Mathf.Approximately(winPerfectRatio, 1f);
		bool winHavePerfects = winPerfectRatio > 0.6f;
		bool winHaveEarlies = winEarlyRatio > 0.6f;
		RacePrecissionRef aiRace = reference.Get<RacePrecissionRef>(opponent.ai_startId);
		// True when the start record's whole sum consists of early plus late taps.
		bool winAllNormal = Mathf.Approximately(aiRace.GetSum(), aiRace.lateRatio + aiRace.earlyRatio);
		bool winNonEarlies = winEarlyRatio < 0.1f;
		bool winMostlyEarlies = (winHaveEarlies || winAllNormal) && winPerfectRatio < 0.1f;
		// Middle case: perfect and early ratios both at most 0.6, early at least 0.1, and start
		// taps not all early or late.
		bool winSameOrMostlyPerfects = !winHaveEarlies && !winHavePerfects && !winNonEarlies && !winAllNormal;
		// True when perfects exceed 0.6 or earlies are under 0.1, excluding all-early/late starts,
		// heavy earlies and all-perfect opponents.
		bool winHasGoodNonPerfectTaps = (winHavePerfects || winNonEarlies) && !winAllNormal && !winHaveEarlies && !winAllPerfect;

		int speedAdvantage = GetSpeedAdvantage(plVehicle, aiDefVehicle);
		float startAdvantage = GetStartAdvantage(plVehicle, aiDefVehicle);
		float timeAdvantage = GetTimeAdvantage(plVehicle, aiDefVehicle);
		// The product of the two ratios; for example, start 1.1 and time 0.95 give 1.045, which
		// falls just outside the 0.033 band around 1.
		float overallAdvantage = startAdvantage * timeAdvantage;

		// In this first band the bikes count as even, and speedAdvantage and start decide the
		// result.
		if(IsBikeDynamicsOnPar(overallAdvantage, 1f, 0.033f))
		{
			if(speedAdvantage > 1)
			{
				difficulty = winHasGoodNonPerfectTaps ? Difficulty.Hard : Difficulty.Challenging;
			}
			else if(speedAdvantage > 0)
			{
				difficulty = winHasGoodNonPerfectTaps ? Difficulty.Extreme : (winSameOrMostlyPerfects ? Difficulty.Hard : Difficulty.Challenging);
			}
			else if(speedAdvantage == 0)
			{
				if(IsBikeDynamicsOnPar(startAdvantage, 1f, 0.01f))
				{
					difficulty = winHasGoodNonPerfectTaps ? Difficulty.Extreme : (winSameOrMostlyPerfects ? Difficulty.Hard : Difficulty.Challenging);
				}
				else if(startAdvantage > 1f)
				{
					difficulty = winHasGoodNonPerfectTaps ? Difficulty.Hard : Difficulty.Challenging;
				}
				else if(IsBikeDynamicsOnPar(startAdvantage, gameCfg.bad_dynamics, 0.01f) || startAdvantage > gameCfg.bad_dynamics + float.Epsilon)
				{
					difficulty = winMostlyEarlies ? Difficulty.Hard : Difficulty.Extreme;
				}
			}
		}
		else if (overallAdvantage < gameCfg.worse_dynamics - float.Epsilon)
		{
			if(speedAdvantage >= 0 && overallAdvantage > gameCfg.worst_dynamics + float.Epsilon)
			{
				if(speedAdvantage > 1 || (speedAdvantage > 0 && (IsBikeDynamicsOnPar(startAdvantage, gameCfg.bad_dynamics, 0.01f) || startAdvantage > gameCfg.bad_dynamics + float.Epsilon)))
				{
					difficulty = Difficulty.Challenging;
				}
				else if(startAdvantage > gameCfg.bad_dynamics + float.Epsilon)
				{
					difficulty = Difficulty.Hard;
				}
			}
		}
		else if (overallAdvantage < gameCfg.bad_dynamics - float.Epsilon)
		{
			if(speedAdvantage > 1)
			{
				difficulty = winHasGoodNonPerfectTaps ? Difficulty.Hard : Difficulty.Challenging;
			}
			else if(speedAdvantage > 0)
			{
				difficulty = winHasGoodNonPerfectTaps ? Difficulty.Extreme : (winSameOrMostlyPerfects ? Difficulty.Hard : Difficulty.Challenging);
			}
			else if (speedAdvantage == 0 && ( !winAllPerfect && timeAdvantage > ((gameCfg.bad_dynamics + gameCfg.worse_dynamics) * 0.5f)
			                                                                          + float.Epsilon && startAdvantage > ((gameCfg.bad_dynamics + gameCfg.worse_dynamics) * 0.5f) + float.Epsilon))
			{
				difficulty = Difficulty.Hard;
			}
		}
		else if (overallAdvantage < 1f)
		{
			if(speedAdvantage > 1)
			{
				difficulty = winHasGoodNonPerfectTaps ? Difficulty.Extreme : (winSameOrMostlyPerfects ? Difficulty.Hard : Difficulty.Challenging);
			}
			else if(speedAdvantage > 0)
			{
				difficulty = winSameOrMostlyPerfects ? Difficulty.Extreme : Difficulty.Hard;
			}
			else if(speedAdvantage == 0)
			{
				difficulty = winMostlyEarlies ? Difficulty.Hard : Difficulty.Extreme;
			}
		}
		else if (overallAdvantage < 2f - gameCfg.bad_dynamics - float.Epsilon)
		{
			if(speedAdvantage > 0)
			{
				difficulty = winHasGoodNonPerfectTaps ? Difficulty.Hard : Difficulty.Challenging;
			}
			else if(speedAdvantage == 0)
			{
				difficulty = winHasGoodNonPerfectTaps ? Difficulty.Extreme : (winSameOrMostlyPerfects ? Difficulty.Hard : Difficulty.Challenging);
			}
			else if(speedAdvantage == -1 && !winHasGoodNonPerfectTaps)
			{
				difficulty = winSameOrMostlyPerfects ? Difficulty.Extreme : Difficulty.Hard;
			}
		}
		else if (overallAdvantage < 2f - gameCfg.worse_dynamics - float.Epsilon)
		{
			if(speedAdvantage == 0)
			{
				difficulty = winHasGoodNonPerfectTaps || winAllPerfect ? Difficulty.Hard : Difficulty.Challenging;
			}
			else if(speedAdvantage > 0)
			{
				difficulty = Difficulty.Easy;
			}
			else if(speedAdvantage == -1)
			{
				difficulty = winHasGoodNonPerfectTaps ? Difficulty.Hard : Difficulty.Challenging;
			}
			else if(speedAdvantage < -1)
			{
				difficulty = winHasGoodNonPerfectTaps ? Difficulty.Extreme : (winSameOrMostlyPerfects ? Difficulty.Hard : Difficulty.Challenging);
			}
		}
		else if (overallAdvantage > 2f - gameCfg.worse_dynamics + float.Epsilon)
		{
			if(speedAdvantage == -1)
			{
				difficulty = winAllPerfect ? Difficulty.Hard : Difficulty.Challenging;
			}
			else if(speedAdvantage < -1)
			{
				difficulty = winHasGoodNonPerfectTaps ? Difficulty.Hard : Difficulty.Challenging;
			}
			else difficulty = Difficulty.Easy;
		}

		return difficulty;
	}

	// like IPlay, but in terms of use of event instead of current race
	private Difficulty GetStepUpDifficulty(StaticEventRef evt, VehicleState plVehicle, OpponentRef opponent)
	{
		// Checks the player's three wheelie heights in order against the AI estimate:
		// NORMAL3/NORMAL3 beating it gives Easy, PERFECT/NORMAL3 gives Challenging, and
		// PERFECT/PERFECT beating either AI height gives Hard.
		Difficulty difficulty = Difficulty.Extreme;
		
		PlayRules playRulesForOpponents = new PlayRules(reference, gameCfg.id, PlayRules.Profile.DefaultServerUnsynced());
		VehicleState aiDefVehicle = playRulesForOpponents.GetDefaultVehicleState(evt.aiVehicle);

		float wheelieMaximalAllPerfect = GetHeight(evt, plVehicle, TapZone.NORMAL3, TapZone.NORMAL3);
		float wheelieInitialPerfectIntermediateAllPerfect = GetHeight(evt, plVehicle, TapZone.PERFECT, TapZone.NORMAL3);
		float wheelieMinimalAllPerfect = GetHeight(evt, plVehicle, TapZone.PERFECT, TapZone.PERFECT);
		float wheelieMaximal;
		float wheelieInfPerfectInt;
		// LATE is the fallback for both AI taps when no better zone applies.
		TapZone aiTapIntermediateAllPerfect = TapZone.LATE, aiTapFinalAllPerfect = TapZone.LATE;
		
		RacePrecissionRef aiStepUp = reference.Get<RacePrecissionRef>(opponent.ai_stepUpId);
		RacePrecissionRef aiStartClassic = reference.Get<RacePrecissionRef>(opponent.ai_startId);

		float aiPerfectRatio = GetAITapsPercent(opponent, RaceMode.StepUp, TapZone.PERFECT);

		// The winHave flags read the step-up record and the playerHave flags read the start
		// record, and both records belong to the opponent.
		bool winHavePerfects = aiStepUp.perfectRatio > float.Epsilon;
		bool playerHavePerfects = aiStartClassic.perfectRatio > float.Epsilon;
		bool winHaveNormals = aiStepUp.normal1Ratio + aiStepUp.normal2Ratio > float.Epsilon;
		bool playerHaveNormals = aiStartClassic.normal1Ratio + aiStartClassic.normal2Ratio > float.Epsilon;
		bool winHaveWeaks = aiStepUp.earlyRatio + aiStepUp.lateRatio > float.Epsilon;
		bool playerHaveWeaks = aiStartClassic.earlyRatio + aiStartClassic.lateRatio > float.Epsilon;
		bool winAllPerfect = Mathf.Approximately(aiPerfectRatio, 1f);
		// Mostly perfect means the non-perfect weight is under 1.5 times the perfect weight; for
		// example, perfect 4 with sum 9 gives 1.25. A zero perfect ratio yields infinity or NaN,
		// and both fail the test.
		bool playerMostlyPerfects = (aiStartClassic.GetSum() - aiStartClassic.perfectRatio)/aiStartClassic.perfectRatio < 1.5f;
		bool winMostlyPerfects = (aiStepUp.GetSum() - aiStepUp.perfectRatio)/aiStepUp.perfectRatio < 1.5f;
		
		// Later assignments override earlier ones, so PERFECT wins over NORMAL3 for each tap.
		if(playerHaveNormals)
		{
			aiTapIntermediateAllPerfect = TapZone.NORMAL3;
		}

		if(winHaveNormals)
		{
			aiTapFinalAllPerfect = TapZone.NORMAL3;
		}
		
		if(playerHavePerfects)
		{
			aiTapIntermediateAllPerfect = TapZone.PERFECT;
		}

		if(winHavePerfects)
		{
			aiTapFinalAllPerfect = TapZone.PERFECT;
		}

		
		// The AI vehicle's height using the best zone each record contains.
		wheelieMaximal = GetHeight(evt, aiDefVehicle, aiTapIntermediateAllPerfect, aiTapFinalAllPerfect);
		
		// Reset before estimating the opponent's typical taps; the first matching branch below
		// sets them.
		aiTapIntermediateAllPerfect = TapZone.LATE;
		aiTapFinalAllPerfect = TapZone.LATE;
		
		if(winAllPerfect || (playerMostlyPerfects && winMostlyPerfects))
		{
			aiTapIntermediateAllPerfect = TapZone.PERFECT;
			aiTapFinalAllPerfect = TapZone.PERFECT;
		}
		else if((playerHavePerfects && !playerHaveNormals && !playerHaveWeaks) || playerMostlyPerfects)
		{
			aiTapIntermediateAllPerfect = TapZone.PERFECT;

			if(winHaveNormals)
			{
				aiTapFinalAllPerfect = TapZone.NORMAL3;
			}
		}
		else if((winHavePerfects && !winHaveNormals & !winHaveWeaks) || winMostlyPerfects)
		{
			aiTapFinalAllPerfect = TapZone.PERFECT;

			if(playerHaveNormals)
			{
				aiTapIntermediateAllPerfect = TapZone.NORMAL3;
			}
		}
		else if(winHaveNormals)
		{
			aiTapFinalAllPerfect = TapZone.NORMAL3;

			if(!playerHaveWeaks)
			{
				aiTapIntermediateAllPerfect = TapZone.NORMAL3;
			}
		}
		else if(playerHaveNormals)
		{
			aiTapIntermediateAllPerfect = TapZone.NORMAL3;

			if(!winHaveWeaks)
			{
				aiTapFinalAllPerfect = TapZone.NORMAL3;
			}
		}

		wheelieInfPerfectInt = GetHeight(evt, aiDefVehicle, aiTapIntermediateAllPerfect, aiTapFinalAllPerfect);


		if(wheelieMaximalAllPerfect > wheelieInfPerfectInt + float.Epsilon)
		{
			difficulty = Difficulty.Easy;
		}
		else if(wheelieInitialPerfectIntermediateAllPerfect > wheelieInfPerfectInt + float.Epsilon)
		{
			difficulty = Difficulty.Challenging;
		}
		else if(wheelieMinimalAllPerfect > wheelieMaximal + float.Epsilon || wheelieMinimalAllPerfect > wheelieInfPerfectInt + float.Epsilon)
		{
			difficulty = Difficulty.Hard;
		}

		return difficulty;
	}

	/// <summary>
	/// Compares the player's average trick score with the opponent's score range, which is the AI
	/// trick average scaled by the opponent's min and max coefficients.
	/// </summary>
	private Difficulty GetTrickDifficulty(StaticEventRef evt, float plScore, OpponentRef opponent)
	{
		Difficulty difficulty = Difficulty.Extreme;
		
		PlayRules playRulesForOpponents = new PlayRules(reference, gameCfg.id, PlayRules.Profile.DefaultServerUnsynced());
		float aiDefScore = playRulesForOpponents.GetAvgTrickScoreForEvent(evt.aiTricks, evt);
		
		float aiMinScore = aiDefScore * opponent.ai_min_score_coef;
		float aiMaxScore = aiDefScore * opponent.ai_max_score_coef;
		
		float aiTapsPerfect = GetAITapsPercent(opponent, RaceMode.Freestyle, TapZone.PERFECT);

		RacePrecissionRef aiTrick = reference.Get<RacePrecissionRef>(opponent.ai_stuntId);
		
		bool winHavePerfects = aiTapsPerfect > float.Epsilon;
		bool winHaveNormals = aiTrick.normal1Ratio + aiTrick.normal2Ratio > float.Epsilon;
		bool winHaveWeaks = aiTrick.earlyRatio + aiTrick.lateRatio > float.Epsilon;
		bool winAllPerfect = Mathf.Approximately(aiTapsPerfect, 1f);
		// The perfect ratio raised to the chain tier, capped at 3, must exceed 0.6; for example,
		// 0.85 at tier 3 gives about 0.614 (true), while 0.8 gives 0.512 (false).
		bool winAlmostAllPerfect = Math.Pow(aiTapsPerfect, evt.parentEvtChain.tier > 2 ? 3 : evt.parentEvtChain.tier) > 0.6;

		// The Hard band runs from trick_diff_normal_range below the player's score up to the score
		// itself.
		float minMarginScoreForHardness = plScore - gameCfg.trick_diff_normal_range;
		float maxMarginScoreForHardness = plScore;
		
		// An AI maximum below the band gives Easy; inside the band it gives Hard, or Extreme for
		// an all-perfect opponent.
		if(aiMaxScore < minMarginScoreForHardness)
		{
			difficulty = Difficulty.Easy;
		}
		else if(aiMaxScore < maxMarginScoreForHardness)
		{
			difficulty = winAllPerfect ? Difficulty.Extreme : Difficulty.Hard;
		}
		else
		{
			// When the AI maximum reaches the player's score, the tap mix weights the estimate;
			// for example, min 80 and max 120 give 110 when perfect-leaning, 90 when weak-leaning
			// and 100 otherwise. Only an estimate below the player's score gives Hard.
			float estimatedAiAvgScore = (aiMaxScore + aiMinScore) / 2f;

			if(winAllPerfect || (winAlmostAllPerfect && !winHaveWeaks))
			{
				estimatedAiAvgScore = aiMaxScore;
			}
			else if(winHavePerfects && !winHaveWeaks)
			{
				estimatedAiAvgScore = (aiMinScore + 3f*aiMaxScore) / 4f;
			}
			else if(!winHavePerfects && winHaveWeaks && winHaveNormals)
			{
				estimatedAiAvgScore = (3f*aiMinScore + aiMaxScore) / 4f;
			}

			if(estimatedAiAvgScore < maxMarginScoreForHardness - float.Epsilon)
			{
				difficulty = Difficulty.Hard;
			}
		}

		return difficulty;
	}

	// the same as whatIf-methods from IPlay, but: what if the event was to be played
	public Difficulty GetEventDifficulty(StaticEventRef evt)
	{
		// Daily chains skip the estimators entirely.
		if(evt.parentEvtChain.isDaily) return Difficulty.Challenging;

		VehicleState plVehicle = GetSelectedVehicle();
		
		int plRating = Mathf.CeilToInt(GetVehicleStats(plVehicle, StatsContext.PvE).Rating);
		float plScore = GetExactAvgTrickScore(GetEquippedTricks());

		PlayRules playRulesForOpponents = new PlayRules(reference, gameCfg.id, PlayRules.Profile.DefaultServerUnsynced());
		int aiRating = Mathf.CeilToInt(playRulesForOpponents.GetVehicleStats(playRulesForOpponents.GetDefaultVehicleState(evt.aiVehicle), StatsContext.PvE).Rating);
		
		OpponentRef opponent = reference.Get<OpponentRef>(evt.aiOpponentId);

		switch(evt.rules.raceMode)
		{
			case RaceMode.SpeedAndStyle:
			{
				// SpeedAndStyle shifts the player's trick score by the bike verdict (+1 for Easy,
				// -1 for Hard, -2 for Extreme) and then judges it as a trick event.
				float speedTrickAdvantage = 1f;
				float speedTrickDisadvantage = 2f;
				if(evt.rules.raceMode == RaceMode.SpeedAndStyle)
				{
					switch(GetBikeDifficulty(evt, plVehicle, opponent))
					{
						case Difficulty.Easy: plScore += speedTrickAdvantage;
							break;
						case Difficulty.Challenging:
							break;
						case Difficulty.Hard: plScore -= speedTrickAdvantage;
							break;
						case Difficulty.Extreme: plScore -= speedTrickDisadvantage;
							break;
					}
				}
				
				return GetTrickDifficulty(evt, plScore, opponent);
			}
			case RaceMode.StepUp: return GetStepUpDifficulty(evt, plVehicle, opponent);
			case RaceMode.Freestyle: return GetTrickDifficulty(evt, plScore, opponent);
			// Any other race mode is judged as Motocross.
			case RaceMode.Motocross: default: return GetBikeDifficulty(evt, plVehicle, opponent);
		}
	}


	/// <summary>
	/// Picks distinct random tricks of the tier from the store, as many as the tier number but
	/// capped at 3 and at the number available, and takes one random grade of each; for example,
	/// tier 2 with 5 tricks gives 2 grades, and tier 0 gives none.
	/// </summary>
	public List<TrickGradeRef> GetRandomTrickGrades(int tier)
	{
		List<TrickRef> allTricks = GetAllTricksInStore();
		List<TrickRef> tricksByTier = new List<TrickRef>();
		List<TrickRef> tricksSelected = new List<TrickRef>();
		List<TrickGradeRef> tricksGrades = new List<TrickGradeRef>();
		
		foreach(TrickRef trick in allTricks)
		{
			if(trick.tier == tier) tricksByTier.Add(trick);
		}

		int numNeeded = tier;
		if(tier > 2) numNeeded = 3;
		if(numNeeded > tricksByTier.Count) numNeeded = tricksByTier.Count;

		while(tricksSelected.Count < numNeeded)
		{
			// Unity's integer Random.Range excludes the upper bound, so every index is valid.
			// Repeated picks are drawn again, and the loop ends because numNeeded never exceeds
			// the pool.
			TrickRef tr = tricksByTier[UnityEngine.Random.Range(0, tricksByTier.Count)];
			
			if(!tricksSelected.Contains(tr))
			{
				tricksSelected.Add(tr);
				tricksGrades.Add(tr.grades[UnityEngine.Random.Range(0, tr.grades.Count)]);
			}
		}
		
		return tricksGrades;
	}
	
	/// <summary>
	/// Looks up the tier numbered one above the current one; for example, with 5 tiers, current 3
	/// gives tier 4, and FirstOrDefault returns null when no tier has that number.
	/// </summary>
	public WinStreakTierRef GetRankedPVPNextWinStreakTier()
	{
		List<WinStreakTierRef> all = reference.GetAll<WinStreakTierRef>();
		WinStreakTierRef currentTier = GetRankedPVPCurrentWinStreakTier();
		
		if(currentTier.wsTier == all.Count) return null; // max tier reached
		
		return all.FirstOrDefault(i => i.wsTier == currentTier.wsTier + 1);
	}
}
}
