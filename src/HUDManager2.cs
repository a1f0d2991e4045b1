/*
 * Runs the race HUD through its modes. The base Init calls SwitchHUDMode, and each mode change
 * moves the panel groups and sets how the start-button sprite fades. Gas pedal taps reach the
 * inherited events only in START mode. The pause button, application pause and the pause message
 * callbacks raise the inherited pause, resume, restart and quit events. Update counts race time
 * only in DRAG or STUNT, hides the countdown after one second and steps the start-button fade.
 * Show brings in the pause panels and destroys the 3D presentations, and it does this only once.
 */
using System;
using System.Collections.Generic;
using Zenmetor.Localization;
using Racing;
using Racing.Events;
using UnityEngine;

public class HUDManager2 : HUDManagerBase
{
    public UILabel LabelSpeed;

    public UILabel PlayernameLabel;
    public UILabel OpponentnameLabel;

    public ButtonHelper GasButton;
    public ButtonHelper TrickButton;
    public ButtonHelper PauseButton;

    public UISprite StartButtonSprite;

    /// <summary>
    /// Starts at NONE, so the first SwitchHUDMode call with any other mode passes the equality
    /// check and takes effect.
    /// </summary>
    private HUDMode _hudMode = HUDMode.NONE;
    private float _raceTime;

    public List<UIPanel> PanelsForAlphaZero;

    public List<PanelMover> StartButtonPanel;
    public List<PanelMover> TricksButtonPanel;
    public List<PanelMover> PausePanels;
    public List<PanelMover> OtherPanels;

    private SampleRater upiRater = new SampleRater(3);

    private bool needHideCountdown = true;
    private PlayersPresentation PlayerPresentation;
    private PlayersPresentation OpponentPresentation;
    private RacePresentation RacePresentation;

    private bool needShowPauseButton = true;

    public override void AfterUIManagerAwake()
    {
    }

    void Start()
    {
        // The sprite starts fully transparent and only appears once _showStartButtonPanel starts a
        // positive fade for UpdateGasButtonColor to apply.
        StartButtonSprite.color = new Color(1f, 1f, 1f, 0f);

        UIManager.NotificationManager.TurnOff();
        PauseButton.AddOnClickDelegate(OnPauseButtonClick);
        GasButton.AddOnTapDelegate(OnGasPedalDown);
        GasButton.AddOnReleaseDelegate(OnGasPedalUp);

        DoVisibles();
        // Pause panels wait in their second position until Show moves them in.
        foreach (var pp in PausePanels)
            pp.MoveToSecondPosition();
    }

    void DoVisibles()
    {
        // DoVisibles is private and only Start calls it, so the static IsHUDVisible flag is read
        // once and later changes don't touch these panels.
        foreach (var p in PanelsForAlphaZero)
            p.alpha = IsHUDVisible ? 1f : 0.01f;
    }

    public override void ShowStartButton()
    {
        _showStartButtonPanel();
    }

    public override void Init(HUDMode hudMode, string PlayerName, string OpponentName)
    {
        // base.Init calls the virtual SwitchHUDMode and UpdateSpeedIndicator, so the overrides
        // here run: the mode switch happens and the speed label shows 0 before the names are
        // written.
        base.Init(hudMode, PlayerName, OpponentName);
        HideScore();

        PlayernameLabel.text = PlayerName;
        OpponentnameLabel.text = OpponentName;
    }

    public override void ShowPlayers3DPresentation(Transform RaceCameraTransform,
                                                   Transform PlayerVehicleTransform, string PlayerName,
                                                   string PlayerBikeName, int PlayerBikeTier, int PlayerBikeRating,
                                                   int PlayerScore,
                                                   Transform OpponentVehicleTransform, string OpponentName,
                                                   string OpponentBikeName, int OpponentBikeTier,
                                                   int OpponentBikeRating, int OpponentScore)
    {
        // Both presentations are kept so that Show can destroy their game objects later.
        PlayerPresentation = PlayersPresentation.Show(RaceCameraTransform, PlayerVehicleTransform, PlayerName,
                                                      PlayerBikeName, PlayerBikeTier, PlayerBikeRating, PlayerScore);
        OpponentPresentation = PlayersPresentation.Show(RaceCameraTransform, OpponentVehicleTransform, OpponentName,
                                                        OpponentBikeName, OpponentBikeTier, OpponentBikeRating,
                                                        OpponentScore);
    }

    public override void ShowRace3DPresentation(Transform CameraTransform, Transform playerBikeTransform, string Caption,
                                                string Text)
    {
        RacePresentation = global::RacePresentation.Show(CameraTransform, playerBikeTransform, Caption, Text);
    }

    private void OnGasPedalDown()
    {
        // Pedal input only reaches listeners of the base events during START and is dropped in
        // every other mode.
        if (_hudMode == HUDMode.START)
            _onGasPedalDownEvent.ToDo();
    }

    private void OnGasPedalUp()
    {
        if (_hudMode == HUDMode.START)
            _onGasPedalUpEvent.ToDo();
    }

    protected override void OnPause(bool isPause)
    {
        // While the loading screen is enabled, application pause is ignored. Otherwise only a
        // pause with no open message box opens the pause message, and resuming does nothing here.
        if (Loading.CurrentInstance != null && Loading.CurrentInstance.LoadingScr.enabled)
            return;

        if (isPause && UIMessages.GetMessageBoxesStackLength() == 0)
            OnPauseButtonClick();
    }

    public void OnPauseButtonClick()
    {
        // Any one of these makes the click do nothing: the tutorial is showing, time is stopped
        // (timeScale below 0.01, as while already paused), or the race has finished.
        if (TutorialPanel.IsShown())
            return;

        if (Time.timeScale < 0.01f)
            return;

        if (_hudMode == HUDMode.FINISH)
            return;

        Game.Resource energyNeeded = Env.play.info.GetResourcesRequiredToStartEvent(Env.play.currentEvent.evt);
        // The PvE cost is used when it is non-zero and the PvP cost otherwise; e.g. pveEnergy 0
        // and pvpEnergy 5 gives 5.
        int energy = energyNeeded.pveEnergy != 0 ? energyNeeded.pveEnergy : energyNeeded.pvpEnergy;

        // With the Race_DisablePauseMenu exclusion, restart and quit both start as null callbacks
        // for the pause message.
        bool enableMenu = !Env.play.exclusions.Has<Game.Race_DisablePauseMenu>();

        Action onRestart = enableMenu ? OnReloadClick : (Action) null;
        Action onQuit = enableMenu ? OnQuitClick : (Action) null;

        // PvP events never offer restart. A PvE event that can't be restarted in the race loses
        // both restart and quit, whatever the exclusion said.
        if (Env.play.currentEvent.evtType == Game.EventProfile.Type.PVP)
            onRestart = null;

        else if (!Env.play.info.CanRestartPVEEventInRace(Env.play.currentEvent.evt))
        {
            onRestart = null;
            onQuit = null;
        }

        UIMessages.CreateGameplayPauseMessage(OnResumeGame, onRestart, onQuit, energy);

        // The pause event is raised after the message is created, so listeners run with the
        // message already open.
        _onPauseGameEvent.ToDo();
    }

    public void PauseGame()
    {
        // Raises pause without opening the pause message.
        _onPauseGameEvent.ToDo();
    }

    public void Unpose(string info)
    {
        // The info argument is ignored; this raises the same resume event as OnResumeGame.
        _onResumeGameEvent.ToDo();
    }

    public void OnResumeGame()
    {
        _onResumeGameEvent.ToDo();
    }

    /// <summary>
    /// Handed to the pause message as its restart callback; OnQuitClick below is its quit callback.
    /// </summary>
    private void OnReloadClick()
    {
        _onRestartGameEvent.ToDo();
    }

    private void OnQuitClick()
    {
        _onQuitGameEvent.ToDo();
    }

    public override void AddTrick(PhaseInputProfile trickInfo)
    {
        tricksLineController.AddTrick(trickInfo);
    }

    public override void SetAllTricks(List<PhaseInputProfile> allTricksInfo)
    {
        tricksLineController.SetAllTricks(allTricksInfo);
    }

    public override void SetCurrentTrick(PhaseInputProfile currentTrickInfo)
    {
        tricksLineController.SetCurrentTrick(currentTrickInfo);
    }

    public override void UpdateTrickPosition(float position)
    {
        tricksLineController.DoUpdate(position);
    }

    public override void UpdateSpeedIndicator(float currentSpeedValue)
    {
        // The int cast truncates toward zero, e.g. 87.9 shows "87".
        LabelSpeed.text = ((int)currentSpeedValue).ToString();
    }

    /// <summary>
    /// Alpha change per second for StartButtonSprite, with null meaning no fade is running. The
    /// values +2 and -2 make a full fade take half a second.
    /// </summary>
    private float? gbc_delta = null;
    private void UpdateGasButtonColor()
    {
        if (gbc_delta == null)
            return;

        // Frames with zero delta time are skipped, e.g. while timeScale is 0, so the fade pauses
        // instead of jumping.
        if (Time.deltaTime <= 0.0f)
            return;

        var newColor = StartButtonSprite.color;
        var alpha = newColor.a;
        alpha += Time.deltaTime * gbc_delta.Value;
        newColor.a = Mathf.Clamp01(alpha);
        StartButtonSprite.color = newColor;
        // The check uses the unclamped value. E.g. alpha 0.9, rate 2 and dt 0.1 give 1.1, which is
        // stored as 1 and ends the fade.
        if (alpha <= 0f || alpha >= 1f)
            gbc_delta = null;
    }

    public override void SwitchHUDMode(HUDMode newHUDMode)
    {
        // Asking for the current mode again does nothing, so panels and replay state are not reset
        // twice.
        if (_hudMode == newHUDMode)
            return;

        switch (newHUDMode)
        {
            case HUDMode.START:
                GasButton.onClickSoundEffect = GUISounds.Sounds.RaceStartClick;
                _hideAllPlates();
                // Clears race time, the countdown flag and the start-button flag, so a replay
                // repeats the countdown hiding and can show the start button again.
                ReinitForReplay();
                break;
            case HUDMode.DRAG:
            case HUDMode.STUNT:
                // DRAG and STUNT share this branch: fade the start button out, mute the gas click
                // sound and bring the other panels in.
                gbc_delta = -2f;
                GasButton.onClickSoundEffect = GUISounds.Sounds.None;
                _showTricksButtonPanel();
                break;
            case HUDMode.FINISH:
                _hideAllPlatesOnFinish();
                break;
        }

        // The mode is stored after the switch, so inside the branch _hudMode still holds the
        // previous mode.
        _hudMode = newHUDMode;
    }

    void OnPilotPerformFinishing(OnPilotPerformFinishing msg)
    {
        // The Race is looked up in the scene on each message. Only the player's vehicle finishing
        // switches the HUD to FINISH; an opponent finishing is ignored.
        var _race = UnityUtils.GetComponentInscene<Race>();
        if (_race.PlayerVehicle.Equals(msg.vehicle))
            SwitchHUDMode(HUDMode.FINISH);
    }

    void Update()
    {
        // Time stays at zero through START, so the countdown remains while the race waits to
        // begin.
        if (_hudMode == HUDMode.DRAG || _hudMode == HUDMode.STUNT)
            _raceTime += Time.deltaTime;

        // Runs once per race, after one second of DRAG or STUNT time; ReinitForReplay sets it up
        // to run again.
        if (needHideCountdown && _raceTime > 1.0f)
        {
            needHideCountdown = false;
            HudMessages.HideMessages(HUDMessages.MessageGroup.Countdown);
        }

        UpdateGasButtonColor();
    }

    private void _tmp_set_pause(Boolean ispause)
    {
        Time.timeScale = ispause ? 0.0f : 1.0f;
    }

    public void ReinitForReplay()
    {
        needHideCountdown = true;
        startButtonAlreadyShowed = false;
        _raceTime = 0f;
    }

    public override void Show(float duration)
    {
        // The duration is ignored, and this body runs only once per instance because no shown code
        // sets needShowPauseButton back to true.
        if (!needShowPauseButton)
            return;

        needShowPauseButton = false;
        foreach (var mover in PausePanels)
        {
            mover.MoveToDefaultPosition(1.5f);
        }

        // Each presentation is destroyed if present and its field cleared, so a second cleanup
        // can't touch a destroyed object.
        if (null != RacePresentation)
        {
            Destroy(RacePresentation.gameObject);
            RacePresentation = null;
        }

        if (null != PlayerPresentation)
        {
            Destroy(PlayerPresentation.gameObject);
            PlayerPresentation = null;
        }

        if (null != OpponentPresentation)
        {
            Destroy(OpponentPresentation.gameObject);
            OpponentPresentation = null;
        }
    }

    void _hideAllPlates()
    {
        // Pause panels are left where they are here; only the finish variant below also moves
        // them.
        foreach (var mover in StartButtonPanel)
            mover.MoveToSecondPosition();
        foreach (var mover in TricksButtonPanel)
            mover.MoveToSecondPosition();
        foreach (var mover in OtherPanels)
            mover.MoveToSecondPosition();
    }

    void _hideAllPlatesOnFinish()
    {
        // Unlike _hideAllPlates, every group, pause panels included, is moved with an argument of
        // 1.
        foreach (var mover in StartButtonPanel)
            mover.MoveToSecondPosition(1f);
        foreach (var mover in TricksButtonPanel)
            mover.MoveToSecondPosition(1f);
        foreach (var mover in OtherPanels)
            mover.MoveToSecondPosition(1f);
        foreach (var mover in PausePanels)
            mover.MoveToSecondPosition(1f);
    }

    private bool startButtonAlreadyShowed = false;

    void _showStartButtonPanel()
    {
        // The panel appears once until ReinitForReplay clears the flag. Showing it also sends the
        // other panels away and starts the fade-in at +2 per second.
        if (startButtonAlreadyShowed)
            return;

        startButtonAlreadyShowed = true;

        foreach (var mover in StartButtonPanel)
            mover.MoveToDefaultPosition(1.5f);
        foreach (var mover in OtherPanels)
            mover.MoveToSecondPosition();

        gbc_delta = 2f;
    }

    void _showTricksButtonPanel()
    {
        float delay = 1.5f;
        // With the Race_SkipGasControl exclusion, the other panels move in with 0 instead of 1.5.
        if (Env.play.exclusions.Has<Game.Race_SkipGasControl>())
            delay = 0;

        foreach (var mover in OtherPanels)
            mover.MoveToDefaultPosition(delay);
    }
}
