/*
 * Manages the panel of event-chain markers for one event group on the race map. The child markers
 * are collected once. Each Init then hides all markers and re-initializes the ones for the chains
 * to show, taken either from an override exclusion or from the group's visible chains. It then
 * picks one marker and routes it through OnEventClick. That handler records the selection per
 * group, tells the race map screen and moves the select indicator. Show and Hide act at once.
 * ShowSlowly and HideSlowly set a transition that Update advances, fading both panels while moving
 * the camera field of view between 90 and 60.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.Localization;

public class RaceTypePanelController : MonoBehaviour {
	public Transform EventsParentTransform;

	/// <summary>
	/// Show and Hide are resting states. ShowToHide and HideToShow are transitions advanced in
	/// Update. NoSet exists only before the first Show or Hide.
	/// </summary>
	private enum OwnState {
		NoSet,
		Show,
		ShowToHide,
		Hide,
		HideToShow
	}

	private 	bool			_alreadyInited = false;
	public 		UIPanel 		OwnPanel;
	public 		UIPanel 		OwnPanel2;
	public 		Camera	 		OwnCamera;		
	public 		Camera	 		OwnCamera2;		
	private 	OwnState 		_ownState = OwnState.NoSet;
	/// <summary>
	/// Transition progress; it can start negative to delay a show. The visible fade covers only 0
	/// to 0.25 because Update multiplies the step by 4, and the state changes when the step reaches
	/// 1.
	/// </summary>
	private 	float	 		_ownStateStep;
	/// <summary>
	/// Step units per second. At 0.7 a transition takes about 1.43 s to finish, and the fade itself
	/// is done after about 0.36 s.
	/// </summary>
	public	 static float 		SWITCHSPEED = 0.7f;

	private 	GameObject 				_objForSelect;
	private 	List<RaceTypeGameEvent> _allEvents = new List<RaceTypeGameEvent>();
	private 	Game.StaticEventGroupRef _statEventGroupRef;
	private 	GameObject 				 _mechanicObject;
	/// <summary>
	/// Static, so all instances share it. It maps an event group id to the object name of the
	/// marker last clicked in that group.
	/// </summary>
	private static Dictionary<string, string> _selectedChains = new Dictionary<string, string>();					// all selected chains ids

	/// <summary>
	/// Runs only once and looks only at direct children. The child named Event_Mechanic is kept
	/// apart from _allEvents and gets the click handler, which then ignores it by name. Other
	/// markers have their chain cleared so that markers never initialized can be told apart.
	/// </summary>
	private void FirstSelfInit() {
		if(_alreadyInited)
			return;
		_alreadyInited 	= true;
		_allEvents.Clear();
		for(int i = 0; i < EventsParentTransform.childCount; ++i) {
			RaceTypeGameEvent rtge = EventsParentTransform.GetChild(i).gameObject.GetComponent<RaceTypeGameEvent>();
			if(null != rtge) {											// find all events
				if(rtge.gameObject.name.Equals("Event_Mechanic")) {
					_mechanicObject 		= rtge.gameObject;
					rtge.OnClickEvent 	   += OnEventClick;				
				} else {
					rtge.OwnChainRef		= null;
					_allEvents.Add(rtge);
				}
			}
		}
		
		for(int i = 0; i < _allEvents.Count; ++i)
			_allEvents [i].OnClickEvent += OnEventClick;				// add events
	}
	
	public bool IsYouInSwitchToHide() {
		return _ownState == OwnState.ShowToHide;
	}
	
	public float GetOwnPanelAlpha() {
		// An inactive panel reports 0 whatever alpha it last had.
		if(gameObject.activeSelf == false)
			return 0f;
		return OwnPanel.alpha;	
	}
	
	private bool IsMeInSwitchMode() {
		// Also true in NoSet.
		return _ownState != OwnState.Hide && _ownState != OwnState.Show;
	}

	/// <summary>
	/// Step 1 gives full alpha and a field of view of 60; step 0 gives alpha 0 and 90. For example,
	/// 0.5 gives 75. Both cameras always share the same field of view.
	/// </summary>
	private void SetVisibleStep(float step) {
		OwnPanel.alpha 				= step;
		OwnPanel2.alpha 			= step;
		OwnCamera.fov				= (step * 60f) + (1f - step) * 90f;
		OwnCamera2.fov				= OwnCamera.fov;
	}

	public void Show(Game.StaticEventGroupRef statEventGroupRef) {
		_ownState		 			= OwnState.Show;
		SetVisibleStep(1f);
		_statEventGroupRef			= statEventGroupRef;		
		Init();
		gameObject.SetActive(true);
		WorkClearFlags();
	}
	
	public void Hide() {
		_ownState		 			= OwnState.Hide;
		SetVisibleStep(0f);
		gameObject.SetActive(false);
		WorkClearFlags();
	}
	
	/// <summary>
	/// The step starts at minus the recommended slow time. For example, with a slow time of 0.5 the
	/// panel stays invisible for about 0.71 s at SWITCHSPEED 0.7 before it fades in.
	/// </summary>
	public void ShowSlowly(Game.StaticEventGroupRef statEventGroupRef) {
		_statEventGroupRef 			= statEventGroupRef;		
		Init();
		gameObject.SetActive(true);
		_ownState		 			= OwnState.HideToShow;
		_ownStateStep				= -UIManager.GUIManager.RaceMap.GetRecomendedSlowTime(); 
		SetVisibleStep(0f);	
		WorkClearFlags();
	}
	
	public void HideSlowly() {
		// An inactive panel drops straight to Hide without a transition. An active one fades out
		// from full visibility.
		if(false == gameObject.activeSelf)
			_ownState		 			= OwnState.Hide;
		else
			_ownState		 			= OwnState.ShowToHide;
		_ownStateStep				= 0f; 
		SetVisibleStep(1f);		
		WorkClearFlags();
	}
	
	private string GRND() {
		// Random.Range with ints excludes the upper bound, so the result is a six-digit string
		// from 100000 to 999998.
		return Random.Range(100000, 999999).ToString();
	}
		
	private void Init() {
		FirstSelfInit();
		// Only markers that AddStaticEventChain initializes again can become active, because
		// RaceTypeGameEvent.Init sets their visibility.
		foreach(RaceTypeGameEvent rtge in _allEvents)		// deactivate all events
			rtge.gameObject.SetActive(false);
		GameObject lastObj = null;
		if(Env.play.exclusions.Has<Game.UI_OverrideEventGroupState>()){		// congnitive events
			Game.UI_OverrideEventGroupState cog = Env.play.exclusions.Get<Game.UI_OverrideEventGroupState>();
			// A group is still needed here because OnEventClick uses its id and SetObjForSelect
			// uses its tier, so tier 1 is used when none was passed.
			_statEventGroupRef			= _statEventGroupRef ?? Env.play.info.GetEventGroupForTier(1);
			for(int i = 0 ; i < cog.OverridesStatEventChains.Count; ++i) {
	 			// Every override chain is added whether or not it is visible. The result of the
	 			// last call, which may be null, becomes the preselected marker.
	 			GameObject obj = AddStaticEventChain(cog.OverridesStatEventChains[i], false);
				lastObj = obj;
			}
		} else {	// usual events
			Game.StaticEventChainRef 	statEventChainRef = null;
			// A shortcut exclusion with a group replaces the group passed by the caller. The
			// results of AddStaticEventChain are ignored here, so lastObj stays null and the
			// selection is computed.
			Game.UI_ShortcutToLocalMap  shtcut		  = Env.play.exclusions.Get<Game.UI_ShortcutToLocalMap>();
			if(null != shtcut) {
				if(null != shtcut.eventGroup) {
					_statEventGroupRef	= shtcut.eventGroup;
				}
			}
			_statEventGroupRef			= _statEventGroupRef ?? Env.play.info.GetEventGroupForTier(1);
			for(int i = 0; i < _statEventGroupRef.chains.Count; ++i) {
				statEventChainRef 	= _statEventGroupRef.chains [i];
				if(Env.play.info.IsEventChainVisible(statEventChainRef)) {
					AddStaticEventChain(statEventChainRef, true);
				}
			}
		}
		
		SelectChainOnShow(lastObj);					// and select some
	} 
	
	/// <summary>
	/// Chooses the marker to preselect. The chain of the event just played wins if it is in this
	/// group's tier, is a PVE race, is visible, and is replayable or incomplete. It is rejected
	/// when its current event is Extreme in a non-replayable chain, or Hard and the last result was
	/// a loss. Otherwise every eligible chain's current event is sorted by difficulty and picked by
	/// bucket and chain kind.
	/// </summary>
	private void SetObjForSelect() {
		List<Game.StaticEventRef> extremalEvs 	= new List<Game.StaticEventRef>();
		List<Game.StaticEventRef> hardEvs 	  	= new List<Game.StaticEventRef>();
		List<Game.StaticEventRef> challengEvs 	= new List<Game.StaticEventRef>();
		List<Game.StaticEventRef> normalEvs		= new List<Game.StaticEventRef>(); 
		List<Game.StaticEventRef> evList		= null;
		
		RaceTypeGameEvent	 rtge				= null;
		Game.StaticEventRef  evtToSelect 		= Env.play.currentEvent != null ? Env.play.currentEvent.evt : null;
		Game.StaticEventChainRef lastChain 		= evtToSelect != null ? evtToSelect.parentEvtChain : null;
		
		// lastChain is null only when evtToSelect is null, so the short-circuit protects the tier
		// access.
		if(evtToSelect != null && _statEventGroupRef.tier == lastChain.tier) { 		// if last event in this tier
			if(Env.play.currentEvent.evtType == Game.EventProfile.Type.PVE) 		// and if last event is RACE
				if(Env.play.info.IsEventChainVisible(lastChain)) {				// srandart srars are visible
					if(lastChain.isReplayable || !Env.play.info.IsEventChainComplete(lastChain)) {
					Game.StaticEventRef CurEv = Env.play.info.GetCurrentEventInChain(lastChain);					// select current event (not the is replayable)
					Game.Difficulty diffCurEv = Env.play.info.GetEventDifficulty(CurEv);
					switch(diffCurEv) {
					case Game.Difficulty.Extreme:
						if(!lastChain.isReplayable)
							evtToSelect = null;						// extremal not selectable
						break;
					case Game.Difficulty.Hard:						// hard, all except won
						if(Env.play.currentEventResults != null && Env.play.currentEventResults.playerResult != null && 
							!Env.play.currentEventResults.playerResult.won)	
							evtToSelect = null;
						break;
					default:
						break;
					}
				if(evtToSelect != null) {			// select last race event
					// If no marker carries that chain, the code falls through to the general scan.
					rtge 		= _allEvents.Find(i => i.OwnChainRef != null && i.OwnChainRef.id == lastChain.id);
					_objForSelect				= rtge != null ? rtge.gameObject : null;
					if(_objForSelect != null)
						return;
					}
				}
			}
		}
			
		foreach(Game.StaticEventChainRef ch in _statEventGroupRef.chains) 
			if(Env.play.info.IsEventChainVisible(ch)) { 	// srandart srars are visible
				if(ch.isReplayable || !Env.play.info.IsEventChainComplete(ch)) {	// replayable or current
					// A daily chain is considered only when the cooldown estimate is
					// TimeSpan.MinValue.
					if(ch.isDaily == false || Env.play.info.GetDailyCooldownEstimated() == System.TimeSpan.MinValue) {
					Game.StaticEventRef CurEv = Env.play.info.GetCurrentEventInChain(ch);	// current event
					Game.Difficulty diffCurEv = Env.play.info.GetEventDifficulty(CurEv);	// its difficult
					int chIndex 	= ch.events.IndexOf(CurEv);								// current event index
					// For a replayable chain past its first event whose current event is Hard or
					// Extreme, this walks back. It skips Extreme events, provisionally takes
					// others and stops at Challenging or Easy. For example, [Easy, Hard, Extreme,
					// Extreme*] takes Hard at index 1, then Easy at index 0, and stops.
					if(ch.isReplayable && chIndex > 0){								// if current is replayable
						if(diffCurEv == Game.Difficulty.Extreme || diffCurEv == Game.Difficulty.Hard) {				// if diff is EXTREMAL or HARD
							for(int index = chIndex - 1; index >= 0; --index) {			// find last event which not EXTREAMAL
								Game.StaticEventRef tEv = ch.events[index];
								Game.Difficulty tdiff = Env.play.info.GetEventDifficulty(tEv);
								if(tdiff != Game.Difficulty.Extreme)
								{
									CurEv 	= tEv;
									diffCurEv = tdiff;
								if(tdiff == Game.Difficulty.Challenging || tdiff == Game.Difficulty.Easy)
									break;
								}
							}	// for index
						}
					}	// if current is replayable
					
					switch(diffCurEv) {
					case Game.Difficulty.Extreme:
						extremalEvs.Add(CurEv);
						break;
					case Game.Difficulty.Hard:
						hardEvs.Add(CurEv);
						break;
					case Game.Difficulty.Challenging:
						challengEvs.Add(CurEv);
						break;
					default:
						normalEvs.Add(CurEv);
						break;
					}							
				}	// current
			}	// visible
		}	// for		
		// Bucket priority is Challenging, then normal, then Hard, with Extreme only when all the
		// others are empty.
		evList = extremalEvs;
		if(challengEvs.Count > 0)
			evList = challengEvs;
		else if(normalEvs.Count > 0)
			evList = normalEvs;		
		else if(hardEvs.Count > 0)
			evList = hardEvs;
		if(evList.Count == 0) {
			_objForSelect = null;
			return;
		}
		// Each bucket holds a single difficulty, so the first entry decides. Extreme prefers
		// replayable chains, and the other buckets prefer story chains, before the fallbacks
		// below.
		evtToSelect 			= Env.play.info.GetEventDifficulty(evList[0]) == Game.Difficulty.Extreme	// replayable for extremal, else story
			? evList.Find(i => i.parentEvtChain.isReplayable == true) 
			: evList.Find(i => i.parentEvtChain.isStory  == true);	
	
		if(evtToSelect == null)					// see none-replayable none-daily
			evtToSelect = evList.Find(i => i.parentEvtChain.isReplayable == false && i.parentEvtChain.isDaily == false);
		if(evtToSelect == null)					// see daily
			evtToSelect = evList.Find(i => i.parentEvtChain.isDaily == true);
		if(evtToSelect == null)					// see replayble
			evtToSelect = evList.Find(i => i.parentEvtChain.isReplayable == true);		
		rtge 			= evtToSelect != null ? _allEvents.Find(i => i.OwnChainRef != null && i.OwnChainRef.id == evtToSelect.parentEvtChain.id) : null;
		_objForSelect	= rtge != null ? rtge.gameObject : null;
	}
	
	/// <summary>
	/// A given object wins over the computed choice. If neither gives a marker, the first marker
	/// with a visible chain is used. OnEventClick returns early when the result is still null.
	/// </summary>
	private void SelectChainOnShow(GameObject storyObj) {
		if(null == storyObj)
			SetObjForSelect();
		else
			_objForSelect = storyObj;
		
		if(null == _objForSelect) {		// check for availability
			foreach(RaceTypeGameEvent rteg in _allEvents) {
				if(rteg.OwnChainRef != null && Env.play.info.IsEventChainVisible(rteg.OwnChainRef)) {
				_objForSelect = rteg.gameObject;
				break;
				}
			}
		}
		
		OnEventClick(_objForSelect);
	}
	
	/// <summary>
	/// Finds the marker whose object name, compared case-insensitively, is "event_" plus the
	/// chain's map position id. The marker is always initialized. With onlyStory, it is returned
	/// only for an incomplete or replayable chain that has a story; otherwise null is returned.
	/// </summary>
	private GameObject AddStaticEventChain(Game.StaticEventChainRef chainRef, bool onlyStory) {			// set event chain position
		string altName 			= "event_" + chainRef.mapPositionId;
		altName = altName.ToLower();
		RaceTypeGameEvent rtge 	= null;
		
		foreach(RaceTypeGameEvent rte in _allEvents) {
			string sss = rte.gameObject.name.ToLower();
			if(altName.Equals(sss)) {
				rtge = rte;				
				break;
			}
		}
		
		if(null == rtge) {			// find nessesary RaceTypeGameEvent
			Debug.LogError("RaceTypePanelController can't find mapPositionId: " + chainRef.mapPositionId);
			return null;
		}
		
		rtge.Init(chainRef);
		if(onlyStory) {
			if(!Env.play.info.IsEventChainComplete(chainRef) || chainRef.isReplayable) {
				if(Env.play.info.IsEventChainHasStory(chainRef))
					return rtge.gameObject;
			}
			return null;
		}
		return rtge.gameObject;
	}
	
	private void OnEventClick(GameObject go) {
		if(null == go)
			return;
		if(go.name.Equals("Event_Mechanic"))
			return;
		RaceTypeGameEvent rteg = go.GetComponent<RaceTypeGameEvent>();
		if(null == rteg ) 
			return;

		// The entry is removed before Add because Dictionary.Add throws on a duplicate key.
		if(_selectedChains.ContainsKey(_statEventGroupRef.id)) 
			_selectedChains.Remove(_statEventGroupRef.id);
		_selectedChains.Add(_statEventGroupRef.id, go.name);
		_objForSelect 	= go;
		(UIManager.GUIManager.RaceMapScreen as RaceMapScreen).ProcessRaceMapEventChain(go, rteg.OwnChainRef);		//tell show map about new chain
		// Each marker in _allEvents needs a RaceTypeSelectIndicator, because the result is used
		// without a null check. Only the clicked marker is flagged as selected.
		for(int i = 0; i < _allEvents.Count; ++i) {
			RaceTypeSelectIndicator rtsi = _allEvents [i].gameObject.GetComponent<RaceTypeSelectIndicator>();
			rtsi.IsSelected = _allEvents [i].gameObject.Equals(go);
		}			
	}
		
	private void Update() {
		// While the step is negative nothing happens. After that, the race tracker is reset every
		// frame until the state reaches Show.
		if(_ownState == OwnState.HideToShow) {
			_ownStateStep += Time.deltaTime * SWITCHSPEED;
			if(_ownStateStep >= 0f) {
				(UIManager.GUIManager.RaceMapScreen as RaceMapScreen).ResetRaceTrackerPosition(_objForSelect);
				SetVisibleStep(Mathf.Clamp01(_ownStateStep * 4f));
				if(_ownStateStep >= 1f)
					_ownState	= OwnState.Show;
			}
		}
		if(_ownState == OwnState.ShowToHide) {
			_ownStateStep += Time.deltaTime * SWITCHSPEED;
			if(_ownStateStep >= 0f) {
				// A mirror of the show fade: fully hidden at a step of 0.25, and Hide deactivates
				// the panel at 1.
				SetVisibleStep(Mathf.Clamp01(1f -Mathf.Clamp01(_ownStateStep * 4f)));
				if(_ownStateStep >= 1f)
					Hide();
			}
		}
		WorkClearFlags();
		if(null != _mechanicObject) {
			// The mechanic marker is shown only while no override exclusion exists, and this is
			// checked every frame.
			bool shouldShowMechanic = !Env.play.exclusions.Has<Game.UI_OverrideEventGroupState>();
			if(_mechanicObject.activeSelf != shouldShowMechanic)
				_mechanicObject.SetActive(shouldShowMechanic);
		}
	}
	
	/// <summary>
	/// Called after every state change and every frame. The second camera clears to skybox only
	/// while the race map object is active; otherwise it clears to transparent black.
	/// </summary>
	private void WorkClearFlags() {			// for avoid crash on IOS
		if(UIManager.GUIManager.RaceMap.gameObject.activeSelf) {
			OwnCamera2.clearFlags			= CameraClearFlags.Skybox;
		} else {
			OwnCamera2.clearFlags			= CameraClearFlags.SolidColor;
			OwnCamera2.backgroundColor		= new Color(0f, 0f, 0f, 0f);
		}	
	}	
}
