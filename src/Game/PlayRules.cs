/*
 * Applies the game's rules to a mutable PlayState: earning and spending currency, rewards,
 * nickname changes, tutorial progress, real-money purchases, store pricing and vehicle ownership.
 * Operations write straight into playState and look up configuration through the IReference and
 * the GameRef resolved from a code. Economy and reward events go to analytics only when the
 * Profile enables tracking. Many operations have a matching ...Validation method that fills a
 * PlayRulesValidationResult without changing state. Paid vehicle purchases and deliveries run
 * SinkCurrency, then InstallVehicle, then HandleBikePurchased, which updates achievements and
 * drops the starting bike.
 */
using System;
using System.Text.RegularExpressions;
using Zenmetor.JSON;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
#pragma warning disable 642 //Possible mistaken empty statement
namespace Game
{
    public partial class PlayRules : IPlayInfo
    {
        /// <summary>
        /// The player's whole mutable state. Almost every method here reads or writes it, so it
        /// must be assigned before any rule runs.
        /// </summary>
        private PlayState playState;
        /// <summary>
        /// Lookup for configuration entries (vehicles, events, IAPs, boxes). Clone passes it to the
        /// copy, so both instances share it.
        /// </summary>
        private IReference reference;
        /// <summary>
        /// Game-wide configuration resolved from the code given to the constructor or
        /// AssignReference. It supplies starting values, prices and offer settings.
        /// </summary>
        private GameRef gameCfg;
        /// <summary>
        /// Player profile. Only its trackAnalytics switch is read here, and it gates every
        /// analytics call in this class.
        /// </summary>
        private Profile profile;
        /// <summary>
        /// Switches raised around bulk setup steps: ignoreXpGrant during default state creation and
        /// ignoreAchievementsGrant during the automatic tutorial events.
        /// </summary>
        private Flags flags;

        #region General
		#region Constructors
        /// <summary>
        /// Builds rules for a brand-new player. The chained constructor runs first and assigns
        /// reference and gameCfg, which AssignDefaultPlayState needs. The null play it passes is
        /// then replaced by a fresh default state.
        /// </summary>
        public PlayRules(IReference reference, string gameRefCode, Profile profile)
            : this(reference, null, gameRefCode, profile)
        {
            AssignDefaultPlayState();
        }
        
        /// <summary>
        /// Wraps an existing play state without changing it. No defaults are applied, so play is
        /// used exactly as given, including null.
        /// </summary>
        public PlayRules(IReference reference, PlayState play, string gameRefCode, Profile profile)
        {
            this.reference = reference;
            // gameCfg is resolved once here. Changing the game configuration later requires
            // AssignReference.
            gameCfg = reference.Get<GameRef>(gameRefCode);
            playState = play;
            this.profile = profile;
        }
	#endregion
		
		#region Utilities
        /// <summary>
        /// Swaps the reference and re-resolves gameCfg from the new reference, so both stay
        /// consistent. playState is left untouched.
        /// </summary>
        public void AssignReference(IReference reference, string gameRefCode)
        {
            this.reference = reference;
            this.gameCfg = reference.Get<GameRef>(gameRefCode);
        }

        public void AssignPlayState(PlayState playState)
        {
            this.playState = playState;
        }
		
		public PlayState GetPlayState()
        {
            return playState;
        }
		
		public IReference GetReference() { return reference; }

		/// <summary>
		/// Rebuilds the play state by encoding it to a JSON string and decoding it back. The
		/// returned rules therefore work on a separate PlayState object, while reference and
		/// profile are shared with this instance.
		/// </summary>
		public PlayRules Clone()
        {
            var transferablePlayState = new PlayStateTransferable(playState);
            var jsonString = JSONCodec.Encode(transferablePlayState);
            // Deploy resolves the decoded data against the same reference this instance uses.
            var clonedPlayState = JSONCodec.Decode<PlayStateTransferable>(jsonString).Deploy(reference);
            // Uses the four-argument constructor, so the cloned state is kept instead of being
            // reset to defaults.
            return new PlayRules(reference, clonedPlayState, gameCfg.id, profile);
        }
		#endregion
					
		#region Economy
        /// <summary>
        /// Stamps the gain with the current UTC time. For tokens, that time decides which season's
        /// token is credited.
        /// </summary>
        private void AcquireCurrency(CurrencyType currency, int ammount, CurrencySource source)
        {
            AcquireCurrency(currency, ammount, source, DateTimeUtcNow());
        }
        
        /// <summary>
        /// Adds ammount of the given currency to the balance and then, when tracking is on, reports
        /// the gain with its source.
        /// </summary>
        private void AcquireCurrency(CurrencyType currency, int ammount, CurrencySource source, DateTime dateAcquired)
        {
            switch (currency)
            {
                case (CurrencyType.HC):
                    // Clamping keeps the balance inside 0..Int32.MaxValue. A negative ammount
                    // larger than the balance leaves 0: owning 30 and adding -50 gives 0.
                    playState.hardCurrencyOwned = Mathf.Clamp(playState.hardCurrencyOwned + ammount, 0, Int32.MaxValue);
                    break;
                case (CurrencyType.SC):
                    playState.softCurrencyOwned = Mathf.Clamp(playState.softCurrencyOwned + ammount, 0, Int32.MaxValue);
                    break;
                case (CurrencyType.Token):
                    // Tokens belong to a season, so the token credited depends on which season
                    // covers dateAcquired.
                    var season = GetSeasonByDate(dateAcquired);
                    if (season == null)
                    {
                        // With no season at that date nothing is credited, and this early return
                        // also skips the analytics report below.
                        return;
                    }
                    var token = season.token;
                    if (!playState.tokensOwned.ContainsKey(token))
                    {
                        playState.tokensOwned.Add(token, ammount);
                    }
                    else
                    {
                        // Token balances accumulate per token. A first gain creates the entry,
                        // later gains add to it.
                        playState.tokensOwned[token] = playState.tokensOwned[token] + ammount;
                    }
                    break;
            }

            // Analytics is sent only after the balance change. The default branch below throws for
            // a currency type the switch does not list.
            if (profile.trackAnalytics)
            {
                var analyticsContext = new Analytics.EconomyContext
                    {
                        currencyAmount = ammount,
                        currencySource = source,
                        currencyType = currency
                    };
                switch (currency)
                {
                    case (CurrencyType.HC):
                        Env.kontagent.ECO__HC_ACQUIRED(analyticsContext);
                        break;
                    case (CurrencyType.SC):
                        Env.kontagent.ECO__SC_ACQUIRED(analyticsContext);
                        break;
                    case (CurrencyType.Token):
                        Env.kontagent.ECO__TOKEN_ACQUIRED(analyticsContext);
                        break;
                    default:
                        throw new Exception("Unhandled state");
                }
            }
        }
        
        /// <summary>
        /// Spends currency on one item. The current season's token is passed along, or null outside
        /// a season, so token spending needs an ongoing season.
        /// </summary>
        private void SinkCurrency(ItemRef item, ItemCategory itemCatgeory, CurrencyType currency, int currencyAmmount)
        {
            var ongoingSeason = GetOngoingSeason();
            SinkCurrency(
                item,
                1,
                itemCatgeory,
                currency,
                currencyAmmount,
                ongoingSeason == null ? null : ongoingSeason.token);
        }

        /// <summary>
        /// Subtracts currencyAmmount from the chosen balance and, when tracking is on, reports the
        /// sink with item, category and item amount. The caller chooses the amount, including offer
        /// prices.
        /// </summary>
        private void SinkCurrency(ItemRef item, int itemAmount, ItemCategory itemCatgeory, CurrencyType currency, int currencyAmmount, TokenRef tokenCurrency)
        {
            switch (currency)
            {
                case (CurrencyType.HC):
                    // Balances clamp at 0, so spending more than owned leaves 0 and not a negative
                    // value: HC 20 minus 50 gives 0.
                    playState.hardCurrencyOwned = Mathf.Clamp(playState.hardCurrencyOwned -currencyAmmount, 0, Int32.MaxValue);
                    break;
                case (CurrencyType.SC):
                    playState.softCurrencyOwned = Mathf.Clamp(playState.softCurrencyOwned -currencyAmmount, 0, Int32.MaxValue);
                    break;
                case (CurrencyType.Token):
                    // A token the player has never held has no entry, and nothing is deducted for
                    // it.
                    if (playState.tokensOwned.ContainsKey(tokenCurrency))
                    {
                        playState.tokensOwned[tokenCurrency] = Mathf.Clamp(playState.tokensOwned[tokenCurrency] - currencyAmmount, 0, Int32.MaxValue);
                    }
                    break;
            }

            if (profile.trackAnalytics)
            {
                var analyticsContext = new Analytics.EconomyContext
                    {
                        currencyAmount = currencyAmmount,
                        currencyType = currency,
                        item = item,
                        itemCategory = itemCatgeory,
                        itemAmount = itemAmount
                    };
                switch (currency)
                {
                    case (CurrencyType.HC):
                        
                        Env.kontagent.ECO__HC_SINK(analyticsContext);
                        break;
                    case (CurrencyType.SC):
                        Env.kontagent.ECO__SC_SINK(analyticsContext);
                        break;
                    case (CurrencyType.Token):
                        Env.kontagent.ECO__TOKEN_SINK(analyticsContext);
                        break;
                    default:
                        throw new Exception("Unhandled state");
                }
            }
        }
				
		#endregion Economy

        #region Rewards
        /// <summary>
        /// Grants a reward according to the item's kind. Analytics is reported even when item is
        /// null, with a null item.
        /// </summary>
        private void AcquireReward(ItemRef item, ItemCategory itemCategory, int amount, DateTime dateGranted)
        {
            if (item != null)
            {
                // Currency items carry their own per-unit amount, which is multiplied by the
                // reward count: a currency item worth 50 granted 3 times adds 150.
                if (item is CurrencyItemRef)
                {
                    var currencyItem = item as CurrencyItemRef;
                    // Uses dateGranted and not the current time, so token rewards land in the
                    // season covering the grant date.
                    AcquireCurrency(currencyItem.currencyType, currencyItem.amount * amount, CurrencySource.GAME, dateGranted);
                }
                else if (item is VehicleRef)
                {
                    // Vehicles are granted at most once, and the amount is ignored. Ownership is
                    // matched by comparing the VehicleRef reference.
                    if (!playState.vehiclesOwned.Exists(v=>v.vehicle == item))
                    {
                        InstallVehicle(item as VehicleRef);
                    }
                }
                else
                {
                    // Every other item type is stacked into the inventory with the full amount.
                    PutItemsToInventory(item, amount);
                }
            }
            
            if (profile.trackAnalytics)
            {
                Env.kontagent.ECO__REWARD_RECEIVED(new Analytics.EconomyContext
                {
                    item = item,
                    itemCategory = itemCategory,
                    itemAmount = amount
                });
            }
        }
        #endregion

		#region Tapjoy
		/// <summary>
		/// Queues a pending notification for the given HC gain and returns it. The balance is not
		/// changed here; it grows only when GrantTapjoyCurrency is applied to the notification.
		/// </summary>
		public List<TapjoyConsumeNotification> ConsumeTJCurrency(int amount)
        {
            var tapjoyNotification = new TapjoyConsumeNotification
                {
                    gain_HC = amount,
                };            
            playState.pendingNotifications.Add(tapjoyNotification);
            return new List<TapjoyConsumeNotification> { tapjoyNotification };
        }

        /// <summary>
        /// Credits the notification's HC with the notification's own source. Each call adds the
        /// amount again.
        /// </summary>
        private void GrantTapjoyCurrency(TapjoyConsumeNotification notification)
        {
            AcquireCurrency(CurrencyType.HC, notification.gain_HC, notification.source);
        }
		#endregion Tapjoy
	
		#region Player Stories/Getting Started
        /// <summary>
        /// Resets playState to a new-player state taken from gameCfg. The order matters: the
        /// starting vehicle must be installed before it is selected, and tricks must be owned
        /// before one is equipped.
        /// </summary>
        private PlayState AssignDefaultPlayState()
        {
            // Raised for the whole setup, which calls InstallVehicle and its GrantXP, and lowered
            // again after UpdatePVPRaitings.
            flags.ignoreXpGrant = true;
            //reset
            playState = new PlayState();
            //set defaults
            playState.hardCurrencyOwned = gameCfg.newGame_HC;
            // The resources list starts filled to the caps.
            playState.softCurrencyOwned = gameCfg.newGame_SC;
            playState.level = 1;
            playState.resources = GetResourcesCaps();
            InstallVehicle(gameCfg.newGame_Vehicle);
            // vehiclesOwned was emptied by the reset, so index 0 is the vehicle just installed.
            SelectVehicle(playState.vehiclesOwned[0]);
            playState.staticEventGroupsUnLocked.Add(GetEventGroupForTier(1));           
            playState.staticEventGroupsUnLocked.Add(GetPVPGauntletGroup());

            #region initial garage
            // The player starts with the first grade of every configured starting trick.
            playState.tricksOwned = gameCfg.newGame_Tricks.Select(t => t.grades[0]).ToList();
            if (playState.tricksOwned.Count > 0)
            {
                // Only the first starting trick is equipped, in Slot1, and only when the
                // configuration lists at least one.
                EquipTrick(playState.tricksOwned[0].parentTrick, TrickSlot.Slot1);   
            }
            #endregion
            // All four PVP ratings start at 1200, and UpdatePVPRaitings then runs on them.
            playState.pvpRaiting_FreeStyle = 1200;
            playState.pvpRaiting_SpeedAndStyle = 1200;
            playState.pvpRaiting_Motocross = 1200;
            playState.pvpRaiting_StepUp = 1200;
            playState.tutorialState = TutorialState.RACING_RACE_1_EXPLAINING_BASICS;
            UpdatePVPRaitings();
            flags.ignoreXpGrant = false;
            // Starts the first-time buyer offer as a durable lasting ftboDurationHours from now.
            // CheckAndGrantFTBOffer consumes it on an HC IAP within that window.
            playState.durables.Add(new FTBOffer
                {
                    durableStarted = DateTimeUtcNow(),
                    durableToBeFinished = DateTimeUtcNow()+new TimeSpan(gameCfg.ftboDurationHours,0,0),
                    vehicleId = gameCfg.ftboVehicleId,
                    customizationId = gameCfg.ftboCustomizationId
                });
            return playState;
        }

        /// <summary>
        /// Per-session cleanup. An active ranked PVP event is dropped along with its win streak and
        /// every RankPointsBuff durable.
        /// </summary>
        public void StartSession()
        {
            if (playState.rankedPVPEvent != null)
            {
                playState.rankedPVPWinStreaks = 0;
                playState.durables.RemoveAll(d => d is RankPointsBuff);
                playState.rankedPVPEvent = null;
            }
            // A daily event still recorded as the last event is closed as a loss with placement
            // counters skipped, so a session cannot resume it.
            if (playState.lastEventState != null &&
                playState.lastEventState.eventRef != null &&
                playState.lastEventState.eventRef.parentEvtChain.isDaily)
            {
                FinishEvent(playState.lastEventState.eventRef, new EventSummary
                    {
                        winLose = WinLose.Lose,
                        skipPlacementCounters = true
                    });
            }
        }
        #endregion

        #region Nickname
        /// <summary>
        /// Applies the new nickname without checking it; ChangeNicknameValidation holds the format
        /// check. The HC price is charged only after the free changes are used up.
        /// </summary>
        public void ChangeNickname(string nickname)
        {
            playState.nickname = nickname;
            // Evaluated before the counter is incremented. With freeNickChanges = 1, the first
            // change (count 0) is free and the second (count 1) costs changePlayerNickNamePrice.
            if (!FreeNickChangeIsAvailable())
            {
                SinkCurrency(null, ItemCategory.nickname, CurrencyType.HC, gameCfg.changePlayerNickNamePrice);
            }
            // Counts every change, paid or free.
            playState.nicknameChanges++;
        }

        public bool FreeNickChangeIsAvailable()
        {
            return playState.nicknameChanges < gameCfg.freeNickChanges;
        }

        /// <summary>
        /// Checks only the nickname format. Balance and free-change state are not considered.
        /// </summary>
        public PlayRulesValidationResult ChangeNicknameValidation(string nickname)
        {
            var result = new PlayRulesValidationResult();
            
            if (!ValidateNickname(nickname))
            {
                result.SetError("Nickname is not valid: "+nickname);
            }
            return result;
        }

        public string GetNickname()
        {
            return playState.nickname;
        }

        /// <summary>
        /// Accepts 3 to 17 characters made only of ASCII letters, digits, underscores and spaces.
        /// "Ace Rider" passes, while "ab" and "A-1" fail.
        /// </summary>
        public bool ValidateNickname(string nickname)
        {
            if (String.IsNullOrEmpty(nickname))
            {
                return false;
            }

            // Length is checked on the raw string, so spaces count toward the 3..17 range.
            if (nickname.Length < GetMinNicknameLength() || nickname.Length > GetMaxNicknameLength())
            {
                return false;
            }

            // Spaces become underscores so the pattern below accepts them.
            nickname = nickname.Replace(' ', '_');
            // Matches any character outside letters, digits and underscore. A single match rejects
            // the nickname.
            var reegex = new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9_]");
            if (reegex.IsMatch(nickname))
            {
                return false;
            }
            return true;
        }

        public int GetMaxNicknameLength()
        {
            return 17;
        }

        public int GetMinNicknameLength()
        {
            return 3;
        }
        #endregion

        #region Tutorial
        /// <summary>
        /// Stores the new tutorial step and runs its side effects. Every call, at any step, also
        /// grants resources equal to the caps and applies the SC floors in EnsureToturialState.
        /// </summary>
        public void SaveTutorialState(TutorialState newState)
        {
            var previousState = playState.tutorialState;
            playState.tutorialState = newState;

            // The analytics call is made only when tracking is on. The rest of the SHOP_COMPLETE
            // handling below runs either way.
            if (profile.trackAnalytics)
            {
                if (newState == TutorialState.SHOP_COMPLETE)
                {
                    Env.mat.TUTORIAL__COMPLETED();
                }
            }

            // Finishing the tutorial completes the first story event automatically. It also
            // completes the first ladder event when the tutorial event t1_tutorial_m6 is already
            // complete.
            if (newState == TutorialState.SHOP_COMPLETE)
            {
                ReportAchievement(AchievementType.CompleteTutorial, 1);
                
                // The previous flag value is saved and restored afterwards, so the automatic
                // events grant no achievements while a caller's own setting is kept.
                var e = flags.ignoreAchievementsGrant;
                flags.ignoreAchievementsGrant = true;
                StartEvent(reference.Get<StaticEventRef>("t1_story_m1"));
                FinishEvent((reference.Get<StaticEventRef>("t1_story_m1")),new EventSummary(){skipPlacementCounters = true});
                if (IsEventComplete(reference.Get<StaticEventRef>("t1_tutorial_m6")))
                {
                    StartEvent(reference.Get<StaticEventRef>("t1_ladder_m1"));
                    FinishEvent((reference.Get<StaticEventRef>("t1_ladder_m1")), new EventSummary() { skipPlacementCounters = true });
                }
                flags.ignoreAchievementsGrant = e;
                Env.nanigans.TrackTutorialComplete();
            }

            if (newState == TutorialState.RACING_RACE_8_EXPLAINING_STUNTS)
            {
                // Reaching this step starts the timed bonus day1_tb.
                StartTimedBonus("day1_tb");
            }

            GrantResources(GetResourcesCaps());
            
            // Runs last so the SC floors apply after all other changes of this step.
            EnsureToturialState(newState);
        }
        /// <summary>
        /// Always reports success. No tutorial transition is rejected.
        /// </summary>
        public PlayRulesValidationResult SaveTutorialStateValidation(TutorialState newState)
        {
            var result = new PlayRulesValidationResult();
            result.SetNoError();
            return result;
        }
        /// <summary>
        /// Raises soft currency to a fixed floor at certain shop tutorial steps, so the player can
        /// afford the purchase the step asks for. It never lowers the balance: SC 400 at
        /// SHOP_PURCHASING_BIKE becomes 650, while 700 stays 700.
        /// </summary>
        public void EnsureToturialState(TutorialState state)
        {
            //safety checks, if no soft to buy stiff things, give him some (probably for people who got stuck in tutorial)
            if (state == TutorialState.SHOP_PURCHASING_BIKE && playState.softCurrencyOwned < 650)
            {
                // Floor for the bike purchase step.
                playState.softCurrencyOwned = 650;
            }
            // Floor for the first upgrade step.
            if (state == TutorialState.SHOP_EXPLAINING_UPGRADE_1 && playState.softCurrencyOwned < 550)
            {
                playState.softCurrencyOwned = 550;
            }
            
            // The trick step gets its floor only while trick t1t2 is not equipped.
            if (state == TutorialState.SHOP_EXPLAIN_TRICKS && playState.softCurrencyOwned < 550 && !GetEquippedTricks().Contains(Env.play.reference.Get<TrickRef>("t1t2")))
            {
                playState.softCurrencyOwned = 550;
            }
        }

        public TutorialState GetTutorialState()
        {
            return playState.tutorialState;
        }
        
        public bool IsTutorialComplete()
        {
            return playState.tutorialState == TutorialState.SHOP_COMPLETE;
        }

        /// <summary>
        /// Grants the PVP tutorial mystery box at two steps, then stores the step.
        /// </summary>
        public void SavePvpTutorialState(PvpTutorialState newState)
        {
            var magicBoxId = "mb_pvp_tut";
            // At this step the box is added even if one is already in the inventory. A missing
            // config entry is only logged.
            if (newState == PvpTutorialState.GRANT_SPECIAL_BOOST)
            {
                var magicBoxRef = reference.Get<MysteryBoxRef>(magicBoxId);
                if (magicBoxRef != null)
                {
                    PutItemToInventory(magicBoxRef);
                }
                else
                {
                    Debug.LogError("Can't find special mistery box");
                }
            }
            else if (newState == PvpTutorialState.BOOST_MESSAGE)
            {
                // At this step the box is added only when none is in the inventory, so the player
                // holds at least one for the message.
                var magicBoxRef = reference.Get<MysteryBoxRef>(magicBoxId);
                if (!IsItemInInventory(magicBoxRef))
                {
                    PutItemToInventory(magicBoxRef);
                }
            }
            // The step is stored whatever happened with the box.
            playState.pvpTutorialState = newState;
        }

        /// <summary>
        /// Always reports success.
        /// </summary>
        public PlayRulesValidationResult SavePvpTutorialStateValidation(PvpTutorialState newState)
        {
            var result = new PlayRulesValidationResult();
            result.SetNoError();
            return result;
        }
        #endregion
		         
        #region IAPs
        /// <summary>
        /// Counts the purchase and its price, grants the content, then resets the IAP buff.
        /// </summary>
        public void PurchaseIAP(IAPRef iap)
        {
            // Counters are updated before the content is granted, so GetPayerType inside this call
            // already sees the new spend.
            playState.iapsPurchased++;
            playState.realMoneySpent += iap.defaultPrice;
            switch (iap.gain_itemType)
            {
                case VGPItemType.None:
                    // A currency pack grants HC when gain_HC is positive and SC otherwise. A pack
                    // with gain_HC 0 and gain_SC 5000 adds 5000 SC.
                    var type = iap.gain_HC > 0 ? CurrencyType.HC : CurrencyType.SC;
                    AcquireCurrency(type,type == CurrencyType.HC ? iap.gain_HC : iap.gain_SC,CurrencySource.IAP );
                    playState.totalHCPurchased += iap.gain_HC;
                    playState.totalSCPurchased += iap.gain_SC;
                    if (type == CurrencyType.HC)
                    {
                        // Only HC packs can consume an ongoing first-time buyer offer.
                        CheckAndGrantFTBOffer();
                    }
                    break;
                case VGPItemType.Bike:
                    // The bike is installed and counted as purchased. This call does not check
                    // ownership; CanPurchaseVGP holds that check.
                    var vehicle = reference.Get<VehicleRef>(iap.gain_itemId);
                    InstallVehicle(vehicle);
                    HandleBikePurchased(vehicle);
                    break;
                case VGPItemType.MBox:
                    var mbox = reference.Get<MysteryBoxRef>(iap.gain_itemId);
                    PutItemToInventory(mbox);
                    break;
            }
            // Any existing IAPPurchaseBuff is replaced, so at most one exists. The new one's
            // countToBeFinished comes from pvpIAPBuffRacesCount. This happens for every IAP type.
            playState.durables.RemoveAll(i => i is IAPPurchaseBuff);
            playState.durables.Add(new IAPPurchaseBuff()
                {
                    countToBeFinished = gameCfg.pvpIAPBuffRacesCount
                });
        }

        /// <summary>
        /// The if body is empty. result carries whatever ValidateParam recorded about a missing
        /// iap.
        /// </summary>
        public PlayRulesValidationResult PurchaseIAPValidation(IAPRef iap)
        {
            var result = new PlayRulesValidationResult();
            if (this.ValidateParam(iap, "iap", result).result)
            {
                
            }
            return result;
        }

        /// <summary>
        /// Delivers the first-time buyer offer while its durable is ongoing. It removes the durable
        /// at the end, so the offer is granted once.
        /// </summary>
        private void CheckAndGrantFTBOffer()
        {
            var offer = GetFTBOffer();

            if (offer == null)
            {
                return;
            }

            // An owned offer vehicle is reused. Otherwise it is installed and counted as a
            // purchase, which can also remove the starting bike.
            var ftboVehicle = GetOwnedVehicleState(gameCfg.ftboVehicle);
            if (ftboVehicle == null)
            {
                InstallVehicle(gameCfg.ftboVehicle);
                ftboVehicle = GetOwnedVehicleState(gameCfg.ftboVehicle);
                HandleBikePurchased(gameCfg.ftboVehicle);
            }
            
            // The customization is installed and equipped only when the vehicle lacks it.
            if (!IsCustomizationOwnedByPlayer(ftboVehicle, gameCfg.ftboCustomization))
            {
                InstallCustomization(ftboVehicle, gameCfg.ftboCustomization);
                ftboVehicle.gearEquipped = gameCfg.ftboCustomization;
            }
            
            // The notification is queued whether or not anything new was installed.
            playState.pendingNotifications.Add(new FTBOfferNotification
                {
                    vehicleId = gameCfg.ftboVehicleId,
                    customizationId = gameCfg.ftboCustomizationId
                });
            playState.durables.Remove(offer);
        }
        #endregion
		
		#region Store Related
        /// <summary>
        /// Checks whether the player can pay the HC delivery price. SC is checked before HC.
        /// </summary>
        public Solvency CanPurchaseItemForcedDelivery(PricedRef item)
        {
            // The balance is owned currency minus the cost. A negative part means that currency
            // falls short.
            var balance = GetCurrencyOwned() - GetPurchaseItemForcedDevlieryCost(item);
            if (balance.SC < 0)
            {
                return Solvency.NotEnoughSC;
            }
            if (balance.HC < 0)
            {
                return Solvency.NotEnoughHC;
            }
            return Solvency.Solvent;
        }
        
        /// <summary>
        /// Checks affordability for the chosen payment method. SC shortfall is reported first, so a
        /// player short on both gets NotEnoughSC.
        /// </summary>
        public Solvency CanPurchaseItem(PricedRef item, Purchase purchase)
        {
            var balance = GetCurrencyOwned() - GetPurchaseItemCost(item, purchase); 
            if (balance.SC < 0)
            {
                return Solvency.NotEnoughSC;
            }
            if (balance.HC < 0)
            {
                return Solvency.NotEnoughHC;
            }
            return Solvency.Solvent;
        }

        /// <summary>
        /// Returns the price for one payment method, using offer prices only for ItemRef entries
        /// currently sold as an offer.
        /// </summary>
        public Paycount GetPurchaseItemCost(PricedRef item, Purchase purchase)
        {
            var isOffer = false;
            if (item is ItemRef)
            {
                isOffer = IsItemSoldAsOffer(item as ItemRef);
            }

            switch (purchase)
            {
                case Purchase.InstantByHC:
                    return new Paycount
                    {
                        HC = isOffer ? item.get_offerprice_HC() : item.get_price_HC(),
                    };
                case Purchase.DurableBySC:
                    return new Paycount
                    {
                        SC = isOffer ? item.get_offerprice_SC() : item.get_price_SC(),
                    };
                // Items obtained through FreeByRPLimit cost nothing.
                case Purchase.FreeByRPLimit:
                    return new Paycount();
            }
            // Reached for any Purchase value the switch does not list.
            throw new Exception("unhandled enum state");
        }

        public Paycount GetPurchaseItemForcedDevlieryCost(PricedRef item)
        {
            return new Paycount
            {
                HC = item.deliveryPrice_HC,
            };
        }
		
		public Paycount GetCurrencyOwned()
        {
            return new Paycount { 
                SC = GetSoftCurrencyOwned(), 
                HC = GetHardCurrencyOwned() 
            };
        }

        public int GetHardCurrencyOwned()
        {
            return playState.hardCurrencyOwned;
        }

        public int GetSoftCurrencyOwned()
        {
            return playState.softCurrencyOwned;
        }

        /// <summary>
        /// Classifies the player by total real money spent. Zero gives NonPayer, above
        /// iapWhaleFactor gives Whale, and anything else gives Payer. With a factor of 100, a spend
        /// of exactly 100 is still Payer.
        /// </summary>
        private PayerType GetPayerType()
        {
            if (playState.realMoneySpent == 0)
            {
                return PayerType.NonPayer;
            }
            if (playState.realMoneySpent > gameCfg.iapWhaleFactor)
            {
                return PayerType.Whale;
            }
            return PayerType.Payer;
        }

        /// <summary>
        /// Lists validated SC-granting IAPs visible to the player's payer type, sorted by that
        /// type's order field. A pack granting both SC and HC also appears in GetHardIAPs.
        /// </summary>
        public List<IAPRef> GetSoftIAPs()
        {
            var uPayerType = GetPayerType();
            var results = reference.GetAll<IAPRef>().Where(i =>
                {
                    // Visibility and order both switch on payer type. Any type not listed falls
                    // back to the NonPayer fields through the default label.
                    if (i.gain_SC != 0 && i.validated)
                    {
                        switch (uPayerType)
                        {
                            case (PayerType.NonPayer):
                            default:
                                return i.isVisible;
                            case (PayerType.Payer):
                                return i.isVisibleForPayers;
                            case (PayerType.Whale):
                                return i.isVisibleForWhales;
                        }
                    }
                    return false;
                }).ToList();
            results.Sort((a, b) =>
                {
                    switch (uPayerType)
                    {
                        case (PayerType.NonPayer):
                        default:
                            return (a.order.CompareTo(b.order));
                        case (PayerType.Payer):
                            return (a.orderForPayers.CompareTo(b.orderForPayers));
                        case (PayerType.Whale):
                            return (a.orderForWhales.CompareTo(b.orderForWhales));
                    }
                });
            return results;
        }
        
        /// <summary>
        /// Same as GetSoftIAPs but selects IAPs with a nonzero HC gain.
        /// </summary>
        public List<IAPRef> GetHardIAPs()
        {
            var uPayerType = GetPayerType();

            var results = reference.GetAll<IAPRef>().Where(i =>
                {
                    if (i.gain_HC != 0 && i.validated)
                    {
                        switch (uPayerType)
                        {
                            case (PayerType.NonPayer):
                            default:
                                return i.isVisible;
                            case (PayerType.Payer):
                                return i.isVisibleForPayers;
                            case (PayerType.Whale):
                                return i.isVisibleForWhales;
                        }
                        
                    }
                    return false;
                }).ToList();
            results.Sort((a, b) =>
                {
                    switch (uPayerType)
                    {
                        case (PayerType.NonPayer):
                        default:
                            return (a.order.CompareTo(b.order));
                        case (PayerType.Payer):
                            return (a.orderForPayers.CompareTo(b.orderForPayers));
                        case (PayerType.Whale):
                            return (a.orderForWhales.CompareTo(b.orderForWhales));
                    }
                });
            return results;
        }

        /// <summary>
        /// Returns the first ongoing first-time buyer offer, or null once it is used or expired.
        /// </summary>
        public FTBOffer GetFTBOffer()
        {
            return GetOngoingDurables<FTBOffer>().FirstOrDefault();
        }

        public PatchState GetSaleStateForGroup(PatchGroup group)
        {
            return reference.GetPatchStateForGroup(group.ToString());
        }

        public PatchState GetSaleStateForItem(PricedRef item)
        {
            return reference.GetPatchStateForEntity(item, "isOnSale");
        }

        /// <summary>
        /// Bike IAPs can be bought only when the bike is not owned. Currency and box IAPs are
        /// always allowed, and any other item type is refused.
        /// </summary>
        public bool CanPurchaseVGP(IAPRef iap)
        {
            switch (iap.gain_itemType)
            {
                case (VGPItemType.None):
                case (VGPItemType.MBox):
                    return true;
                case (VGPItemType.Bike):
                    return GetOwnedVehicleState(reference.Get<VehicleRef>(iap.gain_itemId)) == null;
            }
            return false;
        }
        #endregion
		
		#region Cars
        public VehicleState GetSelectedVehicle()
        {
            return GetOwnedVehicleState(playState.vehicleSelected);
        }
        
        public List<VehicleState> GetVehiclesOwned()
        {
            return playState.vehiclesOwned;
        }
        
        public List<VehicleRef> GetAllVehiclesInStore()
        {
            return reference.GetAll<VehicleRef>().FindAll(i => GetVehiclePurchaseState(i) != PurchaseState.Invisible);
        }
        
        public List<VehicleRef> GetAllVehiclesForTier(int tier)
        {
            return GetAllVehiclesInStore().Where(i => i.tier == tier).ToList();
        }
        
        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException when the vehicle has no chain for
        /// that category.
        /// </summary>
        public List<VehiclePartRef> GetVehicleUpgradeChain(VehicleRef vehicle, VehiclePart category)
        {
            return vehicle.upgradeChainsByCategory[category];
        }

        /// <summary>
        /// Matches by id and returns null when the vehicle is not owned.
        /// </summary>
        public VehicleState GetOwnedVehicleState(VehicleRef vehicle)
        {
            return playState.vehiclesOwned.Find(i => i.vehicle.id == vehicle.id);
        }

        /// <summary>
        /// Charges the vehicle's price, then installs it now or starts a delivery. A one-time offer
        /// used for the price is closed afterwards.
        /// </summary>
        public void PurchaseVehicle(VehicleRef vehicle, Purchase purchase)
        {
            var isOffer = IsItemSoldAsOffer(vehicle);
            switch (purchase)
            {
                case Purchase.InstantByHC:
                    SinkCurrency(vehicle, ItemCategory.vehicle, CurrencyType.HC, isOffer ? vehicle.get_offerprice_HC() : vehicle.get_price_HC());
                    InstallVehicle(vehicle);
                    HandleBikePurchased(vehicle);
                    break;
                case Purchase.DurableBySC:
                    SinkCurrency(vehicle, ItemCategory.vehicle, CurrencyType.SC, isOffer ? vehicle.get_offerprice_SC() : vehicle.get_price_SC());
                    // A nonzero delivery time turns an SC purchase into a timed delivery. Instant
                    // HC purchases never wait.
                    if (vehicle.deliveryTime_Mins != 0)
                    {
                        StartVehicleDelivering(vehicle);    
                    }
                    else
                    {
                        InstallVehicle(vehicle);
                        HandleBikePurchased(vehicle);    
                    }
                    break;
                case Purchase.FreeByRPLimit:
                default:
                    throw new Exception("unhandled enum state");
            }
            // Checked with the offer state captured before payment, so the offer that priced this
            // purchase is the one closed.
            if (isOffer)
            {
                CloseOneTimeOffer(GetRelatedActiveOffer(vehicle));
            }
        }
        
        /// <summary>
        /// The checks short-circuit, so the first one that fails stops the chain and its error
        /// stays in result. The if body is empty.
        /// </summary>
        public PlayRulesValidationResult PurchaseVehicleValidation(VehicleRef vehicle, Purchase purchase)
        {
            var result = new PlayRulesValidationResult();
            if (this.ValidateParam(vehicle, "vehicle", result).result &&
                ValidatePurchase(purchase, vehicle, result).result &&                
                ValidateVehicle(vehicle, ValidationCase.Purchase, result).result)
            {
                
            }
            return result;
        }

        /// <summary>
        /// Adds a delivery durable ending deliveryTime_Mins from now. 90 minutes gives a TimeSpan
        /// of 1 hour 30.
        /// </summary>
        public void StartVehicleDelivering(VehicleRef vehicle)
        {
            playState.durables.Add(new VehicleDelivery
            {
                durableStarted = DateTimeUtcNow(),
                durableToBeFinished = DateTimeUtcNow()+new TimeSpan(0,vehicle.deliveryTime_Mins,0),
                vehicle = vehicle.id
            });
        }

        /// <summary>
        /// Installs the delivered vehicle and queues a notification. This method does not remove
        /// the VehicleDelivery from durables.
        /// </summary>
        public void HandleVehicleDelivering(VehicleDelivery vehicleDelivery)
        {
            var deliveredVehicle = vehicleDelivery.Vehicle(reference);
            InstallVehicle(deliveredVehicle);
            HandleBikePurchased(deliveredVehicle);
            playState.pendingNotifications.Add(new VehicleDeliveryNotification
            {
                deliveredVehicle = vehicleDelivery.vehicle
            });
        }
        
        /// <summary>
        /// Ends a delivery early for the vehicle's HC delivery price, booked as a speedup. It
        /// removes the durable itself and queues no notification.
        /// </summary>
        public void ForceVehicleDelivering(VehicleDelivery vehicleDelivery)
        {
            var deliveredVehicle = vehicleDelivery.Vehicle(reference);
            SinkCurrency(deliveredVehicle, ItemCategory.speedup, CurrencyType.HC, deliveredVehicle.deliveryPrice_HC);
            playState.durables.Remove(vehicleDelivery);
            InstallVehicle(deliveredVehicle);
            HandleBikePurchased(deliveredVehicle);
        }

        /// <summary>
        /// The vehicle id stored in the delivery is resolved here, so a stale id fails at
        /// ValidateRef before the vehicle and force checks run.
        /// </summary>
        public PlayRulesValidationResult ForceVehicleDeliveringValidation(VehicleDelivery vehicleDelivery)
        {
            var result = new PlayRulesValidationResult();
            if (this.ValidateParam(vehicleDelivery, "vehicleDelivery", result).result)
            {
                
                var vehicle = reference.Find<VehicleRef>(vehicleDelivery.vehicle);
                if (ValidateRef(vehicle,"VehicleRef",vehicleDelivery.vehicle,result).result &&
                    ValidateVehicle(vehicle, ValidationCase.Delivery, result).result &&
                    ValidateForce(vehicle, result).result)
                {
                    
                }
            }
            return result;
        }

        /// <summary>
        /// Drops the starting bike once another vehicle is owned. When the starting bike is
        /// selected, the replacement is selected first, so the selection never points at a removed
        /// vehicle.
        /// </summary>
        private void RemoveDefaultBikeIfPresent(VehicleState selectionReplacement)
        {
            var defaultBikeOwned = playState.vehiclesOwned.Find(v=>v.vehicle == gameCfg.newGame_Vehicle);
            if (defaultBikeOwned != null)
            {
                if (GetSelectedVehicle() == defaultBikeOwned)
                {
                    SelectVehicle(selectionReplacement);
                }
                playState.vehiclesOwned.Remove(defaultBikeOwned);
            }
        }
        
        /// <summary>
        /// Must run after InstallVehicle, because the new vehicle's state becomes the replacement
        /// selection.
        /// </summary>
        private void HandleBikePurchased(VehicleRef vehicle)
        {
            ReportAchievement(AchievementType.PurchaseBike,1f);
            RemoveDefaultBikeIfPresent(GetOwnedVehicleState(vehicle));
            // Counts owned vehicles in the new vehicle's tier for the per-tier achievement.
            var count = playState.vehiclesOwned.Where(v => v.vehicle.tier == vehicle.tier).Count();
            ReportAchievementWithParam(AchievementType.PurchaseAllBikesInTier, vehicle.tier.ToString(), count);

            // Counts how many of tiers 1 to 5 have at least one owned vehicle. Owning tiers 1, 2
            // and 4 reports 3.
            int tiersOwned = 0;
            for (int i = 1; i <= 5; i++)
            {
                var v = playState.vehiclesOwned.Find(v1 => v1.vehicle.tier == i);
                if (v != null)
                {
                    tiersOwned++;
                }
            }
            ReportAchievement(AchievementType.PurchaseEachTierBike, tiersOwned);
        }

        /// <summary>
        /// Adds a default state for the vehicle to the owned list without checking for duplicates,
        /// then grants the vehicle's XP.
        /// </summary>
        public void InstallVehicle(VehicleRef vehicle)
        {
            var newVehicle = GetDefaultVehicleState(vehicle);
            // Equipped default parts are also recorded as owned.
            LangUtils.AddCollection(newVehicle.partsOwned, newVehicle.partsEquipped);
            playState.vehiclesOwned.Add(newVehicle);

            // A vehicle with a kit gets that kit installed if missing and always equipped.
            if (vehicle.kit != null)
            {
                if (!(IsCustomizationOwnedByPlayer(newVehicle, vehicle.kit)))
                {
                    InstallCustomization(newVehicle, vehicle.kit);
                }
                newVehicle.gearEquipped = vehicle.kit;
            }
            
            GrantXP(vehicle.grantXp);
        }

        /// <summary>
        /// Switches the selection and caches the tier before updating ratings. It then syncs the
        /// shared gear list with the kit state of the new and old vehicles.
        /// </summary>
        public void SelectVehicle(VehicleState vehicle)
        {
            // Captures the previous vehicle before the selection changes. It stays null on a first
            // selection.
            var archivedVehicle = playState.vehicleSelected == null ? null : GetSelectedVehicle();
            playState.vehicleSelected = vehicle.vehicle;
            playState.cached_selectedVehicleTier = vehicle.vehicle.tier;
            UpdatePVPRaitings();
            // A kit on the new vehicle is applied through EquipGearKit. With a decal or nothing
            // equipped, the shared gear list is cleared only when the previous vehicle had a kit,
            // and both branches below behave the same.
            if (IsKitEqipped(vehicle))
            {
                EquipGearKit(vehicle, vehicle.gearEquipped as CustomizationKitRef);                
            }
            else if (IsDecalEqipped(vehicle))
            {
                if (archivedVehicle != null && IsKitEqipped(archivedVehicle))
                {
                    playState.gearEquipped.Clear();
                }
            }
            else
            {
                if (archivedVehicle != null && IsKitEqipped(archivedVehicle))
                {
                    playState.gearEquipped.Clear();
                }
            }
        }
        
        /// <summary>
        /// Rejects a null vehicle and then checks ownership through ValidationCase.Own.
        /// </summary>
        public PlayRulesValidationResult SelectVehicleValidation(VehicleState vehicle)
        {
            var result = new PlayRulesValidationResult();
            if (this.ValidateParam(vehicle, "vehicle", result).result &&                
                ValidateVehicle(vehicle.vehicle, ValidationCase.Own, result).result)
            {
                
            }
            return result;
        }

        /// <summary>
        /// Tests equipped parts only. Parts that are owned but not equipped return false.
        /// </summary>
        public bool IsVehiclePartEquipped(VehicleState vehicle, VehiclePartRef vehiclePart)
        {
            return vehicle.partsEquipped.Contains(vehiclePart);
        }
        #endregion
    }
    #endregion
}
