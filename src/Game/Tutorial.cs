/*
 * Drives a staged tutorial from a saved TutorialState. HandleState clears the current exclusions
 * and installs a fresh set of exclusion objects on Env.play.exclusions that hook races and UI
 * screens. Their callbacks later save the next state with Env.play.SaveTutorialState and call
 * HandleState again, so progress is a chain of callback-driven re-entries rather than a loop. The
 * FillExplain methods build in-race coaching whose closures hold per-jump, per-turn or per-stunt
 * state and chain a follow-up exclusion when a phase ends. StartCustomTutorialForEvent adds trick
 * coaching to later Freestyle and SpeedAndStyle events, with a start counter and a disabled flag
 * persisted through PlayerPrefs but read only on the first HandleState call.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Racing;
using Zenmetor.Localization;

namespace Game
{
    /// <summary>
    /// Tutorial mission-related logic
    /// </summary>
    public class Tutorial
    {
        /// <summary>
        /// Guards the one-time PlayerPrefs load in HandleState. Once set it stays true for this
        /// instance, so later calls keep using the in-memory values instead of rereading storage.
        /// </summary>
        private bool _saveLoaded = false;
        /// <summary>
        /// Number of trick-tutorial races started, persisted under the PlayerPrefs key
        /// jumpTutorialStartsCount. StartCustomTutorialForEvent sets it to 1 on the first trick
        /// race and increments it on later ones. Reaching 4 ends trick coaching even when fewer
        /// such races were completed.
        /// </summary>
        private int _jumpTutorialStartsCount;
        /// <summary>
        /// Backing field for tutorialDisabled, stored as 1 or 0 under the PlayerPrefs key
        /// tutorialDisabled.
        /// </summary>
        private bool _tutorialDisabled = false;

        /// <summary>
        /// When true, StartCustomTutorialForEvent returns at once. HandleState never reads this
        /// flag, so the state-driven steps still run.
        /// </summary>
        public bool tutorialDisabled
        {
            get
            {
                return _tutorialDisabled;
            }
            set
            {
                // PlayerPrefs is written only when the value really changes, so assigning the
                // current value again triggers no save.
                if (_tutorialDisabled != value)
                {
                    _tutorialDisabled = value;
                    SaveLocalTutorialInfo();
                }
            }
        }
        
        /// <summary>
        /// Entry point for every tutorial state. It wipes the hooks of the previous state, then
        /// installs the hooks for tutorialState. Many branches end by saving a later state and
        /// calling this method again, so one call can pass through several states in a row. For
        /// example, SHOP_CONGRATULATIONS saves SHOP_COMPLETE and recurses into it, which runs
        /// LockGlobalMapByTier. Callbacks that advance the state capture the tutorialState
        /// parameter, so they all read and change that same variable.
        /// </summary>
        public void HandleState(TutorialState tutorialState)
        {
            // Clears exclusions of the base Exclusion type first, so hooks from an earlier state
            // do not keep firing beside the new ones. Each recursive call repeats this clearing,
            // so only the hooks of the last state reached remain.
            RemoveExclusions<Exclusion>();
            // Both Env.kontagent fields are reset on every call, before any step for the new state
            // is reported.
            Env.kontagent.tutorialStepSt2 = "TUTORIAL_STEP_COMPLETED";
            Env.kontagent.tutorialStepSt3 = string.Empty;

            // Lazy load that happens once per instance, on the first call, after the exclusions
            // are cleared and before the switch. StartCustomTutorialForEvent reads the loaded
            // values, so it sees the stored ones only after this first call.
            if (!_saveLoaded)
            {
                LoadLocalTutorialInfo();
                _saveLoaded = true;
            }
            // Cases that skip ahead save the new state before recursing. A restart therefore
            // resumes at the state skipped to, not at the skipped one.
            switch (tutorialState)
            {
                case TutorialState.RACING_RACE_1_EXPLAINING_BASICS:
                    // Only this first racing state reports the tutorial-started event. Step 01 is
                    // reported separately when the overridden loading screen shows.
                    Env.kontagent.PROG__TUTORIAL_STARTED();
                    RacingExplainBasicsTutor(tutorialState);
                    break;
                case TutorialState.RACING_RACE_2_WITH_TRIVIAL_OPPONENT:
                    RacingWithTrivialOpponentTutor(tutorialState);
                    break;
                case TutorialState.SHOP_PURCHASING_BIKE:
                    {
                        // Looks up the configured starting vehicle among the owned vehicles.
                        // List.Find returns null when no owned vehicle matches, and that case
                        // skips the bike shop step entirely.
                        GameRef gameCfg = Env.play.reference.Get<GameRef>(Env.ids.gameRefCode);
                        VehicleState startVehicleState = Env.play.cgsRules.GetVehiclesOwned().Find(v => (v.vehicle == gameCfg.newGame_Vehicle));
                        if (startVehicleState == null)
                        {
                            // Adding 1 moves to the next member in TutorialState declaration
                            // order, so this relies on the enum listing its states in tutorial
                            // order.
                            tutorialState = tutorialState + 1;
                            Env.play.SaveTutorialState(tutorialState);
                            HandleState(tutorialState);
                            return;
                        }

                        // If the vehicle named by Env.play.config.ftboVehicle is already owned, it
                        // is selected and the purchase lesson is skipped the same way.
                        VehicleState ftuhVehicle = Env.play.info.GetOwnedVehicleState(Env.play.config.ftboVehicle);
                        if (ftuhVehicle != null)
                        {
                            Env.play.SelectVehicle(ftuhVehicle);
                            tutorialState = tutorialState + 1;
                            Env.play.SaveTutorialState(tutorialState);
                            HandleState(tutorialState);
                            return;
                        }
                        // From here the store flow is set up. The post-race screen, the loading
                        // screen and the bike store selection each report their own step when
                        // shown or used.
                        AddExclusion(new UI_PostRaceScreenHandler()
                        {
                            onShow = () =>
                            {
                                Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._29_M2_POSTRACE);
                            }
                        });
                        // Playhaven placements and item badges stay off for this whole state. The
                        // store-open handler below briefly lifts the placement exclusion.
                        AddExclusion(new UI_DisablePlayhavenPlacements());
                        AddExclusion(new UI_DisableItemsBadges());
                        // The loading screen override shows the bike-purchase hint. It stays in
                        // place until the race-start hook below removes it.
                        AddExclusion(new UI_OverrideLoadingScreen()
                        {
                            OnShow = () =>
                            {
                                Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._30_LOADSCREEN);
                            },
                            TutorialHintText = Strings.GetParticularString("Tutorial_message_bike_purchase",
                                    "You're not even half-bad! I expected worse. Time to get yourself a bike, then. Let's head to the Store and purchase one, if you want to be in the team.")
                        });
                        AddExclusion(new UI_BikesStoreItemSelected() { onItemSelected = () =>
                            {
                                Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._31_BIKE_SELECT);
                            }});
                        AddExclusion(new Race_DisablePauseMenu());
                        // Removing UI_OverrideLoadingScreen when a race starts keeps the purchase
                        // hint off later loading screens while this state is active.
                        AddExclusion(new Race_HandleStart() { onRaceStarted = () => {
                            RemoveExclusions<UI_OverrideLoadingScreen>();
                        }
                    });
                        // Opens the UI at the store scroller instead of the default entry screen.
                        AddExclusion(new UI_OverrideUIEntryPoint() { entryPoint = UIScreen.STORE_SCROLLER });
                        // Narrows the tier 1 store list to three ids. FindAll keeps each vehicle
                        // whose id equals one of the listed strings, so an id absent from tier 1
                        // just yields fewer items. The resulting order follows
                        // GetAllVehiclesForTier, not this array.
                        AddExclusion(new UI_OverrideBikesStore()
                        {
                            bikesStore = Env.play.info.GetAllVehiclesForTier(1).FindAll(
                                    bikeref =>
                                    {
                                        foreach (string bikeId in new string[] { "t1b1", "t1b2", "t1b3" })
                                        {
                                            if (bikeref.id == bikeId) return true;
                                        }

                                        return false;
                                    })
                        });

                        // Buttons that leave the bike shop, refill, or open the two PvP modes are
                        // made inactive while the bike purchase button is emphasized.
                        InactivateUIElements(new UIElement[] { UIElement.BIKESHOP_BACK_BTN, UIElement.TOPPLATE_REFILL, UIElement.PVP_FRESTYLE_BTN, UIElement.PVP_SPEED_N_STYLE_BTN });
                        EmphasizeUIElement(UIElement.STORE_PURCHASE_BIKE);
                        // When the store opens, the UI_DisablePlayhavenPlacements exclusion is
                        // removed only around the Env.playhaven.Handle_TutorialStart call, then
                        // added back.
                        AddExclusion(new UI_BikesStoreOpenHandler()
                        {
                            onStoreOpened = () =>
                            {
                                RemoveExclusions<UI_DisablePlayhavenPlacements>();
                                Env.playhaven.Handle_TutorialStart();
                                AddExclusion(new UI_DisablePlayhavenPlacements());
                            },
                        });
                        // Buying a bike and choosing to drive one both report step 32 and advance
                        // one state. The callbacks share the captured tutorialState, so each one
                        // increments the same variable before saving and recursing.
                        AddExclusion(new Game_BikePurchasedHandler()
                        {
                            onBikePurchased = () =>
                            {
                                Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._32_BIKE_PURCHASED);
                                tutorialState = tutorialState + 1;
                                Env.play.SaveTutorialState(tutorialState);
                                HandleState(tutorialState);
                            },
                            onBikeDrive = () =>
                            {
                                Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._32_BIKE_PURCHASED);
                                tutorialState = tutorialState + 1;
                                Env.play.SaveTutorialState(tutorialState);
                                HandleState(tutorialState);
                            }
                        });
                        // Garage tooltip that is shown after the purchase, once the player is back
                        // on the garage screen.
                        AddExclusion(new UI_TutorialGirlTooltip()
                        {
                            screen = UIScreen.GARAGE,
                            textLocalized = Strings.GetParticularString("Tutorial_message_after_bike_purchased",
                                "Good choice! Not that it's the best bike in the world, but it'll do for a while. Let's put this thing to test!")
                        });
                        // Alternative route through UI_TutorialFTBOffer. Equipping a bike from it
                        // shows the garage, reports step 32 and advances the state exactly as a
                        // purchase does.
                        AddExclusion(new UI_TutorialFTBOffer()
                        {
                            onBikeEquipped = () =>
                            {
                                // The garage screen is shown before the state changes, so the next
                                // state's hooks are installed while the garage is already visible.
                                GUIManager.Instance.GarageScreen.Show();
                                Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._32_BIKE_PURCHASED);
                                tutorialState = tutorialState + 1;
                                Env.play.SaveTutorialState(tutorialState);
                                HandleState(tutorialState);
                            }
                        });
                    }
                    break;
                // Race 3 setup is delegated to RacingWithStoryOpponent1Tutor. Item badges stay
                // disabled while it runs.
                case TutorialState.RACING_RACE_3_WITH_HARD_POSSIBLE_OPPONENT:
                    AddExclusion(new UI_DisableItemsBadges());
                    RacingWithStoryOpponent1Tutor(tutorialState);
                    break;
                case TutorialState.SHOP_EXPLAINING_UPGRADE_1:
                    // Skips the upgrade lesson when the selected vehicle already has the second
                    // part of its engine upgrade chain equipped. For example, a two-part chain
                    // with the second part equipped skips. A one-part chain never skips, because
                    // the Count check stops the lookup of index 1.
                    VehicleState selectedVehicle = Env.play.cgsRules.GetSelectedVehicle();
                    List<VehiclePartRef> engineChain = Env.play.cgsRules.GetVehicleUpgradeChain(selectedVehicle.vehicle, VehiclePart.Engine);
                    if (engineChain.Count > 1 && selectedVehicle.partsEquipped.Contains(engineChain[1]))
                    {
                        tutorialState = tutorialState + 1;
                        Env.play.SaveTutorialState(tutorialState);
                        HandleState(tutorialState);
                        return;
                    }
                    // The rest of this case keeps the player in the garage. It funnels them first
                    // to the upgrades button, then to the upgrade purchase button.
                    AddExclusion(new UI_PostRaceScreenHandler()
                    {
                        onShow = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._47_M3_POSTRACE);
                        }
                    });
                    // The UI opens on the garage rather than its default entry screen for this
                    // lesson.
                    AddExclusion(new UI_OverrideUIEntryPoint() { entryPoint = UIScreen.GARAGE });
                    AddExclusion(new Race_DisablePauseMenu());
                    AddExclusion(new UI_DisablePlayhavenPlacements());
                    AddExclusion(new UI_DisableItemsBadges());
                    // Tooltip explaining the upgrade. Closing it reports step 48.
                    AddExclusion(new UI_TutorialGirlTooltip()
                    {
                        screen = UIScreen.GARAGE,
                        textLocalized = Strings.GetParticularString("Tutorial_message_explain_upgrade",
                            "You see, that guy's bike is a bit too fast for you. Don't worry, though, let's just upgrade your ride and give it more power."),
                        onClosed = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._48_UPGRADE_POPUP_CLICK);
                        }
                    });
                    // Other garage exits are made inactive, including the upgrades back button,
                    // which is reactivated only after a purchase.
                    InactivateUIElements(new UIElement[]
                        {
                            UIElement.GARAGE_BACK_BTN,
                            UIElement.GARAGE_BIKES_BTN,
                            UIElement.GARAGE_CUSTOM_BTN,
                            UIElement.GARAGE_SKILLS_BTN,
                            UIElement.PVP_RE_EQUIP_TRICKS_BTN,
                            UIElement.GARAGE_NEXT_BTN,
                            UIElement.UPGRADES_BACK_BTN,
                            UIElement.TOPPLATE_REFILL
                        });
                    // Emphasis goes on the upgrades button, and an extra handler on it reports
                    // step 49 when pressed.
                    EmphasizeUIElement(UIElement.GARAGE_UPGRADES_BTN);
                    AddExclusion(new UI_ExtendUIElementHandler()
                    {
                        element = UIElement.GARAGE_UPGRADES_BTN,
                        onPressed = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._49_UPGRADES_CLICK);
                        }
                    });
                    // The purchase button is emphasized and the upgrade scroller made inactive, so
                    // the upgrade shown first is the one the player buys.
                    EmphasizeUIElement(UIElement.STORE_PURCHASE_UPGRADE);
                    InactivateUIElement(UIElement.UPGRADES_SCROLLER);
                    // After a purchase the state is saved as RACING_RACE_8_EXPLAINING_STUNTS, but
                    // HandleState is not called yet. The back-button handler added inside calls it
                    // later with the captured tutorialState, which by then holds RACE_8. The
                    // purchase handler removes itself at the end, so a further purchase does not
                    // repeat these steps.
                    AddExclusion(new Game_UpgradePurchaseHandler()
                    {
                        onPurchased = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._50_UPGRADE_PURCHASED);
                            // Forces the daily bonus placement onto the race map screen now that
                            // the upgrade lesson is done.
                            AddExclusion(new UI_ForceDailyBonusPlacement{ screen = GUIManager.GUIScreenType.RaceMap});
                            tutorialState = TutorialState.RACING_RACE_8_EXPLAINING_STUNTS;
                            Env.play.SaveTutorialState(tutorialState);
                            // The back button and scroller come back, and emphasis moves from the
                            // purchase button to the back button to lead the player out.
                            ActivateUIElement(UIElement.UPGRADES_BACK_BTN);
                            ActivateUIElement(UIElement.UPGRADES_SCROLLER);

                            UnEmphasizeUIElement(UIElement.STORE_PURCHASE_UPGRADE);
                            EmphasizeUIElement(UIElement.UPGRADES_BACK_BTN);
                            AddExclusion(new UI_ExtendUIElementHandler
                            {
                                element = UIElement.UPGRADES_BACK_BTN,
                                onPressed = () =>
                                {
                                    // Both back-button highlights are cleared before HandleState
                                    // runs, because its clearing step removes exclusions but is
                                    // not shown to touch emphasis.
                                    UnEmphasizeUIElement(UIElement.UPGRADES_BACK_BTN);
                                    UnEmphasizeUIElement(UIElement.GARAGE_BACK_BTN);
                                    HandleState(tutorialState);
                                }
                            });
                            RemoveExclusions<Game_UpgradePurchaseHandler>();
                        }
                    });
                    break;
                // Race states 4 to 7 and the second upgrade lesson have no content of their own.
                // Each is redirected to RACING_RACE_8_EXPLAINING_STUNTS and saved, so a save made
                // in any of them resumes at race 8.
                case TutorialState.RACING_RACE_4_MX:
                case TutorialState.RACING_RACE_5_MX:
                case TutorialState.SHOP_EXPLAINING_UPGRADE_2:
                case TutorialState.RACING_RACE_6_MX:
                case TutorialState.RACING_RACE_7_MX:
                    tutorialState = TutorialState.RACING_RACE_8_EXPLAINING_STUNTS;
                    Env.play.SaveTutorialState(tutorialState);
                    HandleState(tutorialState);
                    break;
                // Race 8 state. A garage tooltip tells the player to beat the next story opponent;
                // closing it reports step 51 and emphasizes the garage next button.
                case TutorialState.RACING_RACE_8_EXPLAINING_STUNTS:
                    AddExclusion(new UI_DisableItemsBadges());
                    AddExclusion(new UI_ForceDailyBonusPlacement{ screen = GUIManager.GUIScreenType.RaceMap});
                    AddExclusion(new UI_TutorialGirlTooltip()
                    {
                        screen = UIScreen.GARAGE,
                        textLocalized = Strings.GetParticularString("Tutorial_message_qualification",
                            "Keep practicing to beat you next story opponent to participate in Freestyle and Speed and Style missions"),
                        onClosed = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._51_POPUP_CLICK);
                            EmphasizeUIElement(UIElement.GARAGE_NEXT_BTN);
                        }
                    });
                    // The shortcut leads to the local map of the tier 1 event group.
                    AddExclusion(new UI_ShortcutToLocalMap
                    {
                        eventGroup = Env.play.info.GetEventGroupForTier(1)
                    });
                    // The skills and PvP buttons are made inactive, and the handlers below add a
                    // locked-feature message to the skills and PvP buttons.
                    InactivateUIElements(new UIElement[]
                        {
                            UIElement.GARAGE_SKILLS_BTN,
                            UIElement.PVP_BTN,
                            UIElement.PVP_GO_RACE_BTN
                        });
                    // Reports step 52 when the garage next button is pressed.
                    AddExclusion(new UI_ExtendUIElementHandler()
                    {
                        element = UIElement.GARAGE_NEXT_BTN,
                        onPressed = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._52_GARAGE_NEXT);
                        }
                    });
                    AddExclusion(new UI_ExtendUIElementHandler()
                        {
                            element = UIElement.GARAGE_SKILLS_BTN,
                            onPressed = () =>
                            {
                                UIMessages.CreateTutorialGirlMessage(new UI_TutorialGirlTooltip { screen = UIScreen.GARAGE },
                                    Strings.GetParticularString("Tutorial_message_tricks_locked", "Beat your next Story opponent to unlock Tricks"),
                                    () => {});
                            }
                        });
                    // The tier 1 map is overridden to list the three chains named below, and PvP
                    // is hidden on it.
                    StaticEventGroupRef tier1events = Env.play.info.GetEventGroupForTier(1);
                    AddExclusion(new UI_OverrideEventGroupState()
                        {
                            OverridesStatEventChains = new List<StaticEventChainRef>
                            {
                                Env.play.reference.Get<StaticEventChainRef>("t1_story"),  
                                Env.play.reference.Get<StaticEventChainRef>("t1_expo"),  
                                Env.play.reference.Get<StaticEventChainRef>("t1_ladder")
                            },
                            OverridesStatEventGroup = tier1events
                        });
                    AddExclusion(new UI_HidePVPOnMap());
                    // Adds the locked-PvP message handlers to both PvP buttons.
                    ExtendLockedPVPButtons();
                    break;
                // Trick shop lesson. The finish hook of the first trick race in
                // FillTutorialForFirstTricksExplain leads here.
                case TutorialState.SHOP_EXPLAIN_TRICKS:
                    AddExclusion(new UI_DisableItemsBadges());
                    FillTutorialForTricksShop();
                    break;
                // Final tutorial state. End callbacks and completion steps are sent here, then the
                // state becomes SHOP_COMPLETE and is saved, so later HandleState calls land in the
                // SHOP_COMPLETE case instead of repeating these reports.
                case TutorialState.SHOP_CONGRATULATIONS:
                    AddExclusion(new UI_DisablePlayhavenPlacements());
                    AddExclusion(new UI_DisableItemsBadges());
                    AddExclusion(new UI_OverrideUIEntryPoint { entryPoint = UIScreen.GARAGE });
                    RemoveExclusions<UI_DisablePlayhavenPlacements>();
                    // Env.playhaven.Handle_TutorialEnd pairs with the Handle_TutorialStart call
                    // made when the store opened during the bike purchase lesson.
                    Env.playhaven.Handle_TutorialEnd();
                    // Notify Tapjoy about finishing tutorial.
                    Env.tapjoy.SendActionId();
                    Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._64_TUTORIAL_COMPLETE);
                    Env.kontagent.PROG__TUTORIAL_COMPLETED();
                    tutorialState = TutorialState.SHOP_COMPLETE;
                    Env.play.SaveTutorialState(tutorialState);
                    HandleState(tutorialState);
                    break;
                // CUSTOM_TUTORIAL installs nothing beyond the clearing done at the top of
                // HandleState.
                case TutorialState.CUSTOM_TUTORIAL:
                    break;
                // After completion, the only hooks added are those of the tier 1 lock.
                // LockGlobalMapByTier adds them only while the tier 1 story chain is unfinished.
                case TutorialState.SHOP_COMPLETE:
                    LockGlobalMapByTier();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Both PvP buttons get the same locked message on the garage screen. The race 3 setup and
        /// the race 8 state call this.
        /// </summary>
        private void ExtendLockedPVPButtons()
        {
            AddExclusion(new UI_ExtendUIElementHandler()
            {
                element = UIElement.PVP_BTN,
                onPressed = () =>
                {
                    UIMessages.CreateTutorialGirlMessage(new UI_TutorialGirlTooltip { screen = UIScreen.GARAGE },
                        Strings.GetParticularString("Tutorial_message_pvp_locked", "Win more races to unlock Online PvP"),
                        () => { });
                }
            });
            AddExclusion(new UI_ExtendUIElementHandler()
            {
                element = UIElement.PVP_GO_RACE_BTN,
                onPressed = () =>
                {
                    UIMessages.CreateTutorialGirlMessage(new UI_TutorialGirlTooltip { screen = UIScreen.GARAGE },
                        Strings.GetParticularString("Tutorial_message_pvp_locked", "Win more races to unlock Online PvP"),
                        () => { });
                }
            });
        }

        /// <summary>
        /// Keeps the tutorial's local-map shortcut while tier 1 is unfinished. The finish hook
        /// compares the last event state with the last event of the tier 1 story chain, and a win
        /// there clears all exclusions, which removes this lock as well. If tier 1 is already
        /// complete, nothing is added.
        /// </summary>
        private void LockGlobalMapByTier()
        {
            if (!IsTierComplited(1))
            {
                // Requires the tier 1 group to hold a story chain with at least one event.
                // List.Find returns null when no chain is marked isStory, and Last() throws on an
                // empty sequence.
                var chain = Env.play.info.GetEventGroupForTier(1).chains.Find(ch => ch.isStory);
                StaticEventRef endTier1Event = chain.events.Last();
                AddExclusion(new Race_HandleFinish
                {
                    onRaceFinished = () =>
                    {
                        // Each nested check guards the next member access. All four must hold
                        // before the clear happens, so a loss or a different event leaves the lock
                        // in place.
                        if (Env.play.currentEventResults.playerResult.won)
                            if (Env.play.state.lastEventState != null)
                                if (Env.play.state.lastEventState.eventRef != null)
                                    if (Env.play.state.lastEventState.eventRef == endTier1Event)
                                    {
                                        RemoveExclusions<Exclusion>();
                                    }
                    }
                });
                // The shortcut exclusion points at the same tier 1 event group used by the race 8
                // state.
                AddExclusion(new UI_ShortcutToLocalMap
                {
                    eventGroup = Env.play.info.GetEventGroupForTier(1)
                });
            }
        }

        /// <summary>
        /// Called when an event starts. It returns early when the tutorial is disabled, when the
        /// given state is before RACING_RACE_8 in enum order, or for PvP events. Otherwise it
        /// removes the pause-menu block. For Freestyle and SpeedAndStyle races it then picks the
        /// trick lesson from how many such races were completed. Other race modes get only the
        /// pause-menu change.
        /// </summary>
        public void StartCustomTutorialForEvent(EventProfile startedEvent, TutorialState tutorState)
        {
            if (tutorialDisabled)
                return;
            if (tutorState < TutorialState.RACING_RACE_8_EXPLAINING_STUNTS ||
                startedEvent.evtType == EventProfile.Type.PVP)
                return;
            // Number of trick races that carry coaching. Worked cases: 0 completed gives the
            // first-trick lesson and sets the start count to 1. 2 completed gives
            // FillTutorialForTricksExplain(3, false). 3 completed gives raceNum 4 with lastRace
            // true. 4 or more completed, or 4 or more recorded starts, ends coaching.
            int tricksTutorCount = 4;
            RemoveExclusions<Race_DisablePauseMenu>();
            switch (startedEvent.evt.rules.raceMode)
            {
                case RaceMode.SpeedAndStyle:
                case RaceMode.Freestyle:
                    {
                        // Passing tricksTutorCount as maxCount lets the count stop at 4, which is
                        // enough for the comparison below.
                        int tricksRacesCompleted = CompletedEventsOfTypes(new RaceMode[] { RaceMode.Freestyle, RaceMode.SpeedAndStyle }, tricksTutorCount);
                        // Either limit ends coaching, so a player who starts trick races without
                        // completing them still stops being coached after four starts. All
                        // exclusions are cleared, then LockGlobalMapByTier re-adds the map lock if
                        // tier 1 is still unfinished.
                        if (tricksRacesCompleted >= tricksTutorCount || _jumpTutorialStartsCount >= tricksTutorCount)
                        {
                            RemoveExclusions<Exclusion>();
                            LockGlobalMapByTier();
                            return;
                        }
                        // The start count is saved right away, so it survives a restart even if
                        // this race is never finished.
                        if (tricksRacesCompleted == 0)
                        {
                            FillTutorialForFirstTricksExplain();
                            _jumpTutorialStartsCount = 1;
                            SaveLocalTutorialInfo();
                        }
                        else
                        {
                            // raceNum is the completed count plus 1. That matches the 1-based race
                            // numbers used to index the step arrays in
                            // FillTutorialForTricksExplain and FillExplainStunt.
                            FillTutorialForTricksExplain(tricksRacesCompleted + 1, tricksRacesCompleted >= (tricksTutorCount - 1));
                            ++_jumpTutorialStartsCount;
                            SaveLocalTutorialInfo();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Counts completed events across all run chains whose race mode appears in raceTypes. The
        /// maxCount check runs after each event, so counting stops as soon as maxCount is reached,
        /// and a maxCount of zero or less counts everything. For example, with maxCount 4 and
        /// chains holding 2 and 5 matching events, it returns 4 partway through the second chain. A
        /// mode listed twice in raceTypes counts a matching event twice.
        /// </summary>
        private int CompletedEventsOfTypes(RaceMode[] raceTypes, int maxCount)
        {
            int foundRacesCount = 0;
            for (int j = 0; j < Env.play.state.staticEventChainsRunned.Count; ++j)
            {
                StaticEventChainState eventChain = Env.play.state.staticEventChainsRunned[j];
                for (int i = 0; i < eventChain.eventsCompleted.Count; ++i)
                {
                    for (int raceModeId = 0; raceModeId < raceTypes.Length; ++raceModeId)
                    {
                        if (eventChain.eventsCompleted[i].rules.raceMode == raceTypes[raceModeId])
                        {     
                            ++foundRacesCount;
                        }
                    }
                    if (maxCount > 0 && foundRacesCount >= maxCount)
                    {
                        return foundRacesCount;
                    }
                }
            }

            return foundRacesCount;
        }

        /// <summary>
        /// True only when the player has a run state for the tier's story chain that lists the
        /// chain's last event as completed. It returns false straight away when no chains have been
        /// run. Unlike LockGlobalMapByTier, it uses First(), which throws InvalidOperationException
        /// when no chain is marked isStory.
        /// </summary>
        private bool IsTierComplited(int tierNum)
        {
            if (Env.play.state.staticEventChainsRunned.Count <= 0)
                return false;
            var eventGroup = Env.play.info.GetEventGroupForTier(tierNum);
            StaticEventChainRef storyChain = eventGroup.chains.First(ch => ch.isStory);
            StaticEventRef lastStoryTier1Event = storyChain.events.Last();
            // Run states are matched by chain reference. A missing entry, where Find returns null,
            // means the story chain was never started and yields false.
            var eventsCompleted = Env.play.state.staticEventChainsRunned.Find(secs => secs.eventChain == storyChain);
            return (eventsCompleted != null) ? 
                eventsCompleted.eventsCompleted.Contains(lastStoryTier1Event) : false;
        }

        /// <summary>
        /// First trick race. It sets up the start explanation, stunt coaching from race 1, jump 1,
        /// and a finish hook that moves the tutorial to SHOP_EXPLAIN_TRICKS.
        /// </summary>
        private void FillTutorialForFirstTricksExplain()
        { 
            Race_ExplainStart explainEx = new Race_ExplainStart();
            explainEx.autoStartOnFail = true;
            explainEx.onPlayerCountdown = (cnt) =>
                {
                    // At countdown value 3 the game is frozen and three panels are shown in
                    // sequence. Each panel's close callback hides it and opens the next, and only
                    // the last one restores normal time.
                    if (cnt == 3)
                    {
                        MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                        TutorialPanel.Show(TutorialPanel.Preset_Popup3_1, () =>
                        {
                            TutorialPanel.Hide();
                            TutorialPanel.Show(TutorialPanel.Preset_Popup3_2, () =>
                            {
                                TutorialPanel.Hide();
                                TutorialPanel.Show(TutorialPanel.Preset_Popup3_3, () =>
                                {
                                    TutorialPanel.Hide();
                                    MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
                                });
                            });
                        });
                    }
                };
            // A failed start is reported as step 54.
            explainEx.onPlayerFailStart = () =>
                {
                    Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._54_M4_START_FAIL);
                };
            AddExclusion(explainEx);
            AddExclusion(new Race_HandleStart
                {
                    onRaceStarted = () => 
                    {
                        Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._53_M4_BEGIN);
                    }
                });
            // Score counting control and mistap handling are adjusted for the lesson. The stunt
            // exclusion below removes the score-control exclusion again once the stunt's score is
            // maxed.
            AddExclusion(new Race_DisableScoreCountControl());
            AddExclusion(new Race_IgnoreMisstap());
            // Stunt coaching starts at race 1, jump 1 with secondTrick false, and chains follow-up
            // stunts because continueExplaines is true.
            AddExclusion(FillExplainStunt(false, true, 1, 1));
            AddExclusion(new Race_DisablePauseMenu());
            AddExclusion(new Race_IgnoreWrongTouchUp());
            // Removes Race_IgnoreWrongTouchUp once a stunt finishes. Later stunts re-add it at
            // their prepare point.
            AddExclusion(new Race_HandleStuntFinish()
                {
                    onStuntFinished = () =>
                        {
                            Env.play.exclusions.RemoveExclusions<Race_IgnoreWrongTouchUp>();
                        }
                });
            AddExclusion(new Race_HandleCrossFinishLine()
            {
                onCrossFinishLine = () =>
                    {
                        Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._58_M4_FINISH);
                    }
            });
            // The race end hands over to the trick shop. The next state is saved before
            // HandleState runs, and HandleState then clears these race hooks.
            AddExclusion(new Race_HandleFinish()
            {
                onRaceFinished = () =>
                {
                    Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._59_M4_POSTRACE);
                    Env.play.SaveTutorialState(TutorialState.SHOP_EXPLAIN_TRICKS);
                    HandleState(TutorialState.SHOP_EXPLAIN_TRICKS);
                }
            });
        }

        /// <summary>
        /// Later trick races. ReplaceExclusion removes existing hooks of the same type before
        /// adding, which leaves a single hook of each replaced type from a previous trick race.
        /// Stunt coaching starts in second-trick mode at the given race number. The start and
        /// finish hooks report the steps for raceNum: raceNum 2 sends _66_M5_BEGIN and
        /// _70_M5_FINISH.
        /// </summary>
        private void FillTutorialForTricksExplain(int raceNum, bool lastRace)
        {
            ReplaceExclusion(new Race_DisableScoreCountControl());
            AddExclusion(new Race_IgnoreMisstap());
            ReplaceExclusion(FillExplainStunt(true, true, raceNum, 1));
            ReplaceExclusion(new Race_IgnoreWrongTouchUp());
            ReplaceExclusion(new Race_HandleStuntFinish()
                {
                    onStuntFinished = () =>
                    {
                        Env.play.exclusions.RemoveExclusions<Race_IgnoreWrongTouchUp>();
                    }
                });
            ReplaceExclusion(new Race_HandleStart() {
                onRaceStarted = () =>
                {
                    // Rows are indexed by raceNum - 1 and hold one step each. raceNum 1 to 4
                    // selects a row, and a larger raceNum sends nothing.
                    TutorialStep[][] raceStarted = new TutorialStep[][]
                    {
                        new TutorialStep[]{ TutorialStep._53_M4_BEGIN },
                        new TutorialStep[]{ TutorialStep._66_M5_BEGIN },
                        new TutorialStep[]{ TutorialStep._71_M6_BEGIN },
                        new TutorialStep[]{ TutorialStep._76_M7_BEGIN },
                    };
                    SendEventFromArray(raceStarted, raceNum - 1, 0);
                }
            });
            ReplaceExclusion(new Race_HandleCrossFinishLine()
                {
                    onCrossFinishLine = () =>
                    {
                        // Same row layout as the start array. For example, raceNum 4 reports
                        // _80_M7_FINISH when the finish line is crossed.
                        TutorialStep[][] raceCrossFinish = new TutorialStep[][]
                        {
                            new TutorialStep[]{ TutorialStep._58_M4_FINISH },
                            new TutorialStep[]{ TutorialStep._70_M5_FINISH },
                            new TutorialStep[]{ TutorialStep._75_M6_FINISH },
                            new TutorialStep[]{ TutorialStep._80_M7_FINISH },
                        };
                        SendEventFromArray(raceCrossFinish, raceNum - 1, 0);
                    }
                });
        }

        /// <summary>
        /// Trick shop lesson. If the parent trick of grade t1t2_s1 is already equipped, the lesson
        /// skips to SHOP_CONGRATULATIONS. Otherwise the player is guided through buying t1t2_s1 if
        /// it is not owned, equipping t1t2, and pressing the shop back button.
        /// </summary>
        private void FillTutorialForTricksShop()
        {
            AddExclusion(new UI_OverrideUIEntryPoint { entryPoint = UIScreen.GARAGE });
            AddExclusion(new UI_DisablePlayhavenPlacements());
            if (Env.play.info.GetEquippedTricks().Contains(Env.play.reference.Get<TrickGradeRef>("t1t2_s1").parentTrick))
            {
                // The state is saved before HandleState, so a restart also resumes at
                // SHOP_CONGRATULATIONS.
                Env.play.SaveTutorialState(TutorialState.SHOP_CONGRATULATIONS);
                HandleState(TutorialState.SHOP_CONGRATULATIONS);
                return;
            }
            // The tooltip removes every UI_TutorialGirlTooltip when closed, including itself, and
            // reports step 60.
            AddExclusion(new UI_TutorialGirlTooltip
                {
                    screen = UIScreen.GARAGE,
                    textLocalized = Strings.GetParticularString("Tutorial_message_equip_new_trick",
                        "Look, you probably won't be able to beat this guy with the trick you have. Let's go learn a better one."),
                    onClosed = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._60_TRICK_POPUP_CLICK);
                            RemoveExclusions<UI_TutorialGirlTooltip>();
                        }
                });
            // Garage navigation, the refill button and both PvP mode buttons are made inactive
            // while the skills button is emphasized.
            InactivateUIElements(new UIElement[] 
                {
                    UIElement.GARAGE_NEXT_BTN,
                    UIElement.GARAGE_BIKES_BTN,
                    UIElement.GARAGE_UPGRADES_BTN,
                    UIElement.GARAGE_CUSTOM_BTN,
                    UIElement.PVP_RE_EQUIP_TRICKS_BTN,
                    UIElement.GARAGE_BACK_BTN,
                    UIElement.TOPPLATE_REFILL,
                    UIElement.PVP_FRESTYLE_BTN,
                    UIElement.PVP_SPEED_N_STYLE_BTN,
                });
            EmphasizeUIElement(UIElement.GARAGE_SKILLS_BTN);
            AddExclusion(new UI_ExtendUIElementHandler()
            {
                element = UIElement.GARAGE_SKILLS_BTN,
                onPressed = () =>
                {
                    Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._61_TRICKS_CLICKED);
                }
            });
            // Preselects trick t1t2 in the shop. The scroller and shop back button are made
            // inactive, so that selection stays and the shop cannot be left before equipping.
            AddExclusion(new UI_OverrideTrickShopState
                {
                    trickToBeSelectedByDefault = Env.play.reference.Get<TrickRef>("t1t2")
                });
            InactivateUIElement(UIElement.TRICKS_SCROLLER);
            InactivateUIElement(UIElement.SKILLSHOP_BACK_BTN);
            EmphasizeUIElement(UIElement.STORE_PURCHASE_TRICK);
            // If the grade is not owned, emphasis moves to the equip button after the purchase. If
            // it is owned but t1t2 is not equipped, emphasis moves there at once.
            if (!Env.play.state.tricksOwned.Contains(Env.play.reference.Get<TrickGradeRef>("t1t2_s1"))) 
            {       
                AddExclusion(new Game_TrickPurchaseHandler
                    {
                        onPurchased = () =>
                            {
                                Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._62_TRICK_PURCHASED);
                                EmphasizeSkillEquip();
                            }
                    });
            }
            else if (!Env.play.info.GetEquippedTricks().Contains(Env.play.reference.Get<TrickRef>("t1t2")))
            {
                EmphasizeSkillEquip();
            }
            AddExclusion(new UI_IgnoreEquipConfirmation());
            // Pressing equip moves emphasis from the equip button to the first trick plate.
            AddExclusion(new UI_ExtendUIElementHandler()
                {
                    element = UIElement.SKILLSHOP_EQUIP_BTN,
                    onPressed = () =>
                    {
                        UnEmphasizeUIElement(UIElement.SKILLSHOP_EQUIP_BTN);
                        EmphasizeUIElement(UIElement.SKILLSHOP_TRICKPLATE1_BTN);
                    }
                });
            // If t1t2 is already equipped, the back button is enabled straight away through
            // EmphasizeSkillBack. Otherwise it is enabled only after the equip event, and pressing
            // it then finishes the tutorial.
            if (Env.play.info.GetEquippedTricks().Contains(Env.play.reference.Get<TrickRef>("t1t2")))
            {
                EmphasizeSkillBack();
            }
            else
            {
                AddExclusion(new Game_TrickEquipHandler()
                    {
                        onEquiped = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._63_TRICK_EQUIPPED);
                            ActivateUIElement(UIElement.SKILLSHOP_BACK_BTN);
                            EmphasizeUIElement(UIElement.SKILLSHOP_BACK_BTN);
                            AddExclusion(new UI_ExtendUIElementHandler()
                            {
                                element = UIElement.SKILLSHOP_BACK_BTN,
                                onPressed = () =>
                                {
                                    // HandleState runs before the closing tooltip is added, so its
                                    // clearing step does not remove the tooltip. By the time the
                                    // tooltip is added, the state has already moved through
                                    // SHOP_CONGRATULATIONS to SHOP_COMPLETE.
                                    Env.play.SaveTutorialState(TutorialState.SHOP_CONGRATULATIONS);
                                    HandleState(TutorialState.SHOP_CONGRATULATIONS);
                                    AddExclusion(new UI_TutorialGirlTooltip()
                                    {
                                        screen = UIScreen.GARAGE,
                                        textLocalized = Strings.GetParticularString("Tutorial_message_complete",
                                        "I think you know all the basics now. Keep racing, keep beating those guys, don't forget to learn new tricks and upgrade your bike " +
                                        "and you'll be the top motocross superstar one day. Enough talk, let's get racing!"),
                                        onClosed = () =>
                                        {
                                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._65_POPUP_CLICK);
                                        }
                                    });
                                }
                            });
                        }
                    });
            }
            // Added last, after all the branches above, so it applies whichever path through the
            // shop is taken.
            AddExclusion(new UI_DisableMechanicAdvise());
        }

        /// <summary>
        /// Qualification-race setup. Tricks are locked behind a message, the garage flows to the
        /// local map, and the tier 1 map lists only the t1_qualification chain. A won race moves
        /// the state on. A lost race other than the second t1_story event shows an upgrade offer.
        /// </summary>
        private void NextQualificationRace(TutorialState tutorialState)
        {
            StaticEventGroupRef tier1events = Env.play.info.GetEventGroupForTier(1);
            InactivateUIElements(new UIElement[]
                {
                    UIElement.GARAGE_SKILLS_BTN,
                    UIElement.PVP_RE_EQUIP_TRICKS_BTN,
                    UIElement.PVP_FRESTYLE_BTN,
                    UIElement.PVP_SPEED_N_STYLE_BTN
                });
            AddExclusion(new UI_ExtendUIElementHandler()
                {
                    element = UIElement.GARAGE_SKILLS_BTN,
                    onPressed = () =>
                    {
                        UIMessages.CreateTutorialGirlMessage(new UI_TutorialGirlTooltip { screen = UIScreen.GARAGE },
                            Strings.GetParticularString("Tutorial_message_tricks_locked","Beat your next Story opponent to unlock Tricks"), () => { });
                    }
                });
            EmphasizeUIElement(UIElement.GARAGE_NEXT_BTN);
            AddExclusion(new UI_HidePVPOnMap());
            AddExclusion(new UI_OverrideEventGroupState
            {
                OverridesStatEventChains = new List<StaticEventChainRef>{ Env.play.reference.Get<StaticEventChainRef>("t1_qualification") },
                OverridesStatEventGroup = tier1events
            });
            AddExclusion(new Race_HandleFinish() { 
                onRaceFinished = () =>
                {
                    // Logs the finished event id as a warning on every race end, whether won or
                    // lost.
                    Debug.LogWarning("EVT = " + Env.play.currentEvent.evt.id);
                    // On a win, finishing the second event of t1_story (index 1) jumps to
                    // RACING_RACE_8_EXPLAINING_STUNTS, and any other win advances to the next enum
                    // value. Either way the state is saved before HandleState.
                    if (Env.play.currentEventResults.playerResult.won)
                    {
                        if (Env.play.currentEvent.evt.id == Env.play.reference.Get<StaticEventChainRef>("t1_story").events[1].id)
                        {
                            tutorialState = TutorialState.RACING_RACE_8_EXPLAINING_STUNTS;
                        }
                        else
                        {
                            tutorialState++;
                        }
                        Env.play.SaveTutorialState(tutorialState);
                        this.HandleState(tutorialState);  
                    }
                    else
                    {
                        // On a loss outside that event, any current tooltip is replaced by the
                        // upgrade offer, whose close opens the upgrades screen.
                        if (Env.play.currentEvent.evt.id != Env.play.reference.Get<StaticEventChainRef>("t1_story").events[1].id)
                        {
                            RemoveExclusions<UI_TutorialGirlTooltip>();
                            AddExclusion(new UI_TutorialGirlTooltip()
                                {
                                    screen = UIScreen.GARAGE,
                                    textLocalized = Strings.GetParticularString("Tutorial_message_upgrade_offer", "Keep losing? Upgrade your bike now for better results"),
                                    onClosed = () =>
                                        {
                                            GUIManager.Instance.UpgradesScreen.Show();
                                        }
                                });
                        }
                    }
                } }); 
            AddExclusion(new UI_DisableMechanicAdvise());
            // Leaving the garage goes to the local map, and the local map back button is extended
            // to show the garage screen again.
            AddExclusion(new UI_OverrideUIFlow{ from = UIScreen.GARAGE, to = UIScreen.LOCAL_MAP });
            AddExclusion(new UI_ExtendUIElementHandler()
                {
                    element = UIElement.LOCALMAP_BACK_BTN,
                    onPressed = () =>
                    {
                        GUIManager.Instance.GarageScreen.Show();
                    }
                });
        }

        /// <summary>
        /// Gets the explain trick for jump.
        /// </summary>
        /// <returns>The explain trick for jump.</returns>
        /// <param name="secondJump">If set to <c>true</c> second jump.</param>
        /// <param name="continueExplaines">If set to <c>true</c> continue explaines.</param>
        /// <param name="raceNum">Race number.</param>
        /// <param name="jumpNum">Jump number.</param>
        private Race_ExplainJump FillExplainJump(bool secondJump, bool continueExplaines, int raceNum, int jumpNum)
        {
            // The first jump (secondJump false) starts with the flag set, so its first untapped
            // pass of EARLY pauses. A follow-up jump starts unset and watches NORMAL1, so its
            // first untapped pass only sets the flag, and the pause comes on the next such pass.
            bool passedFirstZone = !secondJump;
            Race_ExplainJump jumpExplainExclusion = new Race_ExplainJump();
            jumpExplainExclusion.onPhaseInit = () =>
                {
                };
            // At the end of a jump phase the current hooks are removed. When chaining is on, a
            // second-jump exclusion with jumpNum + 1 is added. The new one is always built with
            // continueExplaines true, so chaining carries on for every later jump of the race.
            jumpExplainExclusion.onPhaseFinished = () =>
                {
                    Env.play.exclusions.RemoveExclusions<Race_SkipTouches>();
                    Env.play.exclusions.RemoveExclusions<Race_ExplainJump>();
                    if (continueExplaines)
                    {
                        var nextExcl = FillExplainJump(true, true, raceNum, jumpNum + 1);
                        Env.play.exclusions.AddExclusion(nextExcl);
                    }
                };
            jumpExplainExclusion.onPassingTapZone = (TapZone passing, TapZone tapped) =>
                {
                    TapZone zoneToshow = secondJump ? TapZone.NORMAL1 : TapZone.EARLY;
                    if (passing == zoneToshow && tapped == TapZone.UNDEFINED)
                    {
                        if (passedFirstZone)
                        {
                            // Clears the SlowMotionManager chain before forcing scale 0, so the
                            // game stays frozen until the player's input restores time.
                            MonoSingleton<SlowMotionManager>.Instance.ClearChain();
                            MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                            Env.play.exclusions.RemoveExclusions<Race_SkipTouches>();
                            // Rows are races and columns are jumps, read with raceNum - 1 and
                            // jumpNum - 1. Race 1, jump 2 sends _05_M1_SJ2_2_FAIL. Race 2, jump 4
                            // is past the three entries of row 1, so SendEventFromArray sends
                            // nothing.
                            TutorialStep[][] eventSended = new TutorialStep[][]
                            {
                                new TutorialStep[] { 
                                    TutorialStep._04_M1_SJ_1, TutorialStep._05_M1_SJ2_2_FAIL, TutorialStep._06_M1_SJ2_3_FAIL, TutorialStep._07_M1_SJ2_4_FAIL 
                                },
                                new TutorialStep[]{ TutorialStep._40_M3_JUMP_1, TutorialStep._44_M3_JUMP_2 ,TutorialStep._45_M3_JUMP_3 },
                            };
                            SendEventFromArray(eventSended, raceNum - 1, jumpNum - 1);
                            TutorialPanel.Show(secondJump ? TutorialPanel.Preset_SecondSmallJumpInRace1: TutorialPanel.Preset_TapActionButtonFirstSmallJump, null);
                        }
                        // Set after the check, so for a follow-up jump the first matching pass
                        // only arms the pause.
                        passedFirstZone = true;
                    }
                };
            // Any input during the phase resumes time, hides the panel and replaces the zone
            // handler with an empty one for the rest of this jump. The first jump's input is
            // always returned as PERFECT, while later jumps pass the real zone through.
            jumpExplainExclusion.onPerformInput = (TapZone msgTap, TapZone tapped) =>
                {
                    MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
                    TutorialPanel.Hide();
                    jumpExplainExclusion.onPassingTapZone = (TapZone pTZ, TapZone tTZ) =>{ };
                    return secondJump ? msgTap : TapZone.PERFECT;
                };
            return jumpExplainExclusion;
        }

        /// <summary>
        /// Tap version of turn coaching, used when useTapAndHoldTurns is off. The first turn pauses
        /// on reaching PERFECT. Later turns pause on NORMAL3, and only after PERFECT was seen. Each
        /// pause reports the step for raceNum and turnNum. The phase end chains a second-turn
        /// exclusion with turnNum + 1.
        /// </summary>
        private Race_ExplainTurn FillExplainTapTurn(bool secondTurn, bool continueExplaines, int raceNum, int turnNum)
        {
            Race_ExplainTurn turnExplainExclusion = new Race_ExplainTurn();
            turnExplainExclusion.onPhaseFinished = () =>
                {
                    Env.play.exclusions.RemoveExclusions<Race_SkipTouches>();
                    Env.play.exclusions.RemoveExclusions<Race_ExplainTurn>();
                    if (continueExplaines)
                    {
                        var nextExcl = FillExplainTapTurn(true, true, raceNum, turnNum + 1);
                        Env.play.exclusions.AddExclusion(nextExcl);
                    }
                };
            // Closure locals act as per-exclusion state. Each call to this method gets fresh
            // copies, so every chained turn starts with both flags false.
            bool perfectTZPassed = false;
            bool setupPassed = false;
            turnExplainExclusion.onPassingTapZoneDuringTurn = (TapZone msgTapZone) =>
                {
                    // One-time setup on the first zone of the turn. It re-adds
                    // Race_IgnoreWrongTouchUp, and adds Race_SkipTouches for the first turn only.
                    if (!setupPassed)
                    {
                        Env.play.exclusions.RemoveExclusions<Race_IgnoreWrongTouchUp>();
                        AddExclusion(new Race_IgnoreWrongTouchUp());
                        Env.play.exclusions.RemoveExclusions<Race_SkipTouches>();
                        if (!secondTurn)
                        {
                            AddExclusion(new Race_SkipTouches());
                        }
                        setupPassed = true;
                    }
                    // PERFECT is flagged after this check, so on a later turn a NORMAL3 pass
                    // counts only if PERFECT came on an earlier callback.
                    if ((!secondTurn && msgTapZone == TapZone.PERFECT) || (secondTurn && perfectTZPassed && msgTapZone == TapZone.NORMAL3))
                    {
                        MonoSingleton<SlowMotionManager>.Instance.ClearChain();
                        MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                        Env.play.exclusions.RemoveExclusions<Race_SkipTouches>();
                        // Race 1 uses row 0 with five accel steps, and race 2 uses row 1 with two.
                        // Turn 3 of race 2 therefore sends nothing.
                        TutorialStep[][] eventSended = new TutorialStep[][]
                            {
                                new TutorialStep[] { 
                                    TutorialStep._15_M2_ACCEL_1, TutorialStep._18_M2_ACCEL_2, TutorialStep._21_M2_ACCEL_3, TutorialStep._24_M2_ACCEL_4, TutorialStep._27_M2_ACCEL_5
                                },
                                new TutorialStep[]{ TutorialStep._39_M3_ACCEL_1, TutorialStep._43_M3_ACCEL_2 },
                            };
                        SendEventFromArray(eventSended, raceNum - 1, turnNum - 1);
                        if (secondTurn)
                        {
                            TutorialPanel.Show(TutorialPanel.Preset_SecondTurn, null);
                        }
                        else
                        {
                            TutorialPanel.Show(TutorialPanel.Preset_IntroduceTurnMarkerFirstTurn, null);
                        }
                    }
                    //perfect zone passed conditions
                    if (msgTapZone == TapZone.PERFECT)
                    {
                        perfectTZPassed = true;
                    }
                };
            // On input, the first turn re-adds Race_SkipTouches. Time resumes, the panel hides and
            // the zone handler is emptied. First-turn input is returned as PERFECT.
            turnExplainExclusion.onPerformInputDuringTurn = (Racing.PhaseInput msgInput, TapZone msgZone) =>
                {
                    if (!secondTurn)
                    {
                        Env.play.exclusions.AddExclusion(new Race_SkipTouches());
                    }
                    MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
                    TutorialPanel.Hide();
                    turnExplainExclusion.onPassingTapZoneDuringTurn = (TapZone msgTapZone) =>
                        {
                        };
                    return secondTurn ? msgZone : TapZone.PERFECT;
                };
            return turnExplainExclusion;
        }

        /// <summary>
        /// Tap-and-hold version of turn coaching, used when useTapAndHoldTurns is on. Start-of-turn
        /// zones work as in FillExplainTapTurn but report brake steps. During the turn, hold
        /// failures pause the game and report no-hold steps, and a successful hold resumes play.
        /// The phase end chains a second-turn exclusion with turnNum + 1.
        /// </summary>
        private Race_ExplainTurn FillExplainTurn(bool secondTurn, bool continueExplaines, int raceNum, int turnNum)
        {
            Race_ExplainTurn turnExplainExclusion = new Race_ExplainTurn();
            turnExplainExclusion.onPhaseFinished = () =>
                {
                    Env.play.exclusions.RemoveExclusions<Race_SkipTouches>();
                    Env.play.exclusions.RemoveExclusions<Race_ExplainTurn>();
                    if (continueExplaines)
                    {
                        var nextExcl = FillExplainTurn(true, true, raceNum, turnNum + 1);
                        Env.play.exclusions.AddExclusion(nextExcl);
                    }
                };
            bool perfectTZPassed = false;
            bool setupPassed = false;
            turnExplainExclusion.onPassingTapZoneOnTurnStart = (TapZone msgTapZone) =>
                {
                    if (!setupPassed)
                    {
                        Env.play.exclusions.RemoveExclusions<Race_IgnoreWrongTouchUp>();
                        AddExclusion(new Race_IgnoreWrongTouchUp());
                        Env.play.exclusions.RemoveExclusions<Race_SkipTouches>();
                        if (!secondTurn)
                        {
                            AddExclusion(new Race_SkipTouches());
                        }
                        setupPassed = true;
                    }
                    if ((!secondTurn && msgTapZone == TapZone.PERFECT) || (secondTurn && perfectTZPassed && msgTapZone == TapZone.NORMAL3))
                    {
                        MonoSingleton<SlowMotionManager>.Instance.ClearChain();
                        MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                        Env.play.exclusions.RemoveExclusions<Race_SkipTouches>();
                        TutorialStep[][] eventSended = new TutorialStep[][]
                            {
                                new TutorialStep[] { 
                                    TutorialStep._13_M2_BRAKE_1, TutorialStep._16_M2_BRAKE_2, TutorialStep._19_M2_BRAKE_3, TutorialStep._22_M2_BRAKE_4, TutorialStep._25_M2_BRAKE_5
                                },
                                new TutorialStep[]{ TutorialStep._37_M3_BRAKE_1, TutorialStep._41_M3_BRAKE_2 },
                            };
                        SendEventFromArray(eventSended, raceNum - 1, turnNum - 1);
                        if (secondTurn)
                        {
                            TutorialPanel.Show(TutorialPanel.Preset_SecondTurnTapAndHold, null);
                        }
                        else
                        {
                            TutorialPanel.Show(TutorialPanel.Preset_IntroduceTurnMarkerFirstTurnTapAndHold, null);
                        }
                    }
                    if (msgTapZone == TapZone.PERFECT)
                    {
                        perfectTZPassed = true;
                    }
                };
            // Set when a successful in-turn input hits a defined zone. It suppresses the late-zone
            // pause on later turns.
            bool inputInTurn = false;
            // During the first turn, reaching PERFECT pauses again and reports step 15 directly.
            // On later turns, reaching LATE with no earlier input in the turn pauses and reports
            // the accel step, and that panel's close callback restores time.
            turnExplainExclusion.onPassingTapZoneDuringTurn = (TapZone msgTapZone) =>
                {
                    //first zone passed in wait mode
                    if (!secondTurn)
                    {
                        if (msgTapZone == TapZone.PERFECT)
                        {
                            MonoSingleton<SlowMotionManager>.Instance.ClearChain();
                            MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                            Env.play.exclusions.RemoveExclusions<Race_IgnoreWrongTouchUp>();
                            TutorialPanel.Show(TutorialPanel.Preset_EndOfFirstTurn, null);
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._15_M2_ACCEL_1);
                        }
                    }//end hold mode
                    else
                    {
                        Env.play.exclusions.RemoveExclusions<Race_IgnoreWrongTouchUp>();
                        if (msgTapZone == TapZone.LATE && !inputInTurn)
                        {
                            TutorialPanel.Show(TutorialPanel.Preset_SecondTurnEndTapAndHold, () =>
                            {
                                MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
                                TutorialPanel.Hide();
                            });
                            TutorialStep[][] eventSended = new TutorialStep[][]
                            {
                                new TutorialStep[] { 
                                    TutorialStep._15_M2_ACCEL_1, TutorialStep._18_M2_ACCEL_2, TutorialStep._21_M2_ACCEL_3, TutorialStep._24_M2_ACCEL_4, TutorialStep._27_M2_ACCEL_5
                                },
                                new TutorialStep[]{ TutorialStep._39_M3_ACCEL_1, TutorialStep._43_M3_ACCEL_2 },
                            };
                            SendEventFromArray(eventSended, raceNum - 1, turnNum - 1);
                            MonoSingleton<SlowMotionManager>.Instance.ClearChain();
                            MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                        }
                        else
                        {
                            Env.play.exclusions.RemoveExclusions<Race_IgnoreWrongTouchUp>();
                        }
                    }
                };
            // SUCCESS restores time, empties the start-zone handler on later turns and hides the
            // panel. UNDERHOLD pauses, shows a keep-holding panel and returns UNDEFINED. MISSHOLD
            // empties the start-zone handler. Any other input passes its zone through.
            turnExplainExclusion.onPerformInputOnTurnStart = (Racing.PhaseInput msgInput, TapZone msgZone) =>
                {
                        if (msgInput == Racing.PhaseInput.SUCCESS)
                        {
                            if (secondTurn)
                            {
                                turnExplainExclusion.onPassingTapZoneOnTurnStart = (TapZone msgTapZone) =>
                                {
                                };
                            }
                            MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
                            TutorialPanel.Hide();
                            // The first turn always returns PERFECT, and later turns return the
                            // zone actually hit.
                            return secondTurn ? msgZone : TapZone.PERFECT;
                        }
                        else if (msgInput == Racing.PhaseInput.UNDERHOLD)
                        {
                            if (secondTurn)
                            {
                                // Same row and column layout as the accel arrays. For example,
                                // race 1, turn 2 sends _17_M2_NOHOLD_2.
                                TutorialStep[][] eventSended = new TutorialStep[][]
                                {
                                    new TutorialStep[] { 
                                        TutorialStep._14_M2_NOHOLD_1, TutorialStep._17_M2_NOHOLD_2, TutorialStep._20_M2_NOHOLD_3, TutorialStep._23_M2_NOHOLD_4, TutorialStep._26_M2_NOHOLD_5
                                    },
                                    new TutorialStep[]{ TutorialStep._38_M3_NOHOLD_1, TutorialStep._42_M3_NOHOLD_2 },
                                };
                                SendEventFromArray(eventSended, raceNum - 1, turnNum - 1);
                                TutorialPanel.Show(TutorialPanel.Preset_SecondTurnTapAndHold, null);
                            }
                            else
                            {
                                TutorialPanel.Show(TutorialPanel.Preset_KeepHoldingTheActionButton, null);
                                Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._14_M2_NOHOLD_1);
                            }
                            MonoSingleton<SlowMotionManager>.Instance.ClearChain();
                            MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                            return TapZone.UNDEFINED;
                        }
                        else if (msgInput == Racing.PhaseInput.MISSHOLD)
                        {
                            turnExplainExclusion.onPassingTapZoneOnTurnStart = (TapZone msgTZ) =>
                                {
                                };
                        }
                        return msgZone;
                };
            // Set when an under-hold message is shown. The next SUCCESS clears it and returns
            // UNDEFINED instead of a zone, so the first successful input after the message carries
            // no zone.
            bool turnMessageShowed = false;
            turnExplainExclusion.onPerformInputDuringTurn = (Racing.PhaseInput msgInput, TapZone msgZone) =>
                {
                    if (msgInput == Racing.PhaseInput.SUCCESS)
                    {
                        if (msgZone != TapZone.UNDEFINED)
                        {
                            inputInTurn = true;
                        }
                        // Success also hides the HUD tutorial content, along with the panel.
                        UIManager.HUDManager.TutorialContent.Hide();
                        MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
                        TutorialPanel.Hide();
                        if (turnMessageShowed)
                        {
                            turnMessageShowed = false;
                            return TapZone.UNDEFINED;
                        }
                        return secondTurn ? msgZone : TapZone.PERFECT;
                    }
                    else if (msgInput == Racing.PhaseInput.UNDERHOLD)
                    {
                        if (secondTurn)
                        {
                            TutorialPanel.Show(TutorialPanel.Preset_SecondTurnTapAndHold, null);
                            turnMessageShowed = true;
                        }
                        else
                        {
                            TutorialPanel.Show(TutorialPanel.Preset_KeepHoldingTheActionButton, null);
                            turnMessageShowed = true;
                        }
                        MonoSingleton<SlowMotionManager>.Instance.ClearChain();
                        MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                        TutorialStep[][] eventSended = new TutorialStep[][]
                            {
                                new TutorialStep[] { 
                                    TutorialStep._14_M2_NOHOLD_1, TutorialStep._17_M2_NOHOLD_2, TutorialStep._20_M2_NOHOLD_3, TutorialStep._23_M2_NOHOLD_4, TutorialStep._26_M2_NOHOLD_5
                                },
                                new TutorialStep[]{ TutorialStep._38_M3_NOHOLD_1, TutorialStep._42_M3_NOHOLD_2 },
                            };
                        SendEventFromArray(eventSended, raceNum - 1, turnNum - 1);
                        return TapZone.UNDEFINED;
                    }
                    // Inputs other than SUCCESS and UNDERHOLD are returned as UNDEFINED during the
                    // turn.
                    msgZone = TapZone.UNDEFINED;
                    return msgZone;
                };
            return turnExplainExclusion;
        }

        /// <summary>
        /// Gets the explain trick for stunt.
        /// </summary>
        /// <returns>The explain trick for stunt.</returns>
        /// <param name="secondTrick">If set to <c>true</c> second stunt.</param>
        /// <param name="continueExplaines">If set to <c>true</c> continue explaines.</param>
        /// <param name="raceNum">Race number.</param>
        /// <param name="jumpNum">Jump number.</param>
        private Race_ExplainStunt FillExplainStunt(bool secondTrick, bool continueExplaines, int raceNum, int jumpNum)
        {
            // Each hook below pauses or restores time, and often replaces itself or another hook
            // with an empty lambda, so each pause fires at most once per stunt exclusion. Closures
            // share stuntExplainExclusion, which is why they can swap its handlers.
            Race_ExplainStunt stuntExplainExclusion = new Race_ExplainStunt();
            // At the prepare point, wrong touch-ups are ignored and touches skipped, until the
            // zone or progress handlers remove these exclusions.
            stuntExplainExclusion.onPassedPreparePoint = () =>
                {
                    Env.play.exclusions.AddExclusion(new Race_IgnoreWrongTouchUp());
                    Env.play.exclusions.AddExclusion(new Race_SkipTouches());
                };
            stuntExplainExclusion.onStuntProgress = (float progress, float score, float maxScore) =>
                {
                    // The landing lesson starts once score reaches maxScore. The score-control and
                    // touch-up exclusions are removed and the release step for the race is sent.
                    if (score >= maxScore)
                    {
                        Env.play.exclusions.RemoveExclusions<Race_DisableScoreCountControl>();
                        Env.play.exclusions.RemoveExclusions<Race_IgnoreWrongTouchUp>();
                        TutorialStep[][] eventSended = new TutorialStep[][]
                            {
                                new TutorialStep[] { TutorialStep._57_M4_RELEASE },
                                new TutorialStep[]{ TutorialStep._69_M5_RELEASE },
                                new TutorialStep[]{ TutorialStep._74_M6_RELEASE },
                                new TutorialStep[]{ TutorialStep._79_M7_RELEASE },
                            };
                        SendEventFromArray(eventSended, raceNum - 1, jumpNum - 1);
                        // The first trick pauses at once. Later tricks install a progress handler
                        // that waits until progress exceeds 0.95: a stunt at 0.9 does nothing, and
                        // the next update above 0.95 pauses and shows the landing panel.
                        if (!secondTrick)
                        {
                            MonoSingleton<SlowMotionManager>.Instance.ClearChain();
                            MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                            TutorialPanel.Show(TutorialPanel.Preset_SafeLandingFromATrick, null);
                            stuntExplainExclusion.onStuntProgress = (float p, float s, float ms) =>
                                {
                                };
                        }
                        else
                        {
                            stuntExplainExclusion.onStuntProgress = (float prg, float sc, float msc) =>
                                {
                                    if (prg > 0.95f)
                                    {
                                        MonoSingleton<SlowMotionManager>.Instance.ClearChain();
                                        MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                                        TutorialPanel.Show(TutorialPanel.Preset_SafeLandingFromATrick, null);
                                        stuntExplainExclusion.onStuntProgress = (float p, float s, float ms) =>
                                            {
                                            };
                                    }
                                };
                        }

                        // Replaces the stunt input handler, so a release now restores time and
                        // stops progress handling instead of pausing as the original handler below
                        // does.
                        stuntExplainExclusion.onStuntPerformInput = (Racing.PhaseInput msgPhaseInput, TapZone msgTapZone) =>
                            {
                                if (msgPhaseInput == Racing.PhaseInput.RELEASE_FOR_ENDLESS)
                                {
                                    MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
                                    TutorialPanel.Hide();
                                    stuntExplainExclusion.onStuntProgress = (float p, float s, float ms) =>
                                        {
                                        };
                                }
                                return msgTapZone;
                            };
                    }
                };
            // Removes this stunt exclusion. When chaining, the next second-trick stunt and a fresh
            // Race_DisableScoreCountControl are added. Otherwise the score-control exclusion is
            // removed.
            stuntExplainExclusion.onPhaseFinish = () =>
                {
                    Env.play.exclusions.RemoveExclusions<Race_ExplainStunt>();
                    if (continueExplaines)
                    {
                        var nextExcl = FillExplainStunt(true, true, raceNum, jumpNum + 1);
                        var disableScore = new Race_DisableScoreCountControl();
                        Env.play.exclusions.AddExclusion(nextExcl);
                        Env.play.exclusions.AddExclusion(disableScore);
                    }
                    else
                    {
                        Env.play.exclusions.RemoveExclusions<Race_DisableScoreCountControl>();
                    }
                };
            // Set once PERFECT is passed, so that a later NORMAL3 in second-trick mode can trigger
            // the pause.
            bool perfectTZPassed = false;
            stuntExplainExclusion.onPassingTapZone = (TapZone msgTapZone) =>
                {
                    bool badAction = false;
                    // In second-trick mode, every zone pass removes Race_SkipTouches.
                    if (secondTrick)
                    {
                        Env.play.exclusions.RemoveExclusions<Race_SkipTouches>();
                    }
                    // The pause point differs by mode. The first trick pauses on PERFECT, and
                    // later tricks pause on NORMAL3 after PERFECT. After pausing, the handler
                    // empties itself.
                    if ((msgTapZone == TapZone.PERFECT))
                    {
                        perfectTZPassed = true;
                        if (!secondTrick)
                        {
                            badAction = true;
                        }
                    }
                    else if (msgTapZone == TapZone.NORMAL3 && perfectTZPassed && secondTrick)
                    {
                        badAction = true;
                    }
                    if (badAction)
                    {
                        MonoSingleton<SlowMotionManager>.Instance.ClearChain();
                        MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                        TutorialStep[][] eventSended = new TutorialStep[][]
                            {
                                new TutorialStep[] { TutorialStep._55_M4_HOLD },
                                new TutorialStep[]{ TutorialStep._67_M5_HOLD },
                                new TutorialStep[]{ TutorialStep._72_M6_HOLD },
                                new TutorialStep[]{ TutorialStep._77_M7_HOLD },
                            };
                        // Each row has only column 0, so only jumpNum 1 sends a hold step. Race 3,
                        // jump 1 sends _72_M6_HOLD, and race 3, jump 2 sends nothing.
                        SendEventFromArray(eventSended, raceNum - 1, jumpNum - 1);
                        if (secondTrick)
                        {
                            TutorialPanel.Show(TutorialPanel.Preset_TrickJump, null);
                        }
                        else
                        {
                            TutorialPanel.Show(TutorialPanel.Preset_LearnHowToPerformATrick, null);
                        }
                        // Score counting is disabled again during the paused lesson, and touches
                        // are no longer skipped, so the player's hold registers.
                        Env.play.exclusions.AddExclusion(new Race_DisableScoreCountControl());
                        Env.play.exclusions.RemoveExclusions<Race_SkipTouches>();
                        stuntExplainExclusion.onPassingTapZone = (TapZone mTZ) =>
                            {
                            };
                    }
                };
            // SUCCESS before the stunt restores time, empties the zone pause and is returned as
            // PERFECT. RELEASE_FOR_ENDLESS pauses and shows the keep-holding panel.
            stuntExplainExclusion.onPreStuntPerformInput = (Racing.PhaseInput msgPhaseInput, TapZone msgTapZone) =>
                {
                    if (msgPhaseInput == Racing.PhaseInput.SUCCESS)
                    {
                        MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
                        TutorialPanel.Hide();
                        stuntExplainExclusion.onPassingTapZone = (TapZone msgTZ) =>
                            {
                            };
                        return TapZone.PERFECT;
                    }
                    else if (msgPhaseInput == Racing.PhaseInput.RELEASE_FOR_ENDLESS)
                    {
                        MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                        TutorialPanel.Show(TutorialPanel.Preset_KeepHoldingTheActionButtonInTrickJump, null);
                    }
                    return msgTapZone;
                };
            // During the stunt, releasing early pauses and reports the no-hold step for the race,
            // and any other input restores time and hides the panel. The progress handler above
            // replaces this once score is maxed.
            stuntExplainExclusion.onStuntPerformInput = (Racing.PhaseInput msgPhaseInput, TapZone msgTapZone) =>
                {
                    if (msgPhaseInput == Racing.PhaseInput.RELEASE_FOR_ENDLESS)
                    {
                        MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                        TutorialPanel.Show(TutorialPanel.Preset_KeepHoldingTheActionButtonInTrickJump, null);
                        TutorialStep[][] eventSended = new TutorialStep[][]
                            {
                                new TutorialStep[] { TutorialStep._56_M4_NOHOLD },
                                new TutorialStep[]{ TutorialStep._68_M5_NOHOLD },
                                new TutorialStep[]{ TutorialStep._73_M6_NOHOLD },
                                new TutorialStep[]{ TutorialStep._78_M7_NOHOLD },
                            };
                        SendEventFromArray(eventSended, raceNum - 1, jumpNum - 1);
                    }
                    else
                    {
                        MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
                        TutorialPanel.Hide();
                    }
                    return msgTapZone;
                };
            return stuntExplainExclusion;
        }

        /// <summary>
        /// Race 1 setup. All hooks are registered before LoadTutorialRace starts loading the
        /// t1_tutorial_m1 track, so they are in place when the race begins. The finish hook saves
        /// the next state and calls HandleState.
        /// </summary>
        private void RacingExplainBasicsTutor(TutorialState tutorialState)
        {
            AddExclusion(new Race_HandleStart()
                {
                    onRaceStarted = () => 
                    {
                        Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._02_M1_BEGIN);
                        // The welcome loading screen is dropped once the race starts, so it is not
                        // reused later.
                        RemoveExclusions<UI_OverrideLoadingScreen>();
                    }
                });            
            AddExclusion(new System_DontLoadGUIOnStartup());
            AddExclusion(new UI_DisablePlayhavenPlacements());
            AddExclusion(new UI_OverrideLoadingScreen()
                {
                    OnShow = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._01_TUTORIAL_STARTED);
                        },
                    TutorialHintText = Strings.GetParticularString("Tutorial_message_welcome", 
                        "Welcome to Motocross Meltdown! This is a game of fast motorcycles and awesome tricks. Let's see how you can handle a bike.")
                });
            AddExclusion(new Race_IgnoreMisstap());
            AddExclusion(new Race_SkipTurnPhases());
            var skipGas = new Race_SkipGasControl();
            // When the countdown starts, the game freezes on the first popup and resumes when the
            // popup is closed.
            skipGas.onCountDownStarted = () =>
                {
                    Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._03_M1_POPUP);
                    MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                    TutorialPanel.Show(TutorialPanel.Preset_Popup1_1, () =>
                    {
                        TutorialPanel.Hide();
                        MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
                    });
                };
            AddExclusion(skipGas);
            AddExclusion(new Race_DisableHudTopPlate());
            AddExclusion(new Race_DisablePauseMenu());
            AddExclusion(new Race_DisableOpponent());
            AddExclusion(new Race_IgnoreWrongTouchUp());
            // Jump coaching starts at race 1, jump 1 in first-jump mode and chains to later jumps.
            AddExclusion(FillExplainJump(false, true, 1, 1));
            AddExclusion(new Race_DisablePostRaceScreen());
            AddExclusion(new Race_HandleCrossFinishLine()
                {
                    onCrossFinishLine = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._08_M1_FINISH);
                        }
                });
            AddExclusion(new Race_HandleFinish()
                {
                    onRaceFinished = () =>
                        {
                            tutorialState = tutorialState + 1;
                            Env.play.SaveTutorialState(tutorialState);
                            HandleState(tutorialState);
                        }
                });
            LoadTutorialRace("t1_tutorial_m1");
         }

        /// <summary>
        /// Racings the with trivial opponent tutor.
        /// <param name="tutorialState">Tutorial state.</param>
        /// </summary>
        private void RacingWithTrivialOpponentTutor(TutorialState tutorialState)
        {
            // Race 2 setup. The start is coached with taps ignored until countdown 0. Turns are
            // coached by the tap-and-hold or tap builder depending on config. The finish saves the
            // next state.
            AddExclusion(new System_DontLoadGUIOnStartup());
            AddExclusion(new UI_OverrideLoadingScreen()
                {
                    OnShow = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._09_LOADSCREEN);
                        },
                    TutorialHintText = Strings.GetParticularString("Tutorial_message_easy_opponent_win", 
                        "Well done! Now let's test your skills in a real Motocross Race. Try to beat me to the finish line!")
                });
            AddExclusion(new Race_DisablePauseMenu());
            var es = new Race_ExplainStart();
            // Countdown 3 shows Popup2 with a freeze that its close ends. Countdown 0 freezes
            // again, shows the start prompt, removes Race_DisableGasControl and swaps
            // onPlayerTapped to return PERFECT.
            es.onPlayerCountdown = (cnt) =>
                {
                    if (cnt == 3)
                    {
                        MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                        TutorialPanel.Show(TutorialPanel.Preset_Popup2, () =>
                            {
                                TutorialPanel.Hide();
                                MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
                            });
                        Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._11_M2_START_POPUP);
                    } 
                    else if (cnt == 0)
                    {
                        MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0.0f);
                        TutorialPanel.Show(TutorialPanel.Preset_Race2Start, null);
                        Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._12_M2_START_PROMPT);
                        RemoveExclusions<Race_DisableGasControl>();
                        es.onPlayerTapped = (TapZone tz) =>
                            {
                                return TapZone.PERFECT;
                            };
                        
                    }
                };
            // Until countdown 0 swaps it, every start tap is returned as UNDEFINED.
            es.onPlayerTapped = (TapZone tz) =>
                {
                    return TapZone.UNDEFINED;
                };
            // Starting the gas closes the start prompt and restores time.
            es.onPlayerGasStarted = () =>
            {
                    TutorialPanel.Hide();
                    MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
            };
            AddExclusion(es);
            // Gas control stays disabled until countdown 0 removes this exclusion.
            AddExclusion(new Race_DisableGasControl());
            AddExclusion(new Race_IgnoreMisstap());
            // Both builders start at race 1, turn 1 in first-turn mode, which selects the M2 step
            // rows.
            if(Env.play.config.useTapAndHoldTurns)
            {
                AddExclusion(FillExplainTurn(false, true, 1, 1));
            }
            else
            {
                AddExclusion(FillExplainTapTurn(false, true, 1, 1));
            }
            AddExclusion(new Race_HandleCrossFinishLine()
                {
                    onCrossFinishLine = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._28_M2_FINISH);
                        }
                });
            AddExclusion(new Race_HandleFinish()
                {
                    onRaceFinished = () =>
                        {
                            tutorialState = tutorialState + 1;
                            Env.play.SaveTutorialState(tutorialState);
                            HandleState(tutorialState);
                        }
                });
            AddExclusion(new Race_HandlePlayerStart()
            {
                onPlayerTappedStart = () =>
                    {
                }
            });
            AddExclusion(new Race_HandleStart()
                {
                    onRaceStarted = () => 
                    {
                        Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._10_M2_BEGIN);
                        RemoveExclusions<UI_OverrideLoadingScreen>();
                    }
                });            
            AddExclusion(new Race_NoPenaltyForPlayer());
            LoadTutorialRace("t1_tutorial_m2");
         }

        /// <summary>
        /// Race 3 setup. Most garage and map exits are made inactive, and the flow is forced from
        /// the garage to the local map, where only t1_story is listed for tier 1. The race uses
        /// follow-up jump and turn coaching with raceNum 2, which selects the M3 rows of the step
        /// arrays, and slows the opponent by the distance gap.
        /// </summary>
        private void RacingWithStoryOpponent1Tutor(TutorialState tutorialState)
        {
            AddExclusion(new UI_OverrideUIEntryPoint { entryPoint = UIScreen.GARAGE });
            AddExclusion(new Race_DisablePauseMenu());
            AddExclusion(new UI_DisablePlayhavenPlacements());
            InactivateUIElements(new UIElement[]
                { 
                    UIElement.GARAGE_BIKES_BTN,
                    UIElement.GARAGE_CUSTOM_BTN,
                    UIElement.GARAGE_SKILLS_BTN,
                    UIElement.PVP_RE_EQUIP_TRICKS_BTN,
                    UIElement.GARAGE_UPGRADES_BTN,
                    UIElement.TOPPLATE_REFILL,
                    UIElement.GARAGE_BACK_BTN,
                    UIElement.LOCALMAP_BACK_BTN,
                    UIElement.PVP_BTN,
                    UIElement.PVP_GO_RACE_BTN,
                    UIElement.PVP_FRESTYLE_BTN,
                    UIElement.PVP_SPEED_N_STYLE_BTN,
                });
            EmphasizeUIElement(UIElement.GARAGE_NEXT_BTN);
            AddExclusion(new UI_ExtendUIElementHandler
                {
                    element = UIElement.GARAGE_NEXT_BTN,
                    onPressed = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._33_GARAGE_NEXT);
                        }
                });
            AddExclusion(new UI_ExtendUIElementHandler()
                {
                    element = UIElement.LOCALMAP_NEXT_BTN,
                    onPressed = () =>
                        {
                        Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._34_CITYMAP_NEXT);
                    }
                });
            AddExclusion(new UI_ExtendUIElementHandler()
                {
                    element = UIElement.COLLECT_LEVELUP_BTN,
                    onPressed = () =>
                        {
                        }
                });
            AddExclusion(new UI_OverrideUIFlow{ from = UIScreen.GARAGE, to = UIScreen.LOCAL_MAP });
            StaticEventGroupRef tier1events = Env.play.info.GetEventGroupForTier(1);
            StaticEventChainRef storyTier1 = Env.play.reference.Get<StaticEventChainRef>("t1_story");
            AddExclusion(new UI_OverrideEventGroupState
                {
                    OverridesStatEventChains = new List<StaticEventChainRef>{ storyTier1 },
                    OverridesStatEventGroup = tier1events
                });
            EmphasizeUIElement(UIElement.LOCALMAP_NEXT_BTN);
            AddExclusion(new UI_ExtendUIElementHandler{ element = UIElement.LOCALMAP_NEXT_BTN, onPressed = () => {} });
            InactivateUIElements(new UIElement[]{ UIElement.LOCALMAP_BACK_BTN});
            ExtendLockedPVPButtons();
            AddExclusion(new Race_IgnoreMisstap());
            AddExclusion(new Race_HandleStart()
                {
                    onRaceStarted = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._35_M3_BEGIN);
                        }
                });            

            // A failed start is reported as step 36.
            AddExclusion(new Race_ExplainStart() { autoStartOnFail = true,
                onPlayerFailStart = () =>
                {
                    Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._36_M3_START_FAIL);
                } });
            AddExclusion(new Race_HandleCrossFinishLine
                {
                    onCrossFinishLine = () =>
                        {
                            Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(TutorialStep._46_M3_FINISH);
                        }
                });
            AddExclusion(new Race_HandleFinish
                {
                    onRaceFinished = () =>
                        {
                            tutorialState = tutorialState + 1;
                            Env.play.SaveTutorialState(tutorialState);
                            HandleState(tutorialState);
                        }
                });
            // The opponent's speed coefficient is recomputed from the live gap as Clamp01(0.6 +
            // 0.4 * (player - opponent) / range), with range 1. An even distance gives 0.6, a
            // player lead of 0.5 gives 0.8, and a lead of 1 or more gives 1. An opponent lead of
            // 1.5 gives 0. The player's coefficient is always 1.
            var speedExcl = new Race_OverrideVehicleSpeed();
            speedExcl.onRaceInit = (Racing.Vehicle player, Racing.Vehicle opponent) =>
                {
                    float range = 1.0f;
                    speedExcl.overrideSpeedCoeff = (Racing.Vehicle veh) =>
                        {
                            if (!veh.IsPlayer())
                            {
                                return Mathf.Clamp01(0.6f + 0.4f * (player.GetDistanceTraveled() - opponent.GetDistanceTraveled()) / range);
                            }
                            return 1.0f;
                        };
                }; 
            AddExclusion(speedExcl);

            // Jump coaching starts in follow-up mode, so the first jump of race 3 watches NORMAL1
            // rather than EARLY.
            var jumpEx = FillExplainJump(true, true, 2, 1);
            AddExclusion(jumpEx);
            if(Env.play.config.useTapAndHoldTurns)
            {
                var tutorialEx = FillExplainTurn(true, true, 2, 1);
                AddExclusion(tutorialEx);
            }
            else
            {
                var tutorialEx = FillExplainTapTurn(true, true, 2, 1);
                AddExclusion(tutorialEx);
            }
         }

        /// <summary>
        /// Sends events[i][j] unless an index is past the end or the step is INVALID. The checks
        /// guard only the upper bound, so callers pass 1-based numbers minus one to keep i and j
        /// non-negative.
        /// </summary>
        private void SendEventFromArray(TutorialStep[][] events, int i, int j)
        {
            if (events.Length > i)
            {
                if (events[i].Length > j)
                {
                    TutorialStep stepToSend = events[i][j];
                    if (stepToSend != TutorialStep.INVALID)
                    {
                        Env.kontagent.PROG__TUTORIAL_STEP_COMPLETED(stepToSend);
                    }
                }
            }
        }

        private void EmphasizeSkillEquip()
        {
            // Emphasis moves from the purchase button to the equip button, and the purchase button
            // is made inactive.
            UnEmphasizeUIElement(UIElement.STORE_PURCHASE_TRICK);
            InactivateUIElement(UIElement.STORE_PURCHASE_TRICK);
            EmphasizeUIElement(UIElement.SKILLSHOP_EQUIP_BTN);
        }

        /// <summary>
        /// Used when t1t2 is already equipped. Pressing the shop back button then loads the
        /// t1_tutorial_m6 race directly, instead of reaching SHOP_CONGRATULATIONS through the equip
        /// handler.
        /// </summary>
        private void EmphasizeSkillBack()
        {
            ActivateUIElement(UIElement.SKILLSHOP_BACK_BTN);
            EmphasizeUIElement(UIElement.SKILLSHOP_BACK_BTN);
            AddExclusion(new UI_ExtendUIElementHandler()
                {
                    element = UIElement.SKILLSHOP_BACK_BTN,
                    onPressed = () =>
                        {
                            LoadTutorialRace("t1_tutorial_m6");
                        }
                });
        }

        /// <summary>
        /// Sets the static race options and makes the event current. Its track loads only inside
        /// the Env.netflow flush callback, which runs with the maintenance-status check, so the
        /// load waits until queued operations are flushed.
        /// </summary>
        private void LoadTutorialRace(string eventId)
        {
            Racing.Race.difficultyLevel = Racing.Race.DifficultyLevel.NORMAL;
            Racing.Race.inputApproach = Racing.Race.InputApproach.Buttons;
            Racing.Race.tapsApproach = Racing.Race.TapsApproach.TapsAndTH;
            Racing.Race.trackName = "normal";
            StaticEventRef evtRef = Env.play.reference.Get<StaticEventRef>(eventId);
            StaticEventChainRef evtChain = evtRef.parentEvtChain;
            StaticEventGroupRef grpGroup = Env.play.info.GetEventGroupForTier(1);
            // The current event is replaced before the flush, so race hooks that read
            // Env.play.currentEvent see this tutorial event.
            Env.play.currentEvent = new EventProfile() { evt = evtRef };
            Env.netflow.FlushOperationsQueue(() =>
                {
                    // Exception handling in Env.netflow is turned off before the track load
                    // starts.
                    Env.netflow.DisableExceptionsHandling();
                    Racing.TrackLoader.LoadTrack(evtRef.track.trackPrefab);
                }, Services.Netflow.FlushOptions.CheckMaintenanceStatus);
        }

        /// <summary>
        /// Saves the local tutorial info.
        /// </summary>
        private void SaveLocalTutorialInfo()
        {
            // PlayerPrefs.Save writes both keys to disk now. Otherwise Unity writes them only when
            // the application quits.
            PlayerPrefs.SetInt("jumpTutorialStartsCount", _jumpTutorialStartsCount);
            PlayerPrefs.SetInt("tutorialDisabled", _tutorialDisabled ? 1 : 0);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Loads the local tutorial info.
        /// </summary>
        private void LoadLocalTutorialInfo()
        {
            // Missing keys fall back to 0, so a first run starts with no trick-race starts and the
            // tutorial enabled. Any stored nonzero value means disabled.
            _jumpTutorialStartsCount = PlayerPrefs.GetInt("jumpTutorialStartsCount", 0);
            _tutorialDisabled = PlayerPrefs.GetInt("tutorialDisabled", 0) == 0 ? false : true;
        }
        
        /// <summary>
        /// Goes through the tutorialDisabled property, which saves only on change. It then saves
        /// again, so the zeroed start count is written even when the flag was already false.
        /// </summary>
        public void ResetLocalSave()
        {
            _jumpTutorialStartsCount = 0;
            tutorialDisabled = false;
            SaveLocalTutorialInfo();
        }

        /// <summary>
        /// Adds the exclusion.
        /// </summary>
        /// <param name="exclusion">Exclusion.</param>
        private void AddExclusion(Exclusion exclusion)
        {
            // This and the wrappers below forward to Env.play.exclusions. Nested lambdas elsewhere
            // sometimes call Env.play.exclusions directly, with the same result.
            Env.play.exclusions.AddExclusion(exclusion);
        }

        /// <summary>
        /// Removes the exclusions.
        /// </summary>
        private void RemoveExclusions<T>() where T : Exclusion
        {
            Env.play.exclusions.RemoveExclusions<T>();
        }

        /// <summary>
        /// Replaces the exclusion.
        /// </summary>
        /// <param name="exclusion">Exclusion.</param>
        private void ReplaceExclusion<T>(T exclusion) where T : Exclusion
        {
            // Removes every exclusion of type T, then adds the new one. T is inferred from the
            // argument's compile-time type, so passing the result of FillExplainStunt replaces
            // Race_ExplainStunt exclusions.
            Env.play.exclusions.RemoveExclusions<T>();
            Env.play.exclusions.AddExclusion(exclusion);
        }

        /// <summary>
        /// Activates the UI element.
        /// </summary>
        /// <param name="element">Element.</param>
        private void ActivateUIElement(UIElement element)
        {
            Env.play.exclusions.ActivateUIElement(element);
        }

        /// <summary>
        /// Inactivates the UI element.
        /// </summary>
        /// <param name="element">Element.</param>
        private void InactivateUIElement(UIElement element)
        {
            Env.play.exclusions.InactivateUIElement(element);
        }

        /// <summary>
        /// Inactivates the UI elements.
        /// </summary>
        /// <param name="elements">Elements.</param>
        private void InactivateUIElements(UIElement[] elements)
        {
            Env.play.exclusions.InactivateUIElements(elements);
        }

        /// <summary>
        /// Emphasizes the UI element.
        /// </summary>
        /// <param name="element">Element.</param>
        private void EmphasizeUIElement(UIElement element)
        {
            Env.play.exclusions.EmphasizeUIElement(element);
        }

        /// <summary>
        /// Unemphasizes the UI element.
        /// </summary>
        /// <param name="element">Element.</param>
        private void UnEmphasizeUIElement(UIElement element)
        {
            Env.play.exclusions.UnEmphasizeUIElement(element);
        }
    }
}
