/*
 * Runs the post-race scene around a static race result. UIManager.Awake calls AfterUIManagerAwake,
 * which reports the finished PVE or PVP event to the backend. Start runs after every Awake, fills
 * PostGameplayScreen from the same ResultData and wires its buttons. Next loads the storyline
 * screen in the GUI scene; restart checks energy, may open a refill first, then flushes network
 * operations and reloads the track. OnDestroy clears the static result.
 */
using UnityEngine; 

public class PostGameplayManager : MonoBehaviour
{
	public PostGameplayScreen PGScreen;
	public PostGameplayBikes3D BikesAnimation;

    private static GameplayResultData _resultData = null;
    /// <summary>
    /// The getter replaces a null result with GameplayResultData.CreateClear(), so assigning null
    /// resets it for the next reader.
    /// </summary>
    public static GameplayResultData ResultData { get { if (_resultData == null) _resultData = GameplayResultData.CreateClear(); return _resultData; } set { _resultData = value; } }

    public void AfterUIManagerAwake()
    {
        GameObject topGui = null;

        topGui = UIUtils.LoadPrefabFromResources("Prefabs/Plates/GUIMainTopPlate", UIManager.Camera.transform);

        // Optional exclusion hook: a registered Race_HandleFinish is told the race ended before
        // any backend report is sent.
        Game.Race_HandleFinish exclFinish = Env.play.exclusions.Get<Game.Race_HandleFinish>();
        if (exclFinish != null)
            exclFinish.onRaceFinished();
        
        // Debug events skip the backend report.
        if (!(Env.play.currentEvent.debug))
        {
            // Reads the backing field, not the lazy property, so a result must already be assigned
            // when this runs.
            var winLose = _resultData.playerWin ? Game.WinLose.Win : Game.WinLose.Lose;

            switch (Env.play.currentEvent.evtType)
            {
                case Game.EventProfile.Type.PVE:
                {
                    // The as cast gives null unless CurrencyData is a GameplayPVEResult, so PVE
                    // results must carry that type.
                    var pveResult = _resultData.CurrencyData as GameplayPVEResult;
                    // The client reward adds whichever perfection values exist: course 40 and
                    // trick 15 give 55, and a missing one adds 0. The course value is cast to int,
                    // which drops any fraction.
                    int clientRewardSC = 0;

                    if (pveResult.CoursePerfection != null) 
                        clientRewardSC += (int)pveResult.CoursePerfection.CurrencyValue;
                    
                    if (pveResult.TrickPerfection != null)
                        clientRewardSC += pveResult.TrickPerfection.CurrencyValue;

                    var eventSummary = new Game.EventSummary {  
                                                                winLose = winLose,
                                                                clientRewardSC = clientRewardSC,
                                                                totalTaps = _resultData.totalTaps,
                                                                tapsCount = _resultData.tapsCount,
                                                                tricksRating = _resultData.tricksRating,
                                                                hasCrashed = _resultData.isCrashed,
                                                                crashReason = _resultData.crashReason,
                                                                startTapZone = _resultData.startTapZone,
                                                                eventResults = Env.play.currentEventResults,
                                                                playerLeadingAllRace = _resultData.playerLeadingAllRace
                                                             };
                    // send event to backend
                    Env.play.FinishEvent(Env.play.currentEvent.evt, eventSummary);
                    break;
                }
                
                case Game.EventProfile.Type.PVP:
                {
                    // update leaderboards
                    Env.leaderboards.RefreshLeaderboards(null);

                    // send event to backend
                    var eventSummary = new Game.EventSummary {
                                                                winLose = winLose,
                                                                totalTaps = _resultData.totalTaps,
                                                                tapsCount = _resultData.tapsCount,
                                                                tricksRating = _resultData.tricksRating,
                                                                hasCrashed = _resultData.isCrashed,
                                                                crashReason = _resultData.crashReason,
                                                                startTapZone = _resultData.startTapZone,
                                                                eventResults = Env.play.currentEventResults,
                                                                playerLeadingAllRace = _resultData.playerLeadingAllRace
                                                             };
                    // This summary leaves clientRewardSC at its default and passes no event
                    // reference.
                    Env.play.FinishRankedPVPEvent(eventSummary);
                    break;
                }
                default:
                    break;
            }
        }
    }

    void OnQuitToMenuClick()
    {
        // The story type is set before loading, so the storyline screen in the GUI scene gets the
        // win or lose variant.
        if (ResultData.playerWin)
            StorylineScreen.TypeOfStory = StorylineDialogueWrapper.StoryType.PostRaceWin;
        else StorylineScreen.TypeOfStory = StorylineDialogueWrapper.StoryType.PostRaceLose;

        GUIManager.SetDefaultScreen(GUIManager.GUIScreenType.Storyline);
        Loading.Load("GUI", true);
    }

    void OnRestartClick()
    {
        bool HaveResourcesForPVEEvent = Env.play.info.IsEnoughResourcesToStartEvent(Env.play.currentEvent.evt);

        if(HaveResourcesForPVEEvent==true)
            DoRestart();            
        else 
        {
            // Shortage is the event's full PVE energy requirement, as returned here.
            int Shortage = Env.play.info.GetResourcesRequiredToStartEvent(Env.play.currentEvent.evt).pveEnergy;       
            EnergyScreen.RefillEnergy(false,Shortage,() => DoRestart());
        }
    }

    private void DoRestart()
    {
        // Only PVE events are restarted on the play side with the race outcome; every event type
        // then flushes and reloads.
        if (Env.play.currentEvent.evtType == Game.EventProfile.Type.PVE)
        {
            Env.play.RestartEventPostRace(Env.play.currentEvent.evt, ResultData.playerWin ? Game.WinLose.Win : Game.WinLose.Lose);
        }

        // The track loads only after queued operations are flushed, so progression reaches the
        // backend first.
        Env.netflow.FlushOperationsQueue(() =>
        {
            // Do not want to deal with any problems on flushing progression to backend, just restart gameplay
            Env.netflow.DisableExceptionsHandling();
            Racing.TrackLoader.LoadTrack(Env.play.currentEvent.evt.track.trackPrefab);
        }, Services.Netflow.FlushOptions.CheckMaintenanceStatus);
    }
    
    void Start()
    {
        // A cleared result is created here if none was assigned, and CalculateSelf runs on it
        // before the screen is filled.
        ResultData.CalculateSelf();

		// This must happen before PostGameplayScreen.Start, which reads the data stored by
		// FillSelf.
		PGScreen.FillSelf(ResultData,BikesAnimation);
        PGScreen.NextButton.AddOnClickDelegate(OnQuitToMenuClick);

        bool showRestartButton = Game.EventProfile.Type.PVP != Env.play.currentEvent.evtType;
        showRestartButton &= Env.play.info.CanRestartPVEEventPostRace(Env.play.currentEvent.evt, ResultData.playerWin ? Game.WinLose.Win : Game.WinLose.Lose);

        if (showRestartButton)
        {
            PGScreen.RestartButton.gameObject.SetActive(true);
            PGScreen.RestartButton.AddOnClickDelegate(OnRestartClick);
            var eventReqResources = Env.play.info.GetResourcesRequiredToStartEvent(Env.play.currentEvent.evt);
            // The price shows PVE energy, or PVP energy when the PVE cost is zero: pveEnergy 0 and
            // pvpEnergy 2 show 2.
            int energy = eventReqResources.pveEnergy != 0 ? eventReqResources.pveEnergy : eventReqResources.pvpEnergy;
            PGScreen.RestartPriceLabel.text = energy.ToString();
        }
        else PGScreen.RestartButton.gameObject.SetActive(false);
    }
    
    void Update()
    {
    }
    
    void OnDestroy()
    {
        // Clears the static result so the next race does not reuse it.
        ResultData = null;
    }
}
