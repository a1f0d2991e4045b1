/*
 * Drives a single tutorial overlay on the HUD whose whole look is set by one preset object at a
 * time. Start builds a fixed set of presets into static fields and wires the fullscreen blocker's
 * click to this component. Callers use the static Show, Hide and IsShown, which reach the instance
 * through UIManager.HUDManager.tutorialPanel. _show applies each preset flag to the scene widgets,
 * stores the click callback and sets an input-ignore deadline. Update and the blocker click
 * handler then check that deadline to decide whether taps are dropped, passed to the callback, or
 * no longer caught at all.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;

/// <summary>
/// With ExecuteInEditMode, Start, Update and OnDestroy also run in the editor, so the static
/// presets get built and the blocker delegate gets wired outside play mode too.
/// </summary>
[ExecuteInEditMode]
public class TutorialPanel : MonoBehaviour
{
    /// <summary>
    /// Receives the preset's hilightedItems list in _show through SwitchFader, once per show.
    /// </summary>
    public TutorialPointFader   OwnFader;
    public UIPanel              OwnPanel;

    /// <summary>
    /// Shown with the preset's ignore time when needTapToContinueLabel is set, and hidden
    /// otherwise.
    /// </summary>
    public SelfFlashigItem      TapToContinueLabel;

    /// <summary>
    /// _show only turns these widgets on or off by game object activity and never moves them.
    /// </summary>
    public UILabel              TrackMarkerLabel;
    public UILabel              ActionZoneLabel;
    /// <summary>
    /// The two fingers are driven the same way as TapToContinueLabel: Show with the ignore time
    /// when the matching flag is set, Hide when it is not.
    /// </summary>
    public SelfFlashigItem      TapZoneFinger;
    public SelfFlashigItem      ActionZoneFinger;

    public UISprite             TapZoneGlow;
    /// <summary>
    /// Only one of the three message labels gets the preset text, chosen by textAlign. _show clears
    /// the other two so text from an earlier preset does not linger.
    /// </summary>
    public UILabel              MessageLabel;
    public UILabel              BottomMessageLabel;
    /// <summary>
    /// Active only for TextAlign.Windowed presets, as the backing behind UpperMessageLabel.
    /// </summary>
    public UISprite             UpperMessageBackground;
    public UILabel              UpperMessageLabel;
    public UISprite             YellowArrow;

    /// <summary>
    /// _show switches this on, but _hide leaves it as it is; no code in this class switches it off.
    /// </summary>
    public GameObject           PauseButtonBlocker;
    /// <summary>
    /// Catches taps anywhere on screen while it is active and routes them to
    /// OnFullscreenBlockerClick. Whether it is active depends on the callback and the ignore time,
    /// both set in _show and re-checked in Update.
    /// </summary>
    public ButtonHelper         FullscreenBlocker;

    /// <summary>
    /// At most one of these six popups is active after _show: the one that matches the preset's
    /// popupName. A preset with no popupName turns all six off.
    /// </summary>
    public GameObject           PopUp1_1;
    public GameObject           PopUp1_2;
    public GameObject           PopUp2;
    public GameObject           PopUp3_1;
    public GameObject           PopUp3_2;
    public GameObject           PopUp3_3;

    /// <summary>
    /// Starts as a no-op delegate rather than null, so before the first _show, Update's null check
    /// fails and never hides the blocker. _show then replaces it with whatever the caller passed,
    /// null included.
    /// </summary>
    private Action              _onClickAction = () => { };
    /// <summary>
    /// Holds the absolute realtimeSinceStartup value before which blocker taps are dropped. It is
    /// set to the show time plus the preset's userInputIgnoreTime.
    /// </summary>
    private float               _timeAfterIgnore;

    /// <summary>
    /// These stay null until some TutorialPanel's Start has run. They are shared by every instance,
    /// so a second instance's Start overwrites them with fresh objects.
    /// </summary>
    public static TutorialPanelPreset Preset_Popup1_1 = null;
    public static TutorialPanelPreset Preset_Popup1_2 = null;
    public static TutorialPanelPreset Preset_Popup2 = null;
    public static TutorialPanelPreset Preset_Popup3_1 = null;
    public static TutorialPanelPreset Preset_Popup3_2 = null;
    public static TutorialPanelPreset Preset_Popup3_3 = null;
    public static TutorialPanelPreset Preset_IntroduceTrackMarkerAndActionZone = null;
    public static TutorialPanelPreset Preset_TapActionButtonFirstSmallJump = null;
    public static TutorialPanelPreset Preset_IntroduceTurnMarkerFirstTurn = null;
    public static TutorialPanelPreset Preset_IntroduceTurnMarkerFirstTurnTapAndHold = null;
    public static TutorialPanelPreset Preset_KeepHoldingTheActionButton = null;
    public static TutorialPanelPreset Preset_EndOfFirstTurn = null;
    public static TutorialPanelPreset Preset_SecondSmallJumpInRace1 = null;
    public static TutorialPanelPreset Preset_SecondTurn = null;
    public static TutorialPanelPreset Preset_SecondTurnTapAndHold = null;
    public static TutorialPanelPreset Preset_SecondTurnEndTapAndHold = null;
    public static TutorialPanelPreset Preset_Race2Start = null;
    public static TutorialPanelPreset Preset_LearnHowToPerformATrick = null;
    public static TutorialPanelPreset Preset_PlayerTapsOrLetsGoOfButton = null;
    public static TutorialPanelPreset Preset_SafeLandingFromATrick = null;
    public static TutorialPanelPreset Preset_TrickJump = null;
    public static TutorialPanelPreset Preset_KeepHoldingTheActionButtonInTrickJump = null;
    public static TutorialPanelPreset Preset_TrickLanding = null;
    /// <summary>
    /// Picks which message label shows the preset text: Center uses MessageLabel, Bottom uses
    /// BottomMessageLabel, Windowed uses UpperMessageLabel together with its background sprite.
    /// </summary>
    public enum TextAlign
    {
        Center,
        Bottom,
        Windowed,
    }

    /// <summary>
    /// Each value maps one to one onto a PopUp game object field. _show compares against these to
    /// enable exactly the matching popup.
    /// </summary>
    public enum PopupName
    {
        Pp1_1,
        Pp1_2,
        Pp2,
        Pp3_1,
        Pp3_2,
        Pp3_3
    }
    /// <summary>
    /// A plain data bag read by _show. None of its fields is validated, so a missing value takes
    /// the C# default: false, 0, null or Center.
    /// </summary>
    public class TutorialPanelPreset
    {
        public string                       text;                       
        public TextAlign                    textAlign;                  
        public bool                         needActionZoneLabel;        
        /// <summary>
        /// When null or empty, _show shows the localized "TAP" string instead. The fallback applies
        /// whether or not the label is visible.
        /// </summary>
        public string                       actionZoneLabelText;        
        public bool                         needTrackMarkerLabel;       
        public bool                         needTapToContinueLabel;     
        public bool                         needTapZoneFinger;          
        public bool                         needActionZoneFinger;          
        public bool                         needYellowArrow;            
        public bool                         needTapZoneGlow;            
        /// <summary>
        /// Measured in seconds of real time. Any value above zero keeps the fullscreen blocker up
        /// until the time has passed, even with no callback. For example, Race2Start uses 0.3, so
        /// taps are swallowed for 0.3 s and then the blocker drops.
        /// </summary>
        public float                        userInputIgnoreTime;        
        /// <summary>
        /// Nullable, so a null value means no popup. Only Create_Preset_Popup sets it.
        /// </summary>
        public PopupName?                   popupName;                  
        /// <summary>
        /// The list is passed to OwnFader as an array copy each time the preset is shown, so later
        /// edits to the list only take effect on the next show.
        /// </summary>
        public List<TutorialPointFader.FollowItem> hilightedItems = new List<TutorialPointFader.FollowItem>();
    }
    private static System.Action anc;
    /// <summary>
    /// Reads activeSelf of OwnPanel's game object, which is the flag _show sets and _hide clears.
    /// It ignores whether a parent object is inactive.
    /// </summary>
    public static bool IsShown()
    {
        return UIManager.HUDManager.tutorialPanel.OwnPanel.gameObject.activeSelf;
    }

    public static void Hide()
    {
        // This uses the instance registered on the HUD manager, not necessarily the instance this
        // code runs on.
        UIManager.HUDManager.tutorialPanel._hide();
    }

    public static void Show(TutorialPanelPreset preset, Action onClickAction)
    {
        // The pause dialog check runs before the preset is applied, so the tutorial overlay is set
        // up after any pause handling.
        UIMessages.CheckClosePauseDialog();
        UIManager.HUDManager.tutorialPanel._show(preset, onClickAction);
    }

    /// <summary>
    /// Fills every static preset, then wires the blocker and hides the panel. A Show made before
    /// this runs would get a null preset, and _show would fail on preset.hilightedItems.
    /// </summary>
    void Start()
    {
        Preset_Popup1_1 = Create_Preset_Popup(PopupName.Pp1_1);
        Preset_Popup1_2 = Create_Preset_Popup(PopupName.Pp1_2);
        Preset_Popup2   = Create_Preset_Popup(PopupName.Pp2);
        Preset_Popup3_1 = Create_Preset_Popup(PopupName.Pp3_1);
        Preset_Popup3_2 = Create_Preset_Popup(PopupName.Pp3_2);
        Preset_Popup3_3 = Create_Preset_Popup(PopupName.Pp3_3);

        Preset_IntroduceTrackMarkerAndActionZone    = Create_Preset_IntroduceTrackMarkerAndActionZone();
        Preset_TapActionButtonFirstSmallJump        = Create_Preset_TapActionButtonFirstSmallJump();
        Preset_IntroduceTurnMarkerFirstTurn         = Create_Preset_IntroduceTurnMarkerFirstTurn();
        Preset_IntroduceTurnMarkerFirstTurnTapAndHold = Create_Preset_IntroduceTurnMarkerFirstTurnTapAndHold();
        Preset_KeepHoldingTheActionButton           = Create_Preset_KeepHoldingTheActionButton();
        Preset_EndOfFirstTurn                       = Create_Preset_EndOfFirstTurn();
        Preset_SecondSmallJumpInRace1               = Create_Preset_SecondSmallJumpInRace1();
        Preset_SecondTurn                           = Create_Preset_SecondTurn();
        Preset_SecondTurnTapAndHold                 = Create_Preset_SecondTurnTapAndHold();
        Preset_SecondTurnEndTapAndHold              = Create_Preset_SecondTurnEndTapAndHold();
        Preset_Race2Start                           = Create_Preset_Race2Start();
        Preset_LearnHowToPerformATrick              = Create_Preset_LearnHowToPerformATrick();
        Preset_PlayerTapsOrLetsGoOfButton           = Create_Preset_PlayerTapsOrLetsGoOfButton();
        Preset_SafeLandingFromATrick                = Create_Preset_SafeLandingFromATrick();
        Preset_TrickJump                            = Create_Preset_TrickJump();
        Preset_KeepHoldingTheActionButtonInTrickJump = Create_Preset_KeepHoldingTheActionButtonInTrickJump();
        Preset_TrickLanding                         = Create_Preset_TrickLanding();

        // SetOnClickDelegate is called once here. All later routing of taps goes through
        // _onClickAction instead of re-registering.
        FullscreenBlocker.SetOnClickDelegate(OnFullscreenBlockerClick);
        // The panel starts hidden until a caller shows a preset.
        _hide();
    }

    /// <summary>
    /// Builds one of the popup presets. It has no text and no highlights, uses Bottom alignment and
    /// shows only the tap-to-continue label, plus the popup chosen by nm. needActionZoneFinger is
    /// not assigned, so it stays false.
    /// </summary>
    private TutorialPanelPreset Create_Preset_Popup(PopupName nm)
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.text = String.Empty;
        preset.textAlign = TextAlign.Bottom;
        preset.needActionZoneLabel = false;
        preset.needTrackMarkerLabel = false;
        preset.needTapToContinueLabel = true;
        preset.needTapZoneFinger = false;
        preset.needTapZoneGlow = false;
        preset.needYellowArrow = false;
        preset.userInputIgnoreTime = 0f;
        preset.popupName = nm;
        return preset;
    }
    /// <summary>
    /// Only preset that shows the yellow arrow. It highlights just the tricks line and has
    /// tap-to-continue on with no ignore delay.
    /// </summary>
    private TutorialPanelPreset Create_Preset_IntroduceTrackMarkerAndActionZone()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksLine);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "FOLLOW THE TRACK MARKER \n as it moves towards the Action Zone");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = true;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = true;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }

    /// <summary>
    /// Highlights the wide gate and the stunt button, and sets a 0.1 s ignore time. With a null
    /// callback, the blocker swallows taps for that 0.1 s and Update then drops it, which lets the
    /// stunt button be pressed.
    /// </summary>
    private TutorialPanelPreset Create_Preset_TapActionButtonFirstSmallJump()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "TAP THE ACTION BUTTON \n when the Track Marker enters the Action Zone");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0.1f;
        preset.popupName                = null;
        return preset;
    }

    /// <summary>
    /// Same layout and text as TapActionButtonFirstSmallJump, but it highlights the second wide
    /// gate item.
    /// </summary>
    private TutorialPanelPreset Create_Preset_IntroduceTurnMarkerFirstTurn()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide2);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "TAP THE ACTION BUTTON \n when the Track Marker enters the Action Zone");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0.1f;
        preset.popupName                = null;
        return preset;
    }

    /// <summary>
    /// First preset with a custom action-zone label ("HOLD"). With zero ignore time and a null
    /// callback, _show never enables the blocker, so input reaches the HUD at once.
    /// </summary>
    private TutorialPanelPreset Create_Preset_IntroduceTurnMarkerFirstTurnTapAndHold()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide2);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "PRESS & HOLD THE ACTION BUTTON \n when the Turn Marker enters the Action Zone");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.actionZoneLabelText      = Strings.GetParticularString("Tutorial msg", "HOLD");
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }

    /// <summary>
    /// Same highlights and "HOLD" label as the previous preset, only with different message text.
    /// </summary>
    private TutorialPanelPreset Create_Preset_KeepHoldingTheActionButton()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide2);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "KEEP HOLDING THE ACTION BUTTON \n until the end of the turn");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.actionZoneLabelText      = Strings.GetParticularString("Tutorial msg", "HOLD");
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }

    /// <summary>
    /// Goes back to the first wide gate item and labels the action zone "RELEASE".
    /// </summary>
    private TutorialPanelPreset Create_Preset_EndOfFirstTurn()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "RELEASE THE ACTION BUTTON \n when the End Marker enters the Action Zone");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.actionZoneLabelText      = Strings.GetParticularString("Tutorial msg", "RELEASE");
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }

    /// <summary>
    /// Has no actionZoneLabelText, so _show falls back to the localized "TAP" label.
    /// </summary>
    private TutorialPanelPreset Create_Preset_SecondSmallJumpInRace1()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "You almost missed that one! \n TAP THE ACTION BUTTON \n when the Track Marker enters the Action Zone");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }

    /// <summary>
    /// Same field values and text as Create_Preset_SecondSmallJumpInRace1, so the two presets look
    /// the same when shown.
    /// </summary>
    private TutorialPanelPreset Create_Preset_SecondTurn()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "You almost missed that one! \n TAP THE ACTION BUTTON \n when the Track Marker enters the Action Zone");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }
    /// <summary>
    /// Three-line message with a "HOLD" label on the first wide gate item.
    /// </summary>
    private TutorialPanelPreset Create_Preset_SecondTurnTapAndHold()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "During a turn you must \n PRESS & HOLD THE ACTION BUTTON \n and then release at the end of the turn");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.actionZoneLabelText      = Strings.GetParticularString("Tutorial msg", "HOLD");
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }
    /// <summary>
    /// Same content as Create_Preset_EndOfFirstTurn, including the "RELEASE" label.
    /// </summary>
    private TutorialPanelPreset Create_Preset_SecondTurnEndTapAndHold()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "RELEASE THE ACTION BUTTON \n when the End Marker enters the Action Zone");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.actionZoneLabelText      = Strings.GetParticularString("Tutorial msg", "RELEASE");
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }
    /// <summary>
    /// Only preset using Windowed alignment, so the text goes to UpperMessageLabel over its
    /// background. It also has no highlights and is the only one that shows the tap-zone finger and
    /// glow.
    /// </summary>
    private TutorialPanelPreset Create_Preset_Race2Start()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();

        preset.text                     = Strings.GetParticularString("Tutorial msg", "TAP THE ACTION BUTTON \n when the fourth light turns green");
        preset.textAlign                = TextAlign.Windowed;

        preset.needActionZoneLabel      = false;
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = true;
        preset.needActionZoneFinger     = false;
        preset.needTapZoneGlow          = true;
        preset.needYellowArrow          = false;

        // Passed to TapZoneFinger.Show and also used as the blocker's input-ignore window.
        preset.userInputIgnoreTime      = 0.3f;
        preset.popupName                = null;
        return preset;
    }

    /// <summary>
    /// Trick presets reuse the second wide gate item and the stunt button with a "HOLD" label.
    /// </summary>
    private TutorialPanelPreset Create_Preset_LearnHowToPerformATrick()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide2);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "PRESS & HOLD THE ACTION BUTTON \n when the Trick Marker enters the Action Zone");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.actionZoneLabelText      = Strings.GetParticularString("Tutorial msg", "HOLD");
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }
    /// <summary>
    /// Same label and highlights as LearnHowToPerformATrick, with text asking the player to keep
    /// holding.
    /// </summary>
    private TutorialPanelPreset Create_Preset_PlayerTapsOrLetsGoOfButton()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide2);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "KEEP HOLDING THE BUTTON \n to perform a trick and receive a higher score");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.actionZoneLabelText      = Strings.GetParticularString("Tutorial msg", "HOLD");
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }

    /// <summary>
    /// Highlights the player and the stunt button instead of a gate. The text is Bottom-aligned, so
    /// it goes to BottomMessageLabel.
    /// </summary>
    private TutorialPanelPreset Create_Preset_SafeLandingFromATrick()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDPlayer);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "RELEASE THE ACTION BUTTON \n before the bike hits the ground to land safely");
        preset.textAlign                = TextAlign.Bottom;

        preset.needActionZoneLabel      = true;
        preset.actionZoneLabelText      = Strings.GetParticularString("Tutorial msg", "RELEASE");
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }
    /// <summary>
    /// Three-line variant of the trick prompt with a "HOLD" label.
    /// </summary>
    private TutorialPanelPreset Create_Preset_TrickJump()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide2);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "You almost missed the jump! \n PRESS & HOLD THE ACTION BUTTON \n when the Trick Marker enters the Action Zone");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.actionZoneLabelText      = Strings.GetParticularString("Tutorial msg", "HOLD");
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }

    /// <summary>
    /// Its values match Create_Preset_PlayerTapsOrLetsGoOfButton except for the message string.
    /// </summary>
    private TutorialPanelPreset Create_Preset_KeepHoldingTheActionButtonInTrickJump()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDTricksGateWide2);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "KEEP HOLDING THE ACTION BUTTON \n to perform a trick and receive a higher score");
        preset.textAlign                = TextAlign.Center;

        preset.needActionZoneLabel      = true;
        preset.actionZoneLabelText      = Strings.GetParticularString("Tutorial msg", "HOLD");
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger     = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }

    /// <summary>
    /// Action-zone label is off here, while the action-zone finger stays on. Text is Bottom-aligned
    /// like SafeLandingFromATrick.
    /// </summary>
    private TutorialPanelPreset Create_Preset_TrickLanding()
    {
        TutorialPanelPreset preset = new TutorialPanelPreset();
        preset.hilightedItems.Clear();
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDPlayer);
        preset.hilightedItems.Add(TutorialPointFader.FollowItem.HUDStuntButton);

        preset.text                     = Strings.GetParticularString("Tutorial msg", "To avoid crashing, you must \n RELEASE THE ACTION BUTTON \n before the bike hits the ground");
        preset.textAlign                = TextAlign.Bottom;

        preset.needActionZoneLabel      = false;
        preset.needTrackMarkerLabel     = false;
        preset.needTapToContinueLabel   = false;
        preset.needTapZoneFinger        = false;
        preset.needActionZoneFinger        = true;
        preset.needTapZoneGlow          = false;
        preset.needYellowArrow          = false;

        preset.userInputIgnoreTime      = 0f;
        preset.popupName                = null;
        return preset;
    }

    /// <summary>
    /// Only deactivates the panel. The stored callback, the ignore deadline and the blocker state
    /// remain, so Update keeps evaluating them while the panel is hidden.
    /// </summary>
    public void _hide()
    {
        OwnPanel.gameObject.SetActive(false);
    }
    /// <summary>
    /// Applies a preset in full each call: every widget is set on or off, or its text is set, so
    /// nothing carries over from the last preset apart from PauseButtonBlocker. The panel itself is
    /// activated last, after all children are configured.
    /// </summary>
    public void _show(TutorialPanelPreset preset, Action onClickAction)
    {
        // The fader is switched before the rest of the widgets, even for presets whose list is
        // empty.
        OwnFader.SwitchFader(preset.hilightedItems.ToArray());

        if(preset.needTapToContinueLabel)
        {
            TapToContinueLabel.Show(preset.userInputIgnoreTime);
        }
        else
        {
            TapToContinueLabel.Hide();
        }

        TrackMarkerLabel.gameObject.SetActive(preset.needTrackMarkerLabel);
        ActionZoneLabel.gameObject.SetActive(preset.needActionZoneLabel);
        // The label text is written even when the label was just deactivated. A later preset that
        // enables the label therefore never shows text from an earlier one.
        if (String.IsNullOrEmpty(preset.actionZoneLabelText))
	        ActionZoneLabel.text = Strings.GetParticularString ("Tutorial msg", "TAP");
	    else
	        ActionZoneLabel.text = preset.actionZoneLabelText;

        if(preset.needTapZoneFinger)
        {
            TapZoneFinger.Show(preset.userInputIgnoreTime);
        }
        else
        {
            TapZoneFinger.Hide();
        }

        // Every preset except Race2Start and the popup presets sets this flag.
        if (preset.needActionZoneFinger)
        {
           ActionZoneFinger.Show(preset.userInputIgnoreTime);
        }
        else
        {
            ActionZoneFinger.Hide();
        }

        TapZoneGlow.gameObject.SetActive(preset.needTapZoneGlow);
        YellowArrow.gameObject.SetActive(preset.needYellowArrow);

        // The three conditions cannot overlap, so exactly one label receives the text and the
        // other two get String.Empty.
        MessageLabel.text = (preset.textAlign == TextAlign.Center)? preset.text : String.Empty;
        BottomMessageLabel.text = (preset.textAlign == TextAlign.Bottom)? preset.text : String.Empty;
        UpperMessageLabel.text = (preset.textAlign == TextAlign.Windowed)? preset.text : String.Empty;
        UpperMessageBackground.gameObject.SetActive(TextAlign.Windowed == preset.textAlign);

        PauseButtonBlocker.SetActive(true);
        // The blocker goes up if there is a callback to receive taps, or if an ignore window must
        // swallow taps. With no callback and zero ignore time it stays off, and taps reach the HUD
        // beneath.
        FullscreenBlocker.gameObject.SetActive(onClickAction != null || preset.userInputIgnoreTime > 0f);
        // Stored after the blocker decision. Update reads this field to decide when to drop a
        // blocker that was raised only for the ignore window.
        _onClickAction = onClickAction;

        // Each check tests HasValue first, so a null popupName turns all popups off instead of
        // throwing.
        PopUp1_1.gameObject.SetActive(preset.popupName.HasValue && PopupName.Pp1_1 == preset.popupName.Value);
        PopUp1_2.gameObject.SetActive(preset.popupName.HasValue && PopupName.Pp1_2 == preset.popupName.Value);
        PopUp2.gameObject.SetActive(preset.popupName.HasValue && PopupName.Pp2 == preset.popupName.Value);
        PopUp3_1.gameObject.SetActive(preset.popupName.HasValue && PopupName.Pp3_1 == preset.popupName.Value);
        PopUp3_2.gameObject.SetActive(preset.popupName.HasValue && PopupName.Pp3_2 == preset.popupName.Value);
        PopUp3_3.gameObject.SetActive(preset.popupName.HasValue && PopupName.Pp3_3 == preset.popupName.Value);

        // realtimeSinceStartup is not affected by Time.timeScale, so the ignore window runs out
        // even while game time is paused or slowed.
        _timeAfterIgnore = Time.realtimeSinceStartup + preset.userInputIgnoreTime;

        OwnPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Runs every frame whether or not the panel is shown, repeatedly turning off a blocker that
    /// has no callback once its window has passed.
    /// </summary>
    void Update()
    {
        // Example: a show at realtime 10.0 with a 0.3 s ignore time and a null callback sets the
        // deadline to 10.3. From the first frame at or after 10.3, the blocker is deactivated. If
        // a callback is stored, this never fires, and the blocker stays until another show.
        if (_onClickAction == null && _timeAfterIgnore <= Time.realtimeSinceStartup)
        {
            FullscreenBlocker.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reached only while the blocker is active. It does not hide the panel itself, so the panel
    /// stays up unless the callback hides it or shows another preset.
    /// </summary>
    private void OnFullscreenBlockerClick()
    {
        // Taps that arrive before the deadline are dropped, not queued. The player has to tap
        // again after the window ends.
        if (_timeAfterIgnore > Time.realtimeSinceStartup)
        {
            return;
        }

        // A null callback is possible here when the blocker was raised only for the ignore window.
        // In that case the tap is simply absorbed.
        if (_onClickAction != null)
        {
            _onClickAction();
        }
    }

    /// <summary>
    /// Resets the listed static presets to null, so code that reads them after this component is
    /// destroyed gets null. Another instance's Start has to rebuild them before they are used
    /// again.
    /// </summary>
    void OnDestroy()
    {
        Preset_Popup1_1 = null;
        Preset_Popup1_2 = null;
        Preset_Popup2 = null;
        Preset_Popup3_1 = null;
        Preset_Popup3_2 = null;
        Preset_Popup3_3 = null;
        Preset_IntroduceTrackMarkerAndActionZone = null;
        Preset_TapActionButtonFirstSmallJump = null;
        Preset_IntroduceTurnMarkerFirstTurn = null;
        Preset_IntroduceTurnMarkerFirstTurnTapAndHold = null;
        Preset_EndOfFirstTurn = null;
        Preset_SecondSmallJumpInRace1 = null;
        Preset_SecondTurn = null;
        Preset_SecondTurnTapAndHold = null;
        Preset_SecondTurnEndTapAndHold = null;
        Preset_Race2Start = null;
        Preset_LearnHowToPerformATrick = null;
        Preset_PlayerTapsOrLetsGoOfButton = null;
        Preset_SafeLandingFromATrick = null;
    }
    
}
