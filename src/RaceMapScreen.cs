/*
 * Drives a race map screen that switches between a global map and one tier's local map, then
 * starts the chosen event. OnShow picks the starting visual state from exclusion overrides, the
 * one-shot start state and the static flag. SetVisualState then shows or hides the map objects and
 * buttons; transition states fall straight through to their resting state. Map callbacks reach
 * ProcessRaceMapEventGroup and ProcessRaceMapEventChain, which set the current group and chain.
 * ShowRaceTracker then either opens the info panel directly or shows the tracker, whose pick comes
 * back through SetCurrentEventNum. The GO button runs StartNormalRace, a series of checks where a
 * failing one shows a message and stops before ContinueStart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

/// <summary>
/// Screen with map for races.
/// Logically the screen consists of two states:
/// 1) Map focused on one of the tiers
/// 2) Map scaled so you can selected an event to race on.
/// </summary>
public class RaceMapScreen : GUIScreen
{
    /// <summary>
    /// Read in OnShow. When true and the selected vehicle's tier is at most the current tier, the
    /// screen opens on that tier's local map. Nothing in this class resets it.
    /// </summary>
    public static bool NeedToGoToCurrentBikeTierCity = false;

    #region Visual objects
    /// <summary>
    /// Info panel
        /// </summary>
    public RaceMapEventInfoPanel mapEventInfoPanel;
    
    public ButtonHelper ButtonMechanic;
    
    /// <summary>
    /// Go back to global map
    /// </summary>
    public ButtonHelper ButtonBackToMap;

    public ButtonHelper ButtonPvP;
    public UILabel ButtonPvPTimer;

    public ButtonHelper ButtonNextToCity;

    public Racing.RaceCfg TemporaryRaceConfig;

    public List<UIPanel> AlphaPanels;

    public RaceTracker RTracker;
    #endregion
    #region Members
    /// <summary>
    /// Combined state of the screen.
    /// </summary>
    private enum VisualState
    {
        NoSet,
        SwitchNoSetToMap,
        ShowMap,
        SwitchMapToType,
        ShowType,
        SwitchTypeToMap,
    }
    /// <summary>
    /// Holds NoSet only before the first show, where OnShow turns it into SwitchNoSetToMap. Later
    /// shows keep the last state unless an override or the start state changes it.
    /// </summary>
    private VisualState _currentVState = VisualState.NoSet;
    private StaticEventRef _currentEventRef = null;
    private StaticEventGroupRef _currentEventGroupRef = null;
    private StaticEventChainRef _currentEventChainRef;
    /// <summary>
    /// Preferred entry point for the next show. It is consulted only when no override exclusion
    /// decides, and OnShow clears it every time.
    /// </summary>
    private UIScreen? _startState = null; 

    #endregion

    /// <summary>
    /// Maps each chain to the number last passed to SetCurrentEventNum. Processing a new non-PvP
    /// event group clears it.
    /// </summary>
    private Dictionary<StaticEventChainRef, int> selections = new Dictionary<StaticEventChainRef, int>();

    public bool IsOnGlobalMap()
    {
        return _currentVState == VisualState.ShowMap;
    }

    public bool IsOnLocalMap()
    {
        return _currentVState == VisualState.ShowType;
    }
    public StaticEventChainRef GetSelectedEventChain()
    {
        return _currentEventChainRef;
    }

    #region Overrode GUI screen methods

    protected override void OnAwake()
    {
        DefBackwardScreen = UIManager.GUIManager.GarageScreen;

        ButtonBackToMap.SetFlowType(UIElement.LOCALMAP_BACK_BTN);
        ButtonBackToMap.AddOnClickDelegate(delegate
        {
			
			// Ignored while the local map view is still hiding, so a click during the transition
			// does not start another switch.
			if(GUIManager.Instance.RaceType.IsYouInSwitchToHide())
				return;

            SetVisualState(VisualState.SwitchTypeToMap);
            // The extra handler is optional; when it is null, only the state switch happens.
            var handler = Env.play.exclusions.GetExtendedHandler(UIElement.LOCALMAP_BACK_BTN);
            if (handler != null) handler();

        });

        // Starts a refresh loop: OnLeaderboardsRefreshed sets this method as the countdown's
        // finish action, so it runs again when the timer ends.
        UpdateLeaderboardsTimer();

        ButtonPvP.AddOnClickDelegate(delegate
        {
            if (Env.play.info.IsPVPLockedByThrottle()) UIMessages.CreatePVPIsTemporaryLockedMessage();
            else GUIManager.Instance.PVPMainScreen.Show();
		});

        ButtonPvP.SetFlowType(UIElement.PVP_BTN);
        
        mapEventInfoPanel.ButtonGO.AddOnClickDelegate(OnButtonGOCick);

        // Panels start fully transparent. OnAfterUpdate then copies the local map panel's alpha
        // onto them after each update.
        UpdateAlpha(0);
        ButtonMechanic.SetOnClickDelegate(ProcessMechanic);
    }
    
    public void SetStartState(UIScreen uiScr)
    {
        _startState = uiScr;
    }
    
    protected override void OnShow()
    {
        UIManager.CameraEffects.SetBaseColor(new Color(0, 0, 0)).Fade(1, 0, 0.5f, false,
            delegate { });
        UIManager.TurnBackgroundTouchEnable(false);
        UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.None);
        UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.None);
        UpdateAlpha(0);
        ButtonNextToCity.SetOnClickDelegate(() =>
        {
            GUIManager.Instance.RaceMap.EmulateClickToSelected();
        });

        // Clears the event, so GetSelectedEvent returns null until a chain is picked again.
        _currentEventRef = null;
        if (_currentVState == VisualState.NoSet)
        {
            _currentVState = VisualState.SwitchNoSetToMap;
        }

        // Entry precedence runs in this order: shortcut exclusion, then override entry point, then
        // _startState. NeedToGoToCurrentBikeTierCity below can still replace the result.
        var ult = Env.play.exclusions.Get<UI_ShortcutToLocalMap>();
        if (ult != null)
        {
            _currentVState = VisualState.ShowType;
        }
        else
        {
            UI_OverrideUIEntryPoint urime = Env.play.exclusions.Get<UI_OverrideUIEntryPoint>();
            bool ok = false;

            if (urime != null)
            {
                if (urime.entryPoint == UIScreen.GLOBAL_MAP)
                {
                    ok = true;
                    _currentVState = VisualState.SwitchNoSetToMap;
                }

                if (urime.entryPoint == UIScreen.LOCAL_MAP)
                {
                    ok = true;
                    _currentVState = VisualState.ShowType;
                }
            }

            // An override whose entry point matches neither map leaves ok false, so _startState is
            // still used.
            if (!ok && _startState.HasValue)
            {
                if (_startState.Value == UIScreen.GLOBAL_MAP)
                    _currentVState = VisualState.SwitchNoSetToMap;

                if (_startState.Value == UIScreen.LOCAL_MAP)
                    _currentVState = VisualState.ShowType;
            }
        }
        
        if (_currentVState == VisualState.ShowType)
        {
            // With an event-group override, that group becomes current. Without one, ShowType
            // reuses the group kept from an earlier visit. In both cases ShowType is applied again
            // by the final SetVisualState call.
            UI_OverrideEventGroupState ueevg = null;
            if (Env.play.exclusions.Has<UI_OverrideEventGroupState>()) {

                ueevg = Env.play.exclusions.Get<UI_OverrideEventGroupState>();
                ProcessRaceMapEventGroup(ueevg.OverridesStatEventGroup);
            }
        }
	
		if(NeedToGoToCurrentBikeTierCity)
		{
			// Example: bike tier 2 with current tier 3 jumps to tier 2's group. Bike tier 4 with
			// current tier 3 changes nothing.
			int selectedBikeTier = Env.play.info.GetSelectedVehicle().vehicle.tier;
			if(selectedBikeTier <= Env.play.info.GetCurrentTier())
			{
				var groupForTier = Env.play.info.GetEventGroupForTier(selectedBikeTier);
				_currentVState = VisualState.ShowType;
				ProcessRaceMapEventGroup(groupForTier);
			}
		}
        
        // The mechanic button is hidden while an event-group override exists. SetActive is called
        // only when the active state actually differs.
        var eeeee = Env.play.exclusions.Has<UI_OverrideEventGroupState>();
        if (ButtonMechanic.gameObject.activeSelf != !eeeee)
            ButtonMechanic.gameObject.SetActive(!eeeee);
        
        // Clearing here makes a start state apply to this one show only.
        _startState = null;
        SetVisualState(_currentVState);
    }

    protected override void OnHide()
    {
        //goes to both LOCAL_MAP and GLOBAL_MAP screens, they logically uses same object, GUIManager.RaceType
        GUIManager.Instance.RaceMap.Hide();
        // Hides the race type view as well, since both maps use it.
        GUIManager.Instance.RaceType.Hide();
        mapEventInfoPanel.Hide();
        UIManager.TurnBackgroundTouchEnable(true);
    }

    protected override void BeforeFirstShow()
    {
    }

    public Dictionary<StaticEventChainRef, int> GetCurrentSelectedEvents()
    {
        return selections;
    }
    #endregion

    #region RaceMapEvent callbacks
    /// <summary>
    /// The group must contain at least one chain, because the first chain becomes the default. The
    /// PvP gauntlet group opens the PvP screen, or a lock message, instead of the local map. In
    /// that case the visual state and selections stay unchanged.
    /// </summary>
    public void ProcessRaceMapEventGroup(StaticEventGroupRef eventGroupRef)
    {
        _currentEventGroupRef = eventGroupRef;
        _currentEventChainRef = _currentEventGroupRef.chains[0];
        if (_currentEventGroupRef.Equals(Env.play.info.GetPVPGauntletGroup()))
        {
            if (Env.play.info.IsPVPLockedByThrottle()) UIMessages.CreatePVPIsTemporaryLockedMessage();
            else GUIManager.Instance.PVPMainScreen.Show();
            return;
        }
        SetVisualState(VisualState.SwitchMapToType);
        selections.Clear();
    }
    
    void ProcessMechanic()
    {
        MechanicQuestionDialog.ShowMechanic();
    }
    /// <summary>
    /// The map object the chain was picked from is passed on to position the race tracker.
    /// </summary>
    public void ProcessRaceMapEventChain(GameObject go, StaticEventChainRef currentEventChainRef)
    {
        _currentEventChainRef = currentEventChainRef;
        ShowRaceTracker(go);
    }
    #endregion

    #region Visual Stuff
    /// <summary>
    /// Every call hides the race tracker first. Switch states set the buttons and then recurse into
    /// ShowMap or ShowType, so _currentVState always ends in a resting state. In SwitchMapToType
    /// the GO flow type is set after the recursion returns.
    /// </summary>
    private void SetVisualState(VisualState newVState)
    {
        _currentVState = newVState;
        RTracker.Hide();
        switch (_currentVState)
        {
            case VisualState.SwitchNoSetToMap:
                ButtonBackToMap.gameObject.SetActive(false);
                ButtonNextToCity.gameObject.SetActive(false);
                mapEventInfoPanel.ButtonGO.SetFlowType(UIElement.GLOBALMAP_NEXT_BTN);
                SetVisualState(VisualState.ShowMap);
                break;
            case VisualState.ShowMap:
                GUIManager.Instance.RaceType.HideSlowly();
                GUIManager.Instance.RaceMap.NeedMoveMapToPoint = true;
                GUIManager.Instance.RaceMap.ShowSlowly();
                ButtonBackToMap.gameObject.SetActive(false);
                ButtonNextToCity.gameObject.SetActive(true);
                mapEventInfoPanel.ButtonGO.SetFlowType(UIElement.GLOBALMAP_NEXT_BTN);
                break;
            case VisualState.SwitchMapToType:
                ButtonBackToMap.gameObject.SetActive(false);
                ButtonNextToCity.gameObject.SetActive(false);
                SetVisualState(VisualState.ShowType);
                mapEventInfoPanel.ButtonGO.SetFlowType(UIElement.LOCALMAP_NEXT_BTN);
                break;
            case VisualState.ShowType:

                GUIManager.Instance.RaceMap.HideSlowly();
                GUIManager.Instance.RaceType.ShowSlowly(_currentEventGroupRef);

                // With the shortcut exclusion, the back button stays hidden, so there is no way
                // back to the global map.
                if (Env.play.exclusions.Has<UI_ShortcutToLocalMap>())
                    ButtonBackToMap.gameObject.SetActive(false);
                else
                    ButtonBackToMap.gameObject.SetActive(true);

                ButtonNextToCity.gameObject.SetActive(false);
                mapEventInfoPanel.ButtonGO.SetFlowType(UIElement.LOCALMAP_NEXT_BTN);
                break;
            case VisualState.SwitchTypeToMap:
                ButtonBackToMap.gameObject.SetActive(false);
                ButtonNextToCity.gameObject.SetActive(false);

                mapEventInfoPanel.ButtonGO.SetFlowType(UIElement.GLOBALMAP_NEXT_BTN);
                SetVisualState(VisualState.ShowMap);
                break;
        }
    }
    private void OnButtonGOCick()
    {
		
		if(GUIManager.Instance.RaceType.IsYouInSwitchToHide())
			return;
		
		StartNormalRace();
    }
    #endregion

    /// <summary>
    /// Returns null while no chain is set. Otherwise it returns the event chosen by ShowRaceTracker
    /// or SetCurrentEventNum, which can itself be null.
    /// </summary>
    public StaticEventRef GetSelectedEvent()
    {
        if (_currentEventChainRef == null) return null;

        return _currentEventRef;
    }

    #region GameLogic
    /// <summary>
    /// The first failing check shows a dialog and returns. Checks run in order: vehicle
    /// eligibility, equipped tricks (skipped for daily chains), resources, then a one-time
    /// extreme-difficulty warning. Race settings and Env.play.currentEvent are written before any
    /// check, so they stay set even when the start stops.
    /// </summary>
    void StartNormalRace()
    {
        var currentEvent = GetSelectedEvent();
        //далее обавляем настройки текущей гонки
        Racing.Race.ExternalConfig = TemporaryRaceConfig;

        Racing.Race.difficultyLevel = Racing.Race.DifficultyLevel.NORMAL;
        Racing.Race.inputApproach = Racing.Race.InputApproach.Buttons;
        Racing.Race.tapsApproach = Racing.Race.TapsApproach.TapsAndTH;
        Racing.Race.trackName = "normal";
        Env.play.currentEvent = new EventProfile {evt = currentEvent};

        if (!Env.play.info.IsVehicleEligeableForEventChain(Env.play.info.GetSelectedVehicle(),
			currentEvent.parentEvtChain))
		{
			// Every {0} is replaced with the tier name of the event's chain.
			string questionText = Zenmetor.Localization.Strings.GetParticularString ("Racemap screen", "You need to be riding an {0} bike to race this event. Please buy or equip an {0} bike to continue");
			questionText = string.Format( questionText, UIUtils.GetTierName( currentEvent.parentEvtChain.tier, false ));

	        UIMessages.CreateInvalideVehicleMessage(questionText, 
				delegate{ BikeShopScreen.ShowWithBikeForTier( currentEvent.parentEvtChain.tier ); },
				delegate{});
			return;
		}

        if (!Env.play.currentEvent.evt.parentEvtChain.isDaily)
        {
		int trickCount = GetRequiresTricksCount();
		if (trickCount != 0)
		{
			UIMessages.CreateEquipTrickMessage(trickCount, delegate { GUIManager.Instance.SkillShopScreen.Show(); }, delegate { });
			return;
		}
        }

        if (!Env.play.info.IsEnoughResourcesToStartEvent(Env.play.currentEvent.evt))
        {
            // The energy still needed is passed to the refill. Its callback goes straight to the
            // pre-race story screen and does not run the remaining checks.
            int energyToBuy = Env.play.info.GetResourcesRequiredToStartEvent(Env.play.currentEvent.evt).pveEnergy;
            EnergyScreen.RefillEnergy(false, (int)energyToBuy,
                delegate
                {
					StorylineScreen.TypeOfStory = StorylineDialogueWrapper.StoryType.PreRace;
					GUIManager.Instance.StorylineScreen.Show();
                });

            return;
        }

        var difficulty = Env.play.info.GetEventDifficulty(Env.play.currentEvent.evt);
        if (difficulty == Difficulty.Extreme)
        {
            // Only HasKey is tested and the stored value is just a marker, so this warning appears
            // once for as long as the key exists in PlayerPrefs.
            const string diffExtKey = "Difficulty_extreme_already_was";
            if (!PlayerPrefs.HasKey(diffExtKey))
            {
                PlayerPrefs.SetString(diffExtKey, "!");
                RaceMode raceMode = Env.play.currentEvent.evt.rules.raceMode;
                // Motocross and StepUp races point the player to bike upgrades; all other modes point to
                // the trick shop.
                if (raceMode == RaceMode.Motocross || raceMode == RaceMode.StepUp)
                {
                    UIMessages.CreateExtremeDifficultyMessage(
                        Zenmetor.Localization.Strings.GetParticularString("Extreme race difficulty", "You should upgrade your bike first."),
                        Zenmetor.Localization.Strings.GetParticularString("Extreme race difficulty", "THIS MISSION WILL BE CHALLENGING"),
                        ContinueStart,
                        delegate { GUIManager.Instance.UpgradesScreen.Show(); });
                }
                else
                {
                    UIMessages.CreateExtremeDifficultyMessage(
                        Zenmetor.Localization.Strings.GetParticularString("Extreme race difficulty", "You should upgrade your trick first."),
                        Zenmetor.Localization.Strings.GetParticularString("Extreme race difficulty", "THIS MISSION WILL BE CHALLENGING"),
                        ContinueStart,
                        delegate { GUIManager.Instance.SkillShopScreen.Show(); });
                }

                return;
            }
        }

        ContinueStart();
    }
    /// <summary>
    /// Last step of the start sequence. It is also the continue action of both extreme-difficulty
    /// dialogs.
    /// </summary>
    void ContinueStart()
    {
        GUIManager.Instance.RaceType.HideSlowly();

        Env.play.tutorial.StartCustomTutorialForEvent(Env.play.currentEvent, Env.play.state.tutorialState);
		StorylineScreen.TypeOfStory = StorylineDialogueWrapper.StoryType.PreRace;
		GUIManager.Instance.StorylineScreen.Show();
		
    }
    #endregion
    /// <summary>
    /// Returns how many trick slots the event needs when too few tricks are equipped, otherwise 0.
    /// Only Freestyle and SpeedAndStyle modes need tricks, and the need is the chain tier clamped
    /// to 0..3. Example: tier 2 with one trick gives 1 &lt; 2, so it returns 2. Tier 5 with three
    /// tricks needs 3 and has 3, so it returns 0.
    /// </summary>
    int GetRequiresTricksCount()
    {
        int usedSlots = 0;
        if (Env.play.currentEvent.evt.rules.raceMode != RaceMode.Freestyle &&
            Env.play.currentEvent.evt.rules.raceMode != RaceMode.SpeedAndStyle) return usedSlots;
        usedSlots = Mathf.Clamp(Env.play.currentEvent.evt.parentEvtChain.tier, 0, 3);
        int count = 0;
        if (Env.play.info.GetTrickAtSlot(TrickSlot.Slot1) != null) count++;
        if (Env.play.info.GetTrickAtSlot(TrickSlot.Slot2) != null) count++;
        if (Env.play.info.GetTrickAtSlot(TrickSlot.Slot3) != null) count++;

        return count < usedSlots ? usedSlots : 0;
    }

    #region VisualThings
    private void UpdateAlpha(float alpha)
    {
        // Does nothing when the panel list is not assigned.
        if (null == AlphaPanels) return;
        foreach ( var panel in AlphaPanels )
        {
            panel.alpha = alpha;
        }
    }
    protected override void OnAfterUpdate()
    {
        float alpha = UIManager.GUIManager.RaceType.GetOwnPanelAlpha();
        UpdateAlpha(alpha);
    }
    #endregion

    /// <summary>
    /// Returns the index of the first event equal to ev. When ev is missing it returns 0, the same
    /// as the chain's first event.
    /// </summary>
    private int FindEventIndex(List<StaticEventRef> arr, StaticEventRef ev)
    {
        for (int i = 0; i < arr.Count; i++)
        {
            if (arr[i].Equals(ev)) return i;
        }

        return 0;
    }
    
    /// <summary>
    /// For replayable chains, preselects the previous event when the current one is Hard or
    /// Extreme. Example: index 3 rated Hard gives 2. Index 0 always stays 0.
    /// </summary>
    private int GetEventToSelectNum(int currentEvtNum)
    {
	    int eventNumToSelect = currentEvtNum;

	    var d = Env.play.info.GetEventDifficulty(_currentEventRef);

	    if ( _currentEventChainRef.isReplayable && eventNumToSelect > 0 )
	    {
		    if (d == Difficulty.Extreme || d == Difficulty.Hard)
		    {
			    eventNumToSelect--;
		    }
	    }

	    return eventNumToSelect;
    }

    private void ShowRaceTracker(GameObject eventObject)
    {
		_currentEventRef = null;
		
		// A completed chain that cannot be replayed logs an error and leaves _currentEventRef
		// null.
		if(Env.play.info.IsEventChainComplete(_currentEventChainRef) && !_currentEventChainRef.isReplayable)
		{
			Debug.LogError("Some error!!!");
			return;
		}

		// A completed replayable chain defaults to its last event. Otherwise the chain's current
		// event is used.
		_currentEventRef = Env.play.info.IsEventChainComplete(_currentEventChainRef) ? 
				_currentEventChainRef.events[_currentEventChainRef.events.Count-1] :
				Env.play.info.GetCurrentEventInChain(_currentEventChainRef);
		
	    var evts = _currentEventChainRef.events;

		var num = evts.Count;

        int currentEvtNum = FindEventIndex(evts, _currentEventRef);
        // Non-replayable chains, or chains at their first event, skip the tracker and open the
        // info panel directly. Otherwise the tracker gets the event count, the 1-based current
        // position and the preselected index.
        if (!_currentEventChainRef.isReplayable || currentEvtNum == 0) {
            RTracker.Hide();

            mapEventInfoPanel.Show(_currentEventGroupRef, _currentEventChainRef, _currentEventRef);
            return;
        }

		RTracker.Show(num, currentEvtNum + 1, GetEventToSelectNum(currentEvtNum), _currentEventChainRef);
        ResetRaceTrackerPosition(eventObject);
	}
    /// <summary>
    /// The event is taken from the tracker's selected index, not from num; num is only stored in
    /// selections. Remove before Add replaces an existing entry, because Add throws on a duplicate
    /// key.
    /// </summary>
    public void SetCurrentEventNum(int num)
    {
		_currentEventRef = _currentEventChainRef.events[RTracker.GetSelectedNum()];
		mapEventInfoPanel.Show(_currentEventGroupRef, _currentEventChainRef, _currentEventRef);

		selections.Remove(_currentEventChainRef);
		selections.Add(_currentEventChainRef,num);
    }

	public void ResetRaceTrackerPosition(GameObject go)
	{
		if (!RTracker.IsShown())
		{ //@HOOK: Это, на самом деле, хак. Сам race tracker нигде не реагирует на выключение экрана.
			return;
		}

		// Projects the object through the local map camera to screen pixels, then to centred UI
		// units. Example: Screen.width 1920, o.x 1440 and ActiveScreenWidth 1280 give (0.75 - 0.5)
		// * 1280 = 320.
		var o = UIManager.GUIManager.RaceType.OwnCamera.WorldToScreenPoint(go.transform.position);
        
		o.x = (o.x / Screen.width - 0.5f) * UIManager.ActiveScreenWidth;
		o.y = (o.y / Screen.height - 0.5f) * UIManager.ActiveScreenHeight;

		RTracker.SetDisplayPosition(new Vector2(o.x, o.y));
	}
    #region Leaderboards
    private void UpdateLeaderboardsTimer()
    {
        Env.leaderboards.RefreshLeaderboards(OnLeaderboardsRefreshed);
    }
    private void OnLeaderboardsRefreshed()
    {
        // Counts down to the end of the weekly leaderboard and refreshes again when the countdown
        // finishes.
        var leaderboard = Env.leaderboards.GetLeaderboardByTimeScope(TimeScope.Week);
        var leaderboardTime = Env.leaderboards.GetTimeToLeaderboardComplete(leaderboard);

        var lbTimer = ButtonPvPTimer.gameObject.GetComponent<SelfCountdownLabel>();
        lbTimer.DMHSFormat = true;
        // The format string colours the countdown text with NGUI-style colour tags.
        lbTimer.Show(Env.playTime.UtcNow + leaderboardTime, "[AAAAAA]{0}[FFFFFF]");
        lbTimer.OnFinishAction = UpdateLeaderboardsTimer;
    }
    #endregion
}
