/*
 * Global game settings: starting resources, stat balance constants, difficulty ranges, energy, PvP
 * rank changes and a set of Cheat_ switches. CacheReference turns the stored ids into resolved
 * vehicle, trick, tier setup, customization and kit references. Three get_ accessors let overrides
 * replace the raw rank and XP values. Strings such as monsterVehicle, monsterKit, seasons_tag,
 * Cheat_DebugPlayerBike and Cheat_DebugRace are not resolved here.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class GameRef : EntityRef
    {
        public int dailyEventCooldownHours;
        public int newGame_HC;
        public int newGame_SC;
        public int newGame_Energy;
        public string newGame_VehicleId;
        public VehicleRef newGame_Vehicle;
        public List<string> newGame_TricksIds;
        public List<TrickRef> newGame_Tricks;

        public List<string> tierSetupIds;
        public List<TierSetupRef> tierSetups;

        /// <summary>
        /// Initialized to 1 and read through get_grant_xp_coeff, which lets an override take its
        /// place.
        /// </summary>
        public float grant_xp_coeff = 1f;

        public float power_min;
        public float power_max;
        public float weight_min;
        public float weight_max;
        public float grip_k;
        public float grip_min;
        public float grip_max;
        public float control_k;
        public float control_b;
        public float control_min;
        public float control_max;
        public float rating_max;
        public int bike_diff_normal_range;
        public int bike_diff_hard_range;
        public int trick_diff_normal_range;
        public int trick_diff_hard_range;
        public int stepup_diff_normal_range;
        public int stepup_diff_hard_range;
        public float bad_dynamics;
        public float worse_dynamics;
        public float worst_dynamics;
        public int pveEnergyCap;
        public int pveEnergyRefillMins;
        public int pveEnergyRefillCostHC;
        public int pvpEnergyCap;
        public int pvpEnergyRefillMins;
        public int pvpEnergyRefillCostHC;
        public int pvpRankPerWin;
        public int pvpRankPerLose;
        public int socketBuffTimeMins;
        public int rankBonusBuffTimeMins;
        public float iapWhaleFactor;
        public float stepupMinHeight;
        public float stepupHeightPerRating;
        public float baseBikeRating;
        public string defaultCustomizationKitId;
        public CustomizationKitRef defaultCustomizationKit;

        public int pvpIAPBuffRacesCount = 5;

        /// <summary>
        /// Among the Cheat_ fields, only Cheat_DebugPlayerTricks is resolved, into
        /// Cheat_DebugPlayerTricksCached.
        /// </summary>
        public bool Cheat_UseAIForPlayer;
        public TapZone Cheat_OverridePlayerAIPrecission;
        public TapZone Cheat_OverrideOpponentAIPrecission;
        public string Cheat_DebugPlayerBike;
        public List<string> Cheat_DebugPlayerTricks;
        public List<TrickRef> Cheat_DebugPlayerTricksCached;
        public string Cheat_DebugRace;

        public List<string> cheat_MysteryBoxes = new List<string>() { "mb_b_sc", "mb_t_sc", "mb_b_hc", "mb_ws_uc", "mb_g_ur" };
        public float pvp_ratingFormula_frees_trickScoreCoeff;
        public float pvp_ratingFormula_speeds_trickScoreCoeff;
        public float pvp_ratingFormula_speeds_bikeRatingCoeff;

        public string ftboVehicleId;
        public string ftboCustomizationId;
        public int ftboDurationHours;
        public VehicleRef ftboVehicle;
        public CustomizationRef ftboCustomization;
        public int changePlayerNickNamePrice = 10;
        public int freeNickChanges = 1;
		
		public bool useTapAndHoldTurns;

        /// <summary>
        /// Each get_ accessor asks GetOverrideOrDefault for the key that matches the field name,
        /// passes the field as the fallback, and casts the result back to the field's type. Callers
        /// should read these accessors instead of the raw fields so that overrides apply.
        /// </summary>
        public int get_pvpRankPerWin()
        {
            return (int)GetOverrideOrDefault("pvpRankPerWin", pvpRankPerWin);
        }

        public int get_pvpRankPerLose()
        {
            return (int)GetOverrideOrDefault("pvpRankPerLose", pvpRankPerLose);
        }

        public float get_grant_xp_coeff()
        {
            return (float)GetOverrideOrDefault("grant_xp_coeff", grant_xp_coeff);
        }

        public override void CacheReference(IReference reference)
        {
            // base.CacheReference is not invoked here. newGame_TricksIds, tierSetupIds and
            // Cheat_DebugPlayerTricks must all be non-null because Select throws on a null source;
            // each resolved list keeps the order of its ids.
            newGame_Vehicle = reference.Get<VehicleRef>(newGame_VehicleId);
            newGame_Tricks = newGame_TricksIds.Select(id => reference.Get<TrickRef>(id)).ToList();
            tierSetups = tierSetupIds.Select(id => reference.Get<TierSetupRef>(id)).ToList();
            ftboVehicle = reference.Get<VehicleRef>(ftboVehicleId);
            ftboCustomization = reference.Get<CustomizationRef>(ftboCustomizationId);
            Cheat_DebugPlayerTricksCached = Cheat_DebugPlayerTricks.Select(id => reference.Get<TrickRef>(id)).ToList();
            defaultCustomizationKit = reference.Get<CustomizationKitRef>(defaultCustomizationKitId);
        }
		/// <summary>
		/// These three values have no resolved counterpart and are used as stored.
		/// </summary>
		public string monsterVehicle;
        public string monsterKit;
        public string seasons_tag;
    }
}
