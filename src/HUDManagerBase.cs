/*
 * Base MonoBehaviour for race HUDs. It defines HUDMode and holds one HUDEvent for each player or
 * game action, each exposed through a read-only property. Subclasses raise these events through
 * the protected fields, and other code subscribes through the properties. Most hooks are empty
 * virtuals for subclasses to override. Init routes through the virtual SwitchHUDMode and
 * UpdateSpeedIndicator, and Unity's application pause and quit messages both end in the virtual
 * OnPause. The top-plate methods pass their calls to hudTopPlate, and HudMessages creates its
 * messages object the first time it is read.
 */
using System.Collections.Generic;
using Racing;
using UnityEngine;

public class HUDManagerBase : MonoBehaviour
{
    public enum HUDMode
    {
        NONE,
        START,
        DRAG,
        STUNT,
        FINISH
    }

    public HUDTutorialContent TutorialContent;
    public TricksLineController tricksLineController;
    public TutorialPanel tutorialPanel;
    public HUDTopPlate hudTopPlate;
    public StuntMeter StuntMeter;

    // '_onZoneTappedDelegate' - works, when player taps any zone (depends on current HUD mode)
    public delegate void _onZoneTappedDelegate(PhaseInput playerInput, float? val = null);

    /// <summary>
    /// Every event is created inline at construction, so the property getters below return a usable
    /// object before any subscriber exists.
    /// </summary>
    protected HUDEvent _onTAHPedalDownEvent = new HUDEvent();

    protected HUDEvent _onTAHPedalUpEvent = new HUDEvent();
    protected HUDEvent _onGasPedalDownEvent = new HUDEvent();
    protected HUDEvent _onGasPedalUpEvent = new HUDEvent();

    protected HUDEvent _onGearUpAttemptEvent = new HUDEvent();
    protected HUDEvent _onGearDownAttemptEvent = new HUDEvent();

    protected HUDEvent _onStuntAttemptEvent = new HUDEvent();

    protected HUDEvent _onPauseGameEvent = new HUDEvent();
    protected HUDEvent _onResumeGameEvent = new HUDEvent();
    protected HUDEvent _onQuitGameEvent = new HUDEvent();
    protected HUDEvent _onRestartGameEvent = new HUDEvent();

    /// <summary>
    /// Static, so one value is shared by every HUD instance; HUDManager2 reads it in Start to set
    /// panel alphas.
    /// </summary>
    public static bool IsHUDVisible = true;

    /// <summary>
    /// Starts as an empty anonymous delegate, so it can be invoked while nothing is subscribed.
    /// </summary>
    public _onZoneTappedDelegate OnZoneTapped = delegate(PhaseInput playerInput, float? val) { };

    public virtual void ShowImmediately()
    {
        // Passes zero duration to Show; the base Show does nothing, so the effect comes only from
        // overrides.
        Show(0.0f);
    }

    public virtual void Show(float duration)
    {
    }

    public virtual void HideImmediately(bool needHideTopPanels)
    {
        // Like ShowImmediately, this only has an effect when a subclass overrides Hide.
        Hide(0.0f, needHideTopPanels);
    }

    public virtual void Hide(float duration, bool needHideTopPanels)
    {
    }

    public virtual void UpdateZoneIndicator(Game.TapZone zone)
    {
    }

    public virtual void UpdateDriversPositions(float playerPosition, float enemyPosition)
    {
    }

    public virtual void UpdateRPMIndicator(float currentRPMValue)
    {
    }

    public virtual void UpdateABSLampState(bool active)
    {
    }

    public virtual void SetPlayerScore(float score)
    {
    }

    public virtual void SetOpponentScore(float score)
    {
    }

    public virtual void ShowScore(float playerScore, int opponentScore)
    {
    }

    public virtual void HideScore()
    {
    }

    public virtual void InitEngineValues(float minRPMValue, float maxRPMValue, float minCritRPMValue,
        float maxCritRPMValue)
    {
    }

    public HUDEvent OnTAHPedalDownEvent
    {
        get { return _onTAHPedalDownEvent; }
    }

    public HUDEvent OnTAHPedalUpEvent
    {
        get { return _onTAHPedalUpEvent; }
    }

    public HUDEvent OnGasPedalDownEvent
    {
        get { return _onGasPedalDownEvent; }
    }

    public HUDEvent OnGasPedalUpEvent
    {
        get { return _onGasPedalUpEvent; }
    }


    public HUDEvent OnGearUpAttemptEvent
    {
        get { return _onGearUpAttemptEvent; }
    }

    public HUDEvent OnGearDownAttemptEvent
    {
        get { return _onGearDownAttemptEvent; }
    }


    public HUDEvent OnStuntAttemptEvent
    {
        get { return _onStuntAttemptEvent; }
    }

    public HUDEvent OnPauseGameEvent
    {
        get { return _onPauseGameEvent; }
    }

    public HUDEvent OnResumeGameEvent
    {
        get { return _onResumeGameEvent; }
    }

    public HUDEvent OnQuitGameEvent
    {
        get { return _onQuitGameEvent; }
    }

    public HUDEvent OnRestartGameEvent
    {
        get { return _onRestartGameEvent; }
    }

    public virtual void SwitchHUDMode(HUDMode newHUDMode)
    {
    }

    public virtual void UpdateSpeedIndicator(float currentSpeedValue)
    {
    }

    public virtual void AddTrick(PhaseInputProfile trickInfo)
    {
    }

    public virtual void SetAllTricks(List<PhaseInputProfile> allTricksInfo)
    {
    }

    public virtual void SetCurrentTrick(PhaseInputProfile currentTrickInfo)
    {
    }

    public virtual void UpdateTrickPosition(float position)
    {
    }

    public virtual void ShowStartButton()
    {
    }

    public virtual void Init(HUDMode hudMode, string PlayerName, string OpponentName)
    {
        // The mode is switched before the speed indicator is reset and the tutorial fader is set
        // up; tutorialPanel and its OwnFader must be assigned, or this throws.
        SwitchHUDMode(hudMode);
        UpdateSpeedIndicator(0.0f);

        tutorialPanel.OwnFader.Init();
    }

    public virtual void ShowPlayers3DPresentation(Transform RaceCameraTransform,
                                                  Transform PlayerVehicleTransform, string PlayerName,
                                                  string PlayerBikeName, int PlayerBikeTier, int PlayerBikeRating,
                                                  int PlayerScore,
                                                  Transform OpponentVehicleTransform, string OpponentName,
                                                  string OpponentBikeName, int OpponentBikeTier, int OpponentBikeRating,
                                                  int OpponentScore)
    {
    }

    public virtual void ShowRace3DPresentation(Transform CameraTransform, Transform playerBikeTransform, string Caption,
                                               string Text)
    {
    }

    protected virtual void OnPause(bool isPause)
    {
    }

    void OnApplicationPause(bool pause)
    {
        // Unity sends this when the app is suspended or resumed; the bool goes straight to the
        // virtual OnPause.
        OnPause(pause);
    }

    void OnApplicationQuit()
    {
        // Quitting runs the same path as a suspend with pause set to true.
        OnApplicationPause(true);
    }

    public virtual void AfterUIManagerAwake()
    {
    }

    public virtual void ShowInfoParametersName(string parametersName)
    {
        // This and the top-plate methods below need hudTopPlate to be assigned.
        hudTopPlate.Init(parametersName);
    }

    public virtual void ShowResultInfo(HUDTopPlate.WhosData whosData, Color color, string data)
    {
        hudTopPlate.ShowResultInfo(whosData, color, data);
    }

    public virtual void ShowInfo(HUDTopPlate.WhosData whosData, int plateNum, string info)
    {
        hudTopPlate.ShowInfo(whosData, plateNum, info);
    }

    public virtual void ShowInfoDelta(HUDTopPlate.WhosData whosData, string info)
    {
        hudTopPlate.ShowDelta(whosData, info);
    }

    public virtual void HideInfoDeltas()
    {
        hudTopPlate.HideDeltaPlates();
    }

    /// <summary>
    /// Cache for the lazily created messages object; it stays null until HudMessages is first read.
    /// </summary>
    private HUDMessages _hudMessages = null;

    public HUDMessages HudMessages
    {
        get
        {
            if (null == _hudMessages)
            {
                // On first read, the prefab is loaded from Resources and put under the UI camera.
                // Its local position, scale and rotation are reset so it sits at the camera's
                // origin.
                var prefab = Resources.Load("Prefabs/Messages/HUDMessages") as GameObject;
                var instance = Instantiate(prefab) as GameObject;
                instance.transform.parent = UIManager.Camera.transform;
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localScale = Vector3.one;
                instance.transform.localRotation = Quaternion.identity;

                _hudMessages = instance.gameObject.GetComponent<HUDMessages>();
            }

            return _hudMessages;
        }
        // The setter is empty, so assigning to HudMessages does nothing; the value comes only from
        // the getter.
        private set { }
    }
}
