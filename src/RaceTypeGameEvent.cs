/*
 * Drives one event-chain marker on the race map. Init reads the player's progress for the chain to
 * set its name, a coloured percentage or lock text, the race-mode icon and whether the marker is
 * shown. A completed, non-replayable chain is greyed out; if it is daily, its label shows a
 * countdown that is refreshed every frame until the cooldown ends and Init runs again. For
 * replayable chains, Update follows the event the map screen has selected so the icon matches.
 * Presses from two listeners become a single OnClickEvent call, but only for a release that had no
 * drag.
 */
using UnityEngine;

public class RaceTypeGameEvent : MonoBehaviour {
	/// <summary>
	/// Assigned by Init; the panel controller sets it to null on markers that have no chain yet.
	/// </summary>
	public Game.StaticEventChainRef OwnChainRef {get; set;}

	public UILabel 			LabelName;
	public UILabel 			LabelProgress;
	public UISlider 		ProgressBar;
	public UIEventListener	LabelsEventListener;
	public UIEventListener	BottomEventListener;
	public UISprite 		Icon;		
	
	private 	bool		_isPressed = false;
	private 	bool		_wasMoved = false;

	private		int 		_currentEventNum;
	
	/// <summary>
	/// Starts true, so presses are ignored and Update does nothing until Init has run.
	/// </summary>
	private 	bool		_isCompleteAndNotReplayable = true;
	private 	bool		_isDaily					= false;
	/// <summary>
	/// Race mode last applied to the icon, so a repeated call with the same mode does not set the
	/// sprite again.
	/// </summary>
	private 	Game.RaceMode? oldMode					= null;
	
	/// <summary>
	/// Starts as a no-op so it can be invoked safely with no subscribers; the panel controller adds
	/// its handler with +=.
	/// </summary>
	public		UIEventListener.VoidDelegate	OnClickEvent = (GameObject go) => { };

	/// <summary>
	/// Both the label area and the bottom area feed the same handlers, so a press on either counts
	/// as one marker.
	/// </summary>
	private void Awake() {
		LabelsEventListener.onPress 	+= this.OnPress;
		LabelsEventListener.onDrag 		+= this.OnDrag;
		BottomEventListener.onPress 	+= this.OnPress;
		BottomEventListener.onDrag 		+= this.OnDrag;
	}
	
	public void SetCurrentEventNum(Game.StaticEventRef ev) {
		// With a null event the first event of the chain decides the icon. A mode missing from the
		// switch below is still stored, but the sprite stays as it was.
		if(ev == null)
			ev 	= OwnChainRef.events[0];
		Game.RaceMode mode = ev.rules.raceMode;
		if(oldMode.HasValue && oldMode.Value == mode)
			return;
		oldMode = mode;
		switch(mode){
		case Game.RaceMode.Freestyle:			Icon.spriteName = "icon_map_freestyle"; break;
		case Game.RaceMode.Motocross:			Icon.spriteName = "icon_map_motocross"; break;
		case Game.RaceMode.SpeedAndStyle:		Icon.spriteName = "icon_map_speedStyle"; break;
		case Game.RaceMode.StepUp:				Icon.spriteName = "icon_map_stepup"; break;
		}
	}

	public void SetCurrentEventNum(int currentEventNum) {
		SetCurrentEventNum(OwnChainRef.events[currentEventNum]);
	}
	
	public void Init(Game.StaticEventChainRef chainRef) {
		OwnChainRef				= chainRef;

		// This flag is recalculated on every Init, so a chain that has become replayable or
		// incomplete again leaves the greyed branch.
		_isCompleteAndNotReplayable		= Env.play.info.IsEventChainComplete(OwnChainRef) && !OwnChainRef.isReplayable;
		
		if(_isCompleteAndNotReplayable) {			
			ProgressBar.sliderValue	= 0f;
			LabelName.text			= OwnChainRef.name;	
			LabelName.color			= Color.gray;
			
			_isDaily				= OwnChainRef.isDaily;
			if(_isDaily) {
				UpdateDailyLockTime();
				LabelProgress.color		= Color.gray;
			}
			else {				
				LabelProgress.text 		= Zenmetor.Localization.Strings.GetParticularString("EventChain is completed", "COMPLETED");
				LabelProgress.color		= Color.gray;
			}
			
			// Visibility is applied in both branches, even for completed chains.
			gameObject.SetActive(Env.play.info.IsEventChainVisible(OwnChainRef));
			return;
		}
		LabelName.color				= Color.white;
		LabelProgress.color			= Color.white;
		
		// A non-replayable chain shows the mode of the player's current event. A replayable chain
		// starts at its first event, and Update then follows the map screen's selection.
		if(!OwnChainRef.isReplayable)
			SetCurrentEventNum(Env.play.info.GetCurrentEventInChain(OwnChainRef));
		else
			SetCurrentEventNum(0);
		
		float  progress			= Env.play.info.GetEventChainProgress(OwnChainRef);
		ProgressBar.sliderValue	= progress;
		
		bool   isLocked			= Env.play.info.IsEventChainLocked(OwnChainRef);
		
		SetLocked(isLocked);
		if(isLocked)
			LabelProgress.text 	= Zenmetor.Localization.Strings.GetParticularString("City screen", "LOCKED");
		else 
			LabelProgress.text	= "[" + GetProgressHexColor(progress) + "]" + Mathf.RoundToInt(progress * 100f).ToString() + "%" + "[FFFFFF]" + " "
					+ Zenmetor.Localization.Strings.GetParticularString("City screen", "COMPLETE");
		
		LabelName.text			= OwnChainRef.name;
		
		gameObject.SetActive(Env.play.info.IsEventChainVisible(OwnChainRef));
	}
		
	/// <summary>
	/// Blends linearly from red at 0 to green at 1, after clamping, and returns six hex digits
	/// without a '#'. For example, 0 gives FF0000 and 1 gives 00FF00.
	/// </summary>
	private string GetProgressHexColor(float progress) {
		progress	= Mathf.Clamp01(progress);
		Color cR	= Color.red;
		Color cG	= Color.green;
		Color cC	= cR * (1f - progress) + cG * progress;
		
		string cRed		= Mathf.RoundToInt(cC.r * 255f).ToString("X");
		// ToString("X") does not pad, so values below 16 get a leading zero to keep each channel
		// two digits wide.
		if(cRed.Length == 1) 
			cRed	= "0" + cRed;
		string cGreen	= Mathf.RoundToInt(cC.g * 255f).ToString("X");
		if(cGreen.Length == 1) 
			cGreen	= "0" + cGreen;
		string cBlue	= Mathf.RoundToInt(cC.b * 255f).ToString("X");
		if(cBlue.Length == 1) 
			cBlue	= "0" + cBlue;
		
		return cRed + cGreen + cBlue;
	}

	void Start () {
	}
	
	private void UpdateDailyLockTime() {
		System.TimeSpan cooldownSpan	= Env.play.info.GetDailyCooldownEstimated();
		// A negative span or TimeSpan.MinValue means the daily chain is available again, so Init
		// runs again to re-read its state instead of showing a countdown.
		if(cooldownSpan.TotalMilliseconds < 0d || cooldownSpan.Equals(System.TimeSpan.MinValue)) {
			Init(OwnChainRef);
			return;
		}
		
		string lText 	= Zenmetor.Localization.Strings.GetParticularString("Daily event chain", "NEXT IN: {0}");
		lText			= string.Format(lText, UIUtils.TimeSpanToDMHSString(cooldownSpan));		
		LabelProgress.text = lText;
	}
	
	// Update is called once per frame
	void Update () {
		// Completed, non-daily markers need nothing per frame. Daily ones refresh their countdown
		// text each frame.
		if(_isCompleteAndNotReplayable) {
			if(_isDaily) 
				UpdateDailyLockTime();
			return;
		}
		
		// The map screen keeps a map from chain to selected event index. If this chain has no
		// entry, the icon is left unchanged.
		if(OwnChainRef.isReplayable) {
			System.Collections.Generic.Dictionary<Game.StaticEventChainRef, int> evs			= (GUIManager.Instance.RaceMapScreen as RaceMapScreen).GetCurrentSelectedEvents();
			int ev ;
			if(evs.TryGetValue(OwnChainRef, out ev))
				SetCurrentEventNum(ev);
		}
	}
	
	private void SetLocked(bool isLocked) {
		
	}
	
	private void OnPress(GameObject go, bool state) {
		if(_isCompleteAndNotReplayable)
			return;		
		// The click fires on the release edge only when a press is held and no drag occurred since
		// the last press change.
		if(false == state && _isPressed && false == _wasMoved)
			OnClickEvent(gameObject);
		// Every change of press state clears the drag flag, so a drag only cancels the click of
		// the press it happened in.
		_isPressed = state;
		_wasMoved = false;
	}

	private void OnDrag(GameObject go, Vector2 delta) {
		_wasMoved = true;
	}
}
