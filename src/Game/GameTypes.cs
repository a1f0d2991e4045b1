/*
 * Shared game enums and a cheat request struct: achievement categories and kinds, advice kinds,
 * currency sources and types, and customization slots and types. These types hold no logic and
 * only name values used by other game code.
 */
namespace Game
{
    public enum AchievementCategory
    {
        Progress,
        Purchases,
        PVP,
        MBox,
        Skill
    }

    public enum AchievementType
    {
        CompleteTutorial,
        BeatTier,
        CloseTier,
        CloseAllTiers,
        WinNRacesTyped,
        LoseNRaces,
        LoseNRacesTyped,
        LoseNPVPRaces,
        LoseNPVPRacesTyped,
        PurchaseBike,
        LearnTrick,
        UpgradeBikeFull,
        UpgradeTrickFull,
        PurchaseEachTierBike,
        LearnEachTierTrick,
        PurchaseAllBikesInTier,
        LearnAllTricksInTier,
        WinNPVERaces,
        WinNPVPRaces,
        WinStreakTierN,
        WinNPVPRacesTyped,
        ObtainToken,
        ObtainNTokens,
        CompleteNBrackets,
        OpenNMBoxes,
        CrashNTimes,
        PerfectStartsN,
        NTapsOfType,
        AllTapsSame,
        WinNoHands,
        WinNSecMore,
        WinNSecLess,
        KeepLeadThroughoutRace,
        WinNPointsMore,
        WinByNPoints,
        WinByNPointsAdvantageOnJumps,
        WinDespiteSecondPlace,
        WinDespiteLowerStyleScore,
        WinNTotalPointsAdvantage,
        WinNMetersMore,
        WinNMetersLess,
        WinNMetersHigher,
        /// <summary>
        /// Follows the last achievement, so its value, 42, equals the number of achievement types
        /// declared above it.
        /// </summary>
        NUM
    }

    public enum Advice
    {
        Hire_Mechanic_After_Several_Loses,
        UpgradeTrick_After_Several_Freestyle_Loses,
        EquipTrick_After_New_Tier_Unlocked
    }

    /// <summary>
    /// Debug change request: the int fields carry amounts to add or spend and a tier to complete,
    /// the string fields name a PVE event to finish or an IAP to buy, and the bool fields switch on
    /// one-off actions.
    /// </summary>
    public struct Cheat
    {
        public int addHC;
        public int addSC;
        public int addXP;
        public int addRP;
        public int addLevel;
        public string finishPVEEvent;
        public int spendPVEEnergy;
        public int spendPVPEnergy;
        public int completeTier;
        public bool completeTutorial;
        public string buyIAP;
        public bool resetDailyCooldown;
        public bool grantMysteryBoxes;
        public bool resetUser;
    }

    public enum CurrencySource
    {
        IAP,
        TAPJOY,
        ADCOLONY,
        GAME
    }

    public enum CurrencyType
    {
        HC,
        SC,
        Token
    }

    public enum CustomizationSlot
    {
        Helmet,
        Jersey,
        Pants,
        Bike
    }

    public enum CustomizationType
    {
        /// <summary>
        /// Undefined comes first, so a default-initialized CustomizationType is Undefined.
        /// </summary>
        Undefined,
        Item,
        Kit
    }
}
