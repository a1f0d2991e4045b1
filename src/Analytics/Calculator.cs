using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

using Game;

namespace Analytics {
	/// <summary>
	/// Calculator - calculates typed functions to log from an eventd context object
	/// </summary>
	public class Calculator {
		private PlayState state;
		private PlayRules rules;

		public Calculator(PlayState playState) {
			this.state = playState;
			this.rules = new PlayRules(Env.play.reference, playState, Env.ids.gameRefCode, PlayRules.Profile.DefaultServerUnsynced());
		}

		#region Logs

		/// <summary>
		/// Computes the Ordinal Level
		/// </summary>
		public int OrdinalLevel () {
			// Counts completed story events in order across tiers 1-5, stopping at the first
			// incomplete one; a fresh player gives 1.
			int result = 1;
			for(int tier = 1; tier <= 5; tier++) {
				var tierGroup = rules.GetEventGroupForTier(tier);
				// First throws if a tier has no story chain.
				var tierChapter = tierGroup.chains.First(ch => ch.isStory);
				for(int evtIdx = 0; evtIdx < tierChapter.events.Count; evtIdx++) {
					if(rules.IsEventComplete(tierChapter.events[evtIdx])) {
						result++;
					}
					else {
						return result;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Computes whether player has made in-app purchases before
		/// </summary>
		public int HasUserPreviouslyMonetized() {
			return state.iapsPurchased > 0 ? 1 : 0;
		}

		/// <summary>
		/// Computes hard currency balance
		/// </summary>
		public int HardCurrencyBalance() {
			return state.hardCurrencyOwned;
		}

		/// <summary>
		/// Computes soft currency balance
		/// </summary>
		public int SoftCurrencyBalance() {
			return state.softCurrencyOwned;
		}

		/// <summary>
		/// Computes player level
		/// </summary>
		public int PlayerLevel() {
			return state.level;
		}
		
		/// <summary>
		/// Computes game level
		/// </summary>
		public int GameLevel() {
			// Gives the number of unlocked tiers, from 0 to 5; when all five are unlocked the loop
			// falls through and returns 6.
			int result = 1;
			for(int tier = 1; tier <= 5; tier++) {
				var tierGroup = rules.GetEventGroupForTier(tier);
				if(rules.IsEventGroupLocked(tierGroup)) {
					return result-1;
				}
				else {
					result++;
				}
			}
			return result;
		}

		/// <summary>
		/// Computes selected bike ID and parts
		/// </summary>
		/// <remarks>strcat(bike_current_id, "_", engineidx, "_", bodyidx, "_", wheelsidx, "_", brakesidx, "_", intakeidx, "_", suspensionidx)</remarks>
		public string BikeID() {
			StringBuilder sb = new StringBuilder();
			VehicleState vs = rules.GetSelectedVehicle();
			// Fields are '.'-separated, not '_' as the remarks say; IndexOf gives -1 for a part
			// missing from the vehicle's list.
			sb.Append(vs.vehicle.id); sb.Append(".");
			sb.Append(vs.vehicle.engines.IndexOf(rules.GetVehicleEngine(vs))); sb.Append(".");
			sb.Append(vs.vehicle.bodies.IndexOf(rules.GetVehicleBody(vs))); sb.Append(".");
			sb.Append(vs.vehicle.wheels.IndexOf(rules.GetVehicleWheels(vs))); sb.Append(".");
			sb.Append(vs.vehicle.brakes.IndexOf(rules.GetVehicleBrakes(vs))); sb.Append(".");
			sb.Append(vs.vehicle.intakes.IndexOf(rules.GetVehicleIntake(vs))); sb.Append(".");
			sb.Append(vs.vehicle.suspensions.IndexOf(rules.GetVehicleSuspension(vs)));
			return sb.ToString();
		}

		/// <summary>
		/// Computes selected bike's power rating
		/// </summary>
		public int BikePowerRating() {
			return Mathf.RoundToInt(rules.GetVehicleStats(rules.GetSelectedVehicle(), StatsContext.UI).Rating);
		}
		
		/// <summary>
		/// Computes selected rider loadout
		/// </summary>
		public string RiderGear() {
			StringBuilder sb = new StringBuilder();
			VehicleState vs = rules.GetSelectedVehicle();
			CustomizationRef helmet = rules.GetEquippedCustomization(vs,CustomizationSlot.Helmet);
			CustomizationRef jersey = rules.GetEquippedCustomization(vs,CustomizationSlot.Jersey);
			CustomizationRef pants = rules.GetEquippedCustomization(vs,CustomizationSlot.Pants);
			CustomizationRef livery = rules.GetEquippedCustomization(vs,CustomizationSlot.Bike);
			if(helmet != null) {
				sb.Append(helmet.id);
			}
			// Separators are always written so the string keeps four fields even when slots are
			// empty, e.g. "h1..p2.".
			sb.Append(".");
			if(jersey != null) {
				sb.Append(jersey.id);
			}
			sb.Append(".");
			if(pants != null) {
				sb.Append(pants.id);
			}
			sb.Append(".");
			if(livery != null) {
				sb.Append(livery.id);
			}
			
			return sb.ToString();
		}

		/// <summary>
		/// Computes selected vehicle's equipped socket-based and trick socket-based buff
		/// The log is intended to be a fixed length. The first field is the vehicle buff. Then there are continuing three fields
		/// per trick, indicating what grade the trick is on and what buff the trick is socketed with.
		/// </summary>
		public string EquippedSocketBuffs() {
			StringBuilder sb = new StringBuilder();

			// Vehicle buffs
			List<VehicleSocketItemRef> vehicleItems = rules.GetVehicleSocketedItems(rules.GetSelectedVehicle().vehicle);
			if(vehicleItems == null || vehicleItems.Count == 0) {
				// Log a '0' instead of 'nil'. Redshift thinks that the buff field is an integer fields and skips the log if the buff
				// is nil because it doesn't match the type. Since buff is '0' instead of nil, it will parse correctly.
				sb.Append("0.0");
			}
			else {
				// The vehicle part is always two fields: "0.0" when empty, "id.0" for one item,
				// "id.id" for two; further items are dropped.
				sb.Append(vehicleItems[0].id);
				sb.Append(".");
				if (vehicleItems.Count > 1) {
					sb.Append(vehicleItems[1].id);
				}
				else {
					sb.Append("0");
				}
			}

			// Trick buffs
			foreach(TrickSlot slot in Enum.GetValues(typeof(TrickSlot))) {
				TrickRef trick = rules.GetTrickAtSlot(slot);
				TrickSocketItemRef trickItem = null;
				// Only the first socketed item is logged; an empty list logs as no item.
				if(trick != null && rules.GetTrickSocketedItems(trick) != null && rules.GetTrickSocketedItems(trick).Count > 0) {
					trickItem = rules.GetTrickSocketedItems(trick)[0];
				}
				
				if(trickItem == null) {
					// Same convention as the vehicle buff for consistent parsing.
					sb.Append(".0");
				}
				else {
					sb.Append(".").Append(trickItem.id);
				}
			}
			return sb.ToString();
		}

    /// <summary>
    /// Computes the trick levels the user has equipped in their loadout, in trick slot order.
    /// The log is intended to be a fixed length. The string will be '.' separated for the
    /// sake of the SQL db. Future additions to the string need to be appended in the end to
    /// preserve relational data.
    /// </summary>
    public string EquippedTricks(){
      StringBuilder sb = new StringBuilder();

      foreach(TrickSlot slot in Enum.GetValues(typeof(TrickSlot))) {
        TrickRef trick = rules.GetTrickAtSlot(slot);

        if(trick == null) {
          // Uses the '0' like in VehicleSocketBuff.
          sb.Append(".0");
        }
        else {
          sb.Append(".").Append(rules.GetTrickCurrentOrDefaultGrade(trick).id);
        }
      }
      // Output begins with a .
      return sb.ToString().Remove(0,1);
    }
		
		/// <summary>
		/// Computes current ranking points
		/// </summary>
		public int RankingPoints() {
			return state.pvpRank;
		}
		
		/// <summary>
		/// Computes total time in game
		/// </summary>
		public int TimeInGame() {
			return Env.playTime.GetTimeInGame(true);
		}
		
		/// <summary>
		/// Computes global A/B testing group obtained from server
		/// </summary>
		public string ABTestingGroup() {
			return Env.ab_group;
		}
		
    /// <summary>
    /// Computes the name of the mystery box
    /// </summary>
		public string MysteryBoxName(MysteryBoxContext context) {
			return context.mysteryBox.id;
		}
		
    /// <summary>
    /// Computes the type of the mystery box prize
    /// </summary>
		public string MysteryBoxType(MysteryBoxContext context) {
			return context.mysteryBox.rarity.ToString();
		}
		
    /// <summary>
    /// Computes the dropped item ids of the mystery box
    /// </summary>
		public string MysteryBoxContext(MysteryBoxContext context) {
			return context.drop.JoinToString(i => i.itemId, ".");
		}
		
    /// <summary>
    /// Computes the source of the mystery box prize
    /// </summary>
		public string MysteryBoxOrigin(MysteryBoxContext context) {
			return context.mysteryBox.origin;
		}
		
    /// <summary>
    /// Computes the game version number
    /// </summary>
		public string ClientVersion() {
			return "0.1.0";
		}
		
    /// <summary>
    /// Computes the iap transaction id from the given context
    /// </summary>
		public string IAPTransactionId(IAPContext context) {
			return context.transactionId;
		}
		
    /// <summary>
    /// Computes the enum of the iap origin from the given context
    /// </summary>
		public string IAPOrigin(IAPContext context) {
			return context.origin.ToString();
		}

    /// <summary>
    /// Computes the fail code of the iap from the given context
    /// </summary>    
		public string IAPFailCode(IAPContext context) {
			// Zero means no failure and is logged as null rather than "0".
			return context.failCode == 0 ? (string)null : context.failCode.ToString();
		}
    /// <summary>
    /// Creates a formatted name of the purchase from the given context
    /// </summary>
		public string IAPPack(IAPContext context) {
			// Strips the store prefix so only the pack name is logged; a null iap logs null.
			return context.iap != null ? context.iap.productId.Replace("com.zenmetor.stuntracing.", string.Empty) : null;
		}

    /// <summary>
    /// Creates a formatted name of the purchase that the store recommended, given the context
    /// </summary>
    public string IAPRecommended(IAPContext context) {
			return context.recommendedIap != null ? context.recommendedIap.productId.Replace("com.zenmetor.stuntracing.", string.Empty) : null;
		}

    /// <summary>
    /// Creates a type of the purchased item from the given context   
    /// </summary>
		public string IAPType(IAPContext context) {
			if(context.iap != null) {
				// Any soft-currency gain marks the pack as SC; everything else is logged as HC.
				return context.iap.gain_SC > 0 ? "SC" : "HC";
			}
			return null;
		}
		
    /// <summary>
    /// Computes the navigation 'from' from the given context
    /// </summary>
		public string NavigationFrom(NavigationContext context) {
			return context.from.ToString();
		}
		
    /// <summary>
    /// Computes the navigation 'to' from the given context
    /// </summary>
		public string NavigationTo(NavigationContext context) {
			return context.to.ToString();
		}
		
    /// <summary>
    /// Computes the play mode as desired by business logic from the given play rules
    /// </summary>
		public string RaceMode(EventContext context) {
			switch(context.profile.evt.rules.raceMode) {
          case Game.RaceMode.Motocross:
            return "motox";
          case Game.RaceMode.SpeedAndStyle:
            return "speeds";
          case Game.RaceMode.StepUp:
            return "stepup";
          case Game.RaceMode.Freestyle:
            return "frees";
          default:
            // A new RaceMode must get a code here, or logging throws.
            throw new Exception("Unhandled state");
				}
		}
    /// <summary>
    /// Computes the tier of the event from the given context
    /// </summary>
		public int RaceTier(EventContext context) {
			// Events outside a chain are reported as tier 0.
			return context.profile.evt.parentEvtChain != null ? context.profile.evt.parentEvtChain.tier : 0;
		}
		
    /// <summary>
    /// Computes the raceId of the event from the given context
    /// </summary>
		public string RaceID(EventContext context) {
			return context.profile.evt.id;
		}
		
    /// <summary>
    /// Computes the difficulty of the event from the given context
    /// </summary>
		public int RaceDiffuculty(EventContext context) {
			return (int)this.rules.GetEventDifficulty(context.profile.evt);
		}
		
    /// <summary>
    /// Computes the mission id as the ordinal level
    /// </summary>
		public int MissionID() {
			return OrdinalLevel();
		}
		
    /// <summary>
    /// Computes the difficulty of the first incomplete story event, if available
    /// </summary>
		public int MissionDifficulty() {
			StaticEventRef e = null;
			// Same scan as OrdinalLevel; returns 0 when every story event in tiers 1-5 is
			// complete.
			for(int tier = 1; tier <= 5; tier++) {
				StaticEventGroupRef tierGroup = rules.GetEventGroupForTier(tier);
				StaticEventChainRef tierChapter = tierGroup.chains.First(ch=>ch.isStory);
				for(int evtIdx = 0; evtIdx < tierChapter.events.Count; evtIdx++) {
					if(!rules.IsEventComplete(tierChapter.events[evtIdx])) {
						e = tierChapter.events[evtIdx]; break;
					}
				}
				if(e != null) { break; }
			}
			
			if(e != null) {
				return (int)this.rules.GetEventDifficulty(e);
			}
			return 0;
		}
		
    /// <summary>
    /// Creates the pilot result string using the EventContext given from the arguments
    /// </summary>
    public string PilotResult(EventContext context, EventResults.PilotResult pilotScore) {
			// Values are logged in hundredths; e.g. attempts 1.234 and 2.5 with final 3 give
			// "123.250.300", or "123.250.crash" after a crash.
			string result = pilotScore.attemptValues.JoinToString(f => Mathf.RoundToInt(f*100).ToString(), ".");
			if(pilotScore.crashed) {
				result += ".crash";
			}
			else {
				if(context.profile.evt.rules.raceMode == Game.RaceMode.SpeedAndStyle) {
					result += "." + Mathf.RoundToInt(pilotScore.speedAndStyle_TimeBonus*100).ToString();
				}
				result += "." + Mathf.RoundToInt(pilotScore.finalValue*100).ToString();
			}
			
			// With no attempts the string starts with '.', which is dropped here.
			if(result.StartsWith(".")) {
				result = result.Substring(1, result.Length-1);
			}
			
			return result;
		}
		
    /// <summary>
    /// Computes the final score given the EventContext and pilot score
    /// </summary>
		public int PilotFinalScore(EventContext context, EventResults.PilotResult pilotScore) {
			return Mathf.RoundToInt(pilotScore.finalValue*100);
		}

    /// <summary>
    /// Computes the current step in the tutorial system
    /// </summary>
		public int TutorialStepNumber(EventContext context) {
			return (int)state.tutorialState;
		}
		
    /// <summary>
    /// Computes the pvp win streak from the state of the game
    /// </summary>
		public int WinStreaks() {
			return state.rankedPVPWinStreaks;
		}
		
    /// <summary>
    /// Computes the current win streak tier
    /// </summary>
		public int WinStreaksTier() {
			return rules.GetRankedPVPCurrentWinStreakTier().wsTier;
		}
		
    /// <summary>
    /// Computes whether the buff is active from the state of the game
    /// </summary>
		public int RankPointsBuffActive() {
			return rules.GetOngoingRankPointsBuff() != null ? 1 : 0;
		}

    /// <summary>
    /// Computes the cost of the IAP in cents
    /// </summary>
		public int IAPCost(IAPContext context) {
			// Price is logged in cents, e.g. 4.99 becomes 499; with no iap the cost is 0.
			return context.iap != null ? Mathf.RoundToInt(context.iap.defaultPrice * 100) : 0;
		}
		
    /// <summary>
    /// Computes the fail reason
    /// </summary>
		public string FailReason(EventContext context, bool byQuit, bool byRestartInRace) {
			// Restart takes precedence over quit, and both over the race result; a win gives null.
			if(byRestartInRace) {
				return "restart";
			}
			
			if(byQuit) {
				return "quit";
			}
			
			if(context.result.playerResult.won) {
				return null;
			}
			else {
				return context.result.playerResult.crashed ? "crash" : "lose";
			}
		}

    /// <summary>
    /// Computes the tutorial from the game state
    /// </summary>		
		public string TutorialStepName(EventContext context) {
			return state.tutorialState.ToString();
		}

    /// <summary>
    /// Computes the current state of the pve energy resource 
    /// </summary>
		public int CurrentPVEEnergy() {
			return state.resources.pveEnergy;
		}

    /// <summary>
    /// Computes the current state of the pvp energy resource
    /// </summary>
    public int CurrentPVPEnergy() {
			return state.resources.pvpEnergy;
		}
		#endregion
	}
}
