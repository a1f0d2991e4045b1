/*
 * Data carriers for analytics reporting: a list of game screens, an economy transaction kind, and
 * plain structs that bundle what a navigation, purchase, economy, event, mystery box or PVP report
 * needs. The structs hold fields only and no logic. PVPContext nests an EventContext, so a PVP
 * report carries the same event profile, results and summary as an event report, plus the
 * opponent's play state.
 */
using Game;
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    public enum GameScreen
    {
        Main,
        Options,
        Profile,
        Garage,
        BikePreview,
        BikeStore,
        BikeStorePreview,
        TrickStore,
        Customize,
        WorldMap,
        CityMap,
        PVPScreen,
        BikeBoost,
        TrickBoost,
        Inventory,
        MboxStore,
        FuelRefill,
        PVEPostRace,
        PVPPreRace,
        PVPPostRace
    }
    public enum EconomyTransaction
    {
        ReceiveCurrency,
        SpendCurrency,
        ReceiveReward,
        ItemRecommend
    }

    /// <summary>
    /// Records one screen change, from one GameScreen to another.
    /// </summary>
    public struct NavigationContext
    {
        public GameScreen from;
        public GameScreen to;
    }

    public struct IAPContext
    {
        public IAPRef iap;
        public string origin;
        public string transactionId;
        public int failCode;
        public IAPRef recommendedIap;

        public enum Origin
        {
            BikeStore,
            TrickStore,
            PreRaceTrickScreen
        }
    }

    /// <summary>
    /// Item fields and currency fields sit side by side in one struct.
    /// </summary>
    public struct EconomyContext
    {
        public CurrencySource currencySource;

        public EntityRef item;
        public int itemAmount;
        public ItemCategory itemCategory;

        public CurrencyType currencyType;
        public int currencyAmount;
    }

    public struct EventContext
    {
        public EventProfile profile;
        public EventResults result;
        public EventSummary summary;
    }

    public struct MysteryBoxContext
    {
        public MysteryBoxRef mysteryBox;
        public List<PackageItemRef> drop;
        public string boxType_WTF;
    }
    
    public struct PVPContext
    {
        public EventContext evt;
        public PlayState oppState;
    }
}
