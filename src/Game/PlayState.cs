/*
 * Holds one player's persistent progress as public fields: currencies, level, vehicles, PVE and
 * PvP progress, tricks, counters, inventory, offers and gear. The constructor allocates every list
 * and dictionary not already initialized at declaration, so a fresh instance has no null
 * collections, while single references such as tutorialState, vehicleSelected, lastEventState and
 * rankedPVPEvent start null. Several counter dictionaries start with zero for a fixed set of keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace Game {
	public class PlayState : EntityState {

		#region Init Version
		
		public string version;
		
		public List<string> conversions;
		
		#endregion
		
		
		#region Online Profile
		
		/// <summary>
		/// Starts with a fixed non-empty default rather than null.
		/// </summary>
		public string nickname = "Mr. Tommy";
		
		public int nicknameChanges;
		
		#endregion
		
		
		#region Currency and Tutorial
		
		public int hardCurrencyOwned;
		
		public int softCurrencyOwned;
		
		public float realMoneySpent;
		
		public int level;
		public int xp;
		
		public TutorialState tutorialState;
		public PvpTutorialState pvpTutorialState;
		#endregion
		
		
		#region Resources and vehicles
		public Resource resources;
		
		public List<VehicleState> vehiclesOwned;
		
		public VehicleRef vehicleSelected;
		
		#endregion
		
		
		#region PVE
		
		public List<StaticEventGroupRef> staticEventGroupsUnLocked;
		public List<StaticEventChainState> staticEventChainsRunned;
		
		public PVEEventState lastEventState;
		#endregion
		
		
		#region Daily
		
		public int dailyRacesCompleted;
		public int totalDailyRacesPlayed;
		public int lastDailyRunRewardSC;
		public int currentDailyRunRewardSC;
		
		#endregion
		
		
		#region PvP
		
		public int pvpRank;
		public int lifetimePvPRank;
		public RankedPVPEventState rankedPVPEvent;
		public int rankedPVPWinStreaks;
		
		public int pvpRaiting_Motocross;
		public int pvpRaiting_FreeStyle;
		public int pvpRaiting_SpeedAndStyle;
		public int pvpRaiting_StepUp;
		
		public int pvpRacesPlayed;
		
		/// <summary>
		/// Plain stored values; nothing in this class derives or refreshes them from vehiclesOwned
		/// or the pvpRaiting_ fields.
		/// </summary>
		public int cached_selectedVehicleTier;
		
		public int cached_totalPvpRaiting_Motocross;
		public int cached_totalPvpRaiting_FreeStyle;
		public int cached_totalPvpRaiting_SpeedAndStyle;
		public int cached_totalPvpRaiting_StepUp;
		
		#endregion
		
		
		#region Durable Items
		
		public List<TrickGradeRef> tricksOwned;
		
		/// <summary>
		/// A SortedDictionary enumerates equipped tricks ordered by TrickSlot, not by the order
		/// they were added.
		/// </summary>
		public SortedDictionary<TrickSlot, TrickRef> tricksEquipped;
		
		public List<Durable> durables;
		
		#endregion
		

		#region Notifications

		public List<Notification> pendingNotifications;

		/// <summary>
		/// Starts with zero for these four zones, so callers can read or increment them directly;
		/// reading a zone that is not in the dictionary throws KeyNotFoundException.
		/// </summary>
		public Dictionary<TapZone,int> tapsCount = new Dictionary<TapZone, int> {
			{ TapZone.EARLY, 0 },
			{ TapZone.NORMAL1, 0 },
			{ TapZone.PERFECT, 0 },
			{ TapZone.LATE, 0 },
		};
		public int perfectStartsCount;
		public int crashesCount;
		public int mysteryBoxOpened;
		public int losesAtRow;
		public int freestyleLosesAtRow;
		public int iapsPurchased;
		public int totalSCPurchased;
		public int totalHCPurchased;
		
		#endregion
		
		        

        public int totalRacesWon;

        public int totalRacesLost;

        public int totalPVPRacesWon;

        public int totalPVPRacesLost;
        
		
		/// <summary>
		/// Each per-mode dictionary starts with all four RaceMode entries at zero, so incrementing
		/// totalRacesWonByType[mode] for one of these modes needs no ContainsKey check.
		/// </summary>
		public Dictionary<RaceMode,int> totalRacesWonByType = new Dictionary<RaceMode, int>{
			{RaceMode.Freestyle, 0},
			{RaceMode.Motocross, 0},
			{RaceMode.SpeedAndStyle, 0},
			{RaceMode.StepUp, 0}
		};
		
		public Dictionary<RaceMode,int> totalRacesLostByType = new Dictionary<RaceMode, int>{
			{RaceMode.Freestyle, 0},
			{RaceMode.Motocross, 0},
			{RaceMode.SpeedAndStyle, 0},
			{RaceMode.StepUp, 0}
		};
		
		public Dictionary<RaceMode,int> totalPVPRacesWonByType = new Dictionary<RaceMode, int>{
			{RaceMode.Freestyle, 0},
			{RaceMode.Motocross, 0},
			{RaceMode.SpeedAndStyle, 0},
			{RaceMode.StepUp, 0}
		};
		
		public Dictionary<RaceMode,int> totalPVPRacesLostByType = new Dictionary<RaceMode, int>{
			{RaceMode.Freestyle, 0},
			{RaceMode.Motocross, 0},
			{RaceMode.SpeedAndStyle, 0},
			{RaceMode.StepUp, 0}
		};
		
		
		/// <summary>
		/// Keys are the eight grade labels as plain strings; a label spelled any other way, for
		/// example "A" without a sign, is not a key, and reading it throws.
		/// </summary>
		public Dictionary<string,int> tricksRating = new Dictionary<string, int>{
			{"A+", 0},
			{"A-", 0},
			{"B+", 0},
			{"B-", 0},
			{"C+", 0},
			{"C-", 0},
			{"D+", 0},
			{"D-", 0}
		};
		
		
		public int totalStoryFail;
		public int totalStorySuccess;
		public int totalNotStoryFail;
		public int totalNotStorySuccess;
		
		
		/// <summary>
		/// Maps each item to its count and starts empty, so reading an item not yet added throws
		/// KeyNotFoundException, while TryGetValue does not.
		/// </summary>
		public Dictionary<ItemRef,int> inventory;
		
		
		public Dictionary<TrickRef,TrickSocketItemRef> tricksSockets;



        #region Leaderboard

        public DateTime lastLeaderboardSync;
        #endregion


        #region Achievement

        public List<AchievementGCState> achievements;

        #endregion

        #region Season
        public List<SeasonRef> completedSeasons;
        #endregion


        #region Tokens

        /// <summary>
        /// Starts empty like inventory; read counts with TryGetValue, because indexing a token not
        /// yet added throws.
        /// </summary>
        public Dictionary<TokenRef,int> tokensOwned;

        public List<OfferRef> activeOffers;
        public List<OfferRef> closedOffers;
		
		public int racesPlayedOffTier;
		
		public TimedBonusRef lastTimedBonus;
		#endregion

		#region Customization
		
		public List<CustomizationRef> gearOwned;
		
		/// <summary>
		/// Keyed by slot, so each slot holds at most one equipped customization, and assigning to a
		/// slot replaces the previous entry.
		/// </summary>
		public Dictionary<CustomizationSlot, CustomizationRef> gearEquipped;
		
		#endregion

		/// <summary>
		/// Field initializers run before this body, so the dictionaries filled with zeros above
		/// already exist here; this body creates the remaining collections.
		/// </summary>
		public PlayState() {
			conversions = new List<string>();
			vehiclesOwned = new List<VehicleState>();
			staticEventGroupsUnLocked = new List<StaticEventGroupRef>();
			staticEventChainsRunned = new List<StaticEventChainState>();
			tricksOwned = new List<TrickGradeRef>();
			tricksEquipped = new SortedDictionary<TrickSlot, TrickRef>();
			durables = new List<Durable>();
			pendingNotifications = new List<Notification>();
			inventory = new Dictionary<ItemRef, int>();
			tricksSockets = new Dictionary<TrickRef, TrickSocketItemRef>();
			achievements = new List<AchievementGCState>();
			completedSeasons = new List<SeasonRef>();
			tokensOwned = new Dictionary<TokenRef, int>();
			activeOffers = new List<OfferRef>();
			closedOffers = new List<OfferRef>();
			gearOwned = new List<CustomizationRef>();
			gearEquipped = new Dictionary<CustomizationSlot, CustomizationRef>();
		}
	}
}
