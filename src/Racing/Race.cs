/*
 * Drives one race scene from its start to the result screen. On wake it loads the HUD scene
 * additively. Once loading completes, StartupRace attaches a RaceSupervisor, whose arbiter and
 * score arbiter answer the timing, stunt, jump and crash queries below. The cutscene, crash camera
 * and StepUp finish-animation handlers broadcast OnRaceFinished, and its handler finalizes the
 * race two frames later. Finalizing builds the shared PostGameplayManager.ResultData for the race
 * mode, adds PVE or PVP currency lines and stores per-pilot results. It then reports progress and
 * either loads the PostGameplay screen or hands off to an exclusion callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Localization;
using Analytics;
using Racing.Events;
using Game;

namespace Racing
{
    public class Race : MonoBehaviour
    {
        #region params

        public enum DifficultyLevel { EASY, NORMAL, HARD };
        /// <summary>
        /// Static, so the chosen difficulty is shared by every Race instance and kept across scene
        /// loads.
        /// </summary>
        public static DifficultyLevel difficultyLevel;

        /// <summary>
        /// When set, this static config takes precedence over DefaultConfig in StartupRace; when
        /// null, the editor-assigned DefaultConfig is used.
        /// </summary>
        public static RaceCfg ExternalConfig; // external configuration
        public RaceCfg DefaultConfig; // default configuration from editor

        /// <summary>
        /// Static track name, which starts as "easy" until something assigns it.
        /// </summary>
        public static string trackName = "easy";
        public PathEditor PathCfg;

        public  enum InputApproach { Buttons, Swipes };
        /// <summary>
        /// Static input settings shared by all instances, defaulting to Buttons and TapsAndTH.
        /// </summary>
        public static InputApproach inputApproach = InputApproach.Buttons;

        public enum TapsApproach { TapsOnly, TapsAndTH, THOnly };
        public static TapsApproach tapsApproach = TapsApproach.TapsAndTH;

        /// <summary>
        /// Null until StartupRace has created the supervisor, so callers before startup get null
        /// rather than an exception.
        /// </summary>
        public Vehicle PlayerVehicle
        {
            get { return _raceSvr != null ? _raceSvr.player : null; }
        }
        public Vehicle OpponentVehicle
        {
            get { return _raceSvr != null ? _raceSvr.opponent : null; }
        }

        public Game.RaceMode raceMode
        {
            // Falls back to Motocross before StartupRace has run.
            get { return _raceSvr != null ? _raceSvr.raceRules.raceMode : Game.RaceMode.Motocross; }
        }

        /// <summary>
        /// Created by StartupRace; the result-building methods below dereference it without a null
        /// check, so they must run only after startup.
        /// </summary>
        private RaceSupervisor _raceSvr;

        /// <summary>
        /// Captured at startup from the ranked PVP state, before this race's outcome is applied.
        /// </summary>
        private int _winStreakTierBeforeRace = 0;
        /// <summary>
        /// Starts true and is only ever cleared, never set back, when a leader change names a
        /// non-player vehicle.
        /// </summary>
        private bool _isPlayerLeadingAllRace = true;

        #endregion

        private void Start()
        {
        }

        #region startup
        private void Awake()
        {
            // Only loads the "HUD2" scene additively; the race itself is started by StartupRace,
            // which OnLoadingComplete calls.
            Application.LoadLevelAdditive("HUD2");
        }

        private void OnLoadingComplete()
        {
            StartupRace();
        }
        public void StartupRace()
        {
            RaceCfg cfgToRunWith = (ExternalConfig != null) ? ExternalConfig : DefaultConfig;

            _raceSvr = gameObject.AddComponent<RaceSupervisor>();
            // The rules passed to the supervisor come from the current event's race mode, and
            // raceMode elsewhere in this class is read back from the supervisor's rules.
            _raceSvr.LoadAndStartupRace(cfgToRunWith, PathCfg, ArbiterRules.CreateRulesBy(Env.play.currentEvent.evt.rules.raceMode));

            _winStreakTierBeforeRace = Env.play.info.GetRankedPVPCurrentWinStreakTier().wsTier;
        }

        #endregion

        #region ArbiterImplementation

        /// <summary>
        /// Returns the largest entry in the vehicle's jumpAttempts, or 0 when the list is empty or
        /// holds no positive value; for example [1.2, 3.4, 2.0] gives 3.4.
        /// </summary>
        private float GetHighestJumpForVehicle(Vehicle vehicle)
        {
            VehicleMemory memory = vehicle.GetComponent<VehicleMemory>();
            List<float> jumps = memory.jumpAttempts;

            float highestJump = 0;
            for (int i = 0; i < jumps.Count; i++)
            {
                if (jumps[i] > highestJump)
                    highestJump = jumps[i];
            }

            return highestJump;
        }

        #endregion

        #region PostGame

        /// <summary>
        /// Any leader claim by a non-player vehicle marks that the player did not lead the whole
        /// race.
        /// </summary>
        private void OnArbiterClaimLeaderChange(Racing.Events.OnArbiterClaimLeaderChange msg)
        {
            if (!msg.leader.IsPlayer())
                _isPlayerLeadingAllRace = false;
        }

        /// <summary>
        /// Order matters here. ResultData is replaced with a cleared instance and filled by
        /// GenerateResult, and only then does CountGameplayResults read its playerWin. Calling
        /// CountGameplayResults earlier would record the cleared default instead of the real
        /// outcome.
        /// </summary>
        private void OnRaceFinalizing(Racing.Events.OnRaceFinalizing msg)
        {
            PostGameplayManager.ResultData = GameplayResultData.CreateClear();
            PostGameplayManager.ResultData.isOpponentOnline = false;
            PostGameplayManager.ResultData.onlineOpponentID = string.Empty;
            bool isCrashed = _raceSvr.arbiter.IsVehicleCrashed(PlayerVehicle);
            GenerateResult(PostGameplayManager.ResultData, isCrashed);

            PostGameplayManager.ResultData.crashReason = _raceSvr.arbiter.GetCrashReason();

            CountGameplayResults();
            // The won flag read here was just written by CountGameplayResults, so the progress
            // reports follow the same outcome as the result screen; any event type other than PVE
            // takes the PVP branch.
            if (Env.play.currentEvent.evtType == Game.EventProfile.Type.PVE)
            {
                if (Env.play.currentEventResults.playerResult.won)
                {
                    Env.kontagent.PROG__PVE_RACE_COMPLETED();
                }
                else
                {
                    Env.kontagent.PROG__PVE_RACE_FAILED(false, false);
                }
            }
            else
            { 
                if (Env.play.currentEventResults.playerResult.won)
                {
                    Env.kontagent.PROG__PVP_RACE_COMPLETED();
                }
                else
                {
                    Env.kontagent.PROG__PVP_RACE_FAILED(false);
                }
            }

            // With Race_DisablePostRaceScreen present, the PostGameplay scene is not loaded and
            // control passes to the Race_HandleFinish exclusion's callback; if that exclusion is
            // also absent, nothing further happens.
            if (!Env.play.exclusions.Has<Game.Race_DisablePostRaceScreen>())
            {
                Loading.Load("PostGameplay", false);
            }
            else
            {
                Game.Race_HandleFinish exHandleRace = Env.play.GetExclusion<Game.Race_HandleFinish>();
                if (exHandleRace != null)
                {
                    exHandleRace.onRaceFinished();
                }
            }
        }

        /// <summary>
        /// Motocross asks the ArbiterRegular implementation directly. Other modes build a throwaway
        /// result with wasCrashed false and choose by its playerWin. That GenerateResult run also
        /// computes currency lines and calls the UI_HandleRaceFinishWithResult exclusion callback
        /// if one exists.
        /// </summary>
        public Vehicle GetWinner()
        {
            if (_raceSvr.raceRules.raceMode == Game.RaceMode.Motocross)
            {
                ArbiterRegular arb = (ArbiterRegular)_raceSvr.arbiter.GetArbiterImpl();
                return arb.GetWinner();
            }
            else
            {
                GameplayResultData data = GameplayResultData.CreateClear();
                GenerateResult(data, false);
                return data.playerWin ? PlayerVehicle : OpponentVehicle;
            }
        }

        /// <summary>
        /// Copies the vehicle icons into the result. The player's icon comes from the event's used
        /// vehicle. The opponent's comes from usedOpponentVehicle in PVE, or from the PVP opponent
        /// state's selected vehicle otherwise.
        /// </summary>
        private void FillBikeImage(GameplayResultData result)
        {
            Game.VehicleRef playerVehicle = Env.play.currentEvent.usedPlayerVehicle.vehicle;
            result.PlayerCarIcon = playerVehicle.icon;

            Game.VehicleRef opponentVehicle = null;

            if (Env.play.currentEvent.evtType == Game.EventProfile.Type.PVE)
            {
                opponentVehicle = Env.play.currentEvent.usedOpponentVehicle.vehicle;
            }
            else
            {
                Game.PlayRules opponent = Env.play.currentEvent.pvp_opponentState;
                opponentVehicle = opponent.GetSelectedVehicle().vehicle;
            }

            result.OpponentCarIcon = opponentVehicle.icon;
        }

        /// <summary>
        /// Sets the fade alpha to 1 at once and defers finalizing to a coroutine.
        /// </summary>
        private void OnRaceFinished(Racing.Events.OnRaceFinished msg)
        {
            UIManager.CameraEffects.SetFadeAlpha(1f, true);
            StartCoroutine(RaceFinalizingDelayed());
        }
        /// <summary>
        /// The two yield return null calls make finalizing run two frames after OnRaceFinished
        /// rather than in the same frame.
        /// </summary>
        private IEnumerator RaceFinalizingDelayed()
        {
            yield return null;
            yield return null;
            OnRaceFinalizing(new Racing.Events.OnRaceFinalizing());
        }

        private void OnVehicleAnimFinishAnimationEnded(Racing.Events.OnVehicleAnimFinishAnimationEnded msg)
        {
            // Only the player's finish animation ends a StepUp race; the opponent's animation, or
            // one in any other mode, is ignored here.
            if (msg.vehicle == PlayerVehicle && raceMode == Game.RaceMode.StepUp)
            {
                Messager.BroadcastGlobalMessage(new Racing.Events.OnRaceFinished());
            }
        }

        private void OnRaceCutsceneFinished(Racing.Events.OnRaceCutsceneFinished msg)
        {
            Messager.BroadcastGlobalMessage(new Racing.Events.OnRaceFinished());
        }

        /// <summary>
        /// With Race_ExplainCrash present, a crash does not end the race: a hint is shown instead.
        /// When the hint is dismissed, its callback hides it, fades, resets slow motion, respawns
        /// through the arbiter and broadcasts OnRaceRestarted. Without that exclusion, the crash
        /// finishes the race.
        /// </summary>
        private void OnRaceCrashCameraFinished(Racing.Events.OnRaceCrashCameraFinished msg)
        {
            if (Env.play.exclusions.Has<Game.Race_ExplainCrash>())
            {
                UIManager.HUDManager.TutorialContent.ShowHint(Zenmetor.Localization.Strings.GetParticularString("Tutorial_messagebox_stunt_retry", "Remember, tap and hold when the Target is in the Hit Zone, release before you land. Let's try again!"), HUDTutorialContent.HUDElement.RestartMessage, () =>
                {
                    UIManager.HUDManager.TutorialContent.Hide();
                    UIManager.CameraEffects.Fade(0f, 1f, true);
                    MonoSingleton<SlowMotionManager>.Instance.Reset();
                    _raceSvr.arbiter.Respawn();
                    Messager.BroadcastGlobalMessage(new Racing.Events.OnRaceRestarted());
                });
            }
            else
            {
                Messager.BroadcastGlobalMessage(new Racing.Events.OnRaceFinished());
            }
        }

        /// <summary>
        /// Overwrites both pilot results in the current event results and relies on
        /// ResultData.playerWin already having been set by GenerateResult.
        /// </summary>
        private void CountGameplayResults()
        {
            EventResults results = Env.play.currentEventResults;

            results.playerResult = CountGameResultForVehicle(PlayerVehicle);
            results.opponentResult = CountGameResultForVehicle(OpponentVehicle);
        }

        /// <summary>
        /// Rounds a time gap up to whole points, so a 2.31 s lead gives a bonus of 3 and a gap of 0
        /// gives 0.
        /// </summary>
        private float GetTimeBonus(float delta)
        {
            return Mathf.CeilToInt(delta);
        }

        /// <summary>
        /// won comes from ResultData.playerWin, so the opponent's flag is its negation, and ties go
        /// to the player through the Fill methods' &gt;= or &lt;=. finalValue and attemptValues
        /// depend on the mode, and a mode not listed leaves them at their defaults.
        /// </summary>
        private EventResults.PilotResult CountGameResultForVehicle(Vehicle vehicle)
        {
            EventResults.PilotResult res = new EventResults.PilotResult();

            res.crashed = _raceSvr.arbiter.IsVehicleCrashed(vehicle);
            if (vehicle == PlayerVehicle)
            {
                res.won = PostGameplayManager.ResultData.playerWin;
            }
            else
            {
                res.won = !PostGameplayManager.ResultData.playerWin;
            }

            switch (Env.play.currentEvent.evt.rules.raceMode)
            {
                case Game.RaceMode.Motocross:
                    {
                        res.finalValue = _raceSvr.arbiter.GetVehicleRaceTime(vehicle);
                        res.attemptValues = _raceSvr.arbiter.GetLapTimesForVehicle(vehicle).ToList();
                        break;
                    }
                case Game.RaceMode.SpeedAndStyle:
                    {
                        res.finalValue = _raceSvr.arbiterScore.GetStuntScore(vehicle);
                        int stuntsCount = _raceSvr.arbiterScore.GetStuntCountForVehicle(vehicle);
                        res.attemptValues = new List<float>();
                        for (int i = 0; i < stuntsCount; i++)
                        {
                            res.attemptValues.Add(_raceSvr.arbiterScore.GetStuntScore(vehicle, i));
                        }

                        // Only the vehicle the arbiter names as leader gets the time bonus; for
                        // example, a 2.31 s gap adds 3 to its stunt score.
                        if (_raceSvr.arbiter.GetLeader() == vehicle)
                        {
                            res.speedAndStyle_TimeBonus = GetTimeBonus(CalculateTimeDelta());
                            res.finalValue += res.speedAndStyle_TimeBonus;
                        }

                        break;
                    }
                case Game.RaceMode.StepUp:
                    {
                        // StepUp's final value is the best jump, while attemptValues lists every
                        // height the arbiter recorded.
                        res.attemptValues = _raceSvr.arbiter.GetJumpHeightsForVehicle(vehicle).ToList();
                        res.finalValue = GetHighestJumpForVehicle(vehicle);
                        break;
                    }
                case Game.RaceMode.Freestyle:
                    {
                        res.finalValue = _raceSvr.arbiterScore.GetStuntScore(vehicle);
                        int stuntsCount = _raceSvr.arbiterScore.GetStuntCountForVehicle(vehicle);
                        res.attemptValues = new List<float>();
                        for (int i = 0; i < stuntsCount; i++)
                        {
                            res.attemptValues.Add(_raceSvr.arbiterScore.GetStuntScore(vehicle, i));
                        }
                        break;
                    }
            }

            return res;
        }

        /// <summary>
        /// Builds the PVE currency breakdown on data. The win reward's soft currency is used only
        /// when the player won and did not crash; otherwise the lose reward is used.
        /// </summary>
        private void AddAndFillPVECurrencyData(GameplayResultData data, bool isPlayerWin, bool isCrashed)
        {
            GameplayPVEResult pveData = new GameplayPVEResult();
            data.CurrencyData = pveData;

            VehicleMemory vehicleMemory = PlayerVehicle.GetComponent<VehicleMemory>();

            //WinLose line

            pveData.WinLose = new GameplayResultCurrencyLine();
            pveData.WinLose.CurrencyType = GameplayResultData.CurrencyType.SoftCurrency;
            pveData.WinLose.Value = Env.play.info.GetEventReward(Env.play.currentEvent.evt, isPlayerWin && !isCrashed ? Game.WinLose.Win : Game.WinLose.Lose).SC;

            //Course perfection line

            if (!isCrashed)
            {
                // The course and trick perfection lines are created only when the player did not
                // crash, and the trick line only when stuntScReward is above 0.
                pveData.CoursePerfection = new GameplayResultCoursePerfection();

                pveData.CoursePerfection.GoodTotal = vehicleMemory.totalTaps;
                pveData.CoursePerfection.GoodCount = vehicleMemory.normalTaps;
                pveData.CoursePerfection.PerfectTotal = vehicleMemory.totalTaps;
                pveData.CoursePerfection.PerfectCount = vehicleMemory.perfectTaps;
                pveData.CoursePerfection.CurrencyValue = vehicleMemory.skillScReward;

                //Trick perfection line
                if (vehicleMemory.stuntScReward > 0)
                {
                    pveData.TrickPerfection = new GameplayResultTrickPerfection();
                    pveData.TrickPerfection.CurrencyValue = vehicleMemory.stuntScReward;
                }

                // The totals set from totalTaps above are replaced by the phaser's action count.
                // In StepUp that count is multiplied by the attempt count, so 8 actions over 3
                // attempts gives 24.
                int totalTapsCount = PlayerVehicle.GetComponent<VehiclePhaser>().GetActionsCount();
                if (raceMode == Game.RaceMode.StepUp)
                {
                    totalTapsCount *= _raceSvr.arbiter.GetAttemptsCount();
                }
                pveData.CoursePerfection.GoodTotal = totalTapsCount;
                pveData.CoursePerfection.PerfectTotal = totalTapsCount;
            }

            //Sums
            if (isCrashed)
            {
                // A crash pays only the lose-side win/lose line and the lose reward's hard
                // currency; skill, stunt and sponsorship amounts are left out.
                pveData.TotalSCCurrencyValue = pveData.WinLose.Value;
                pveData.TotalHCCurrencyValue = Env.play.info.GetEventReward(Env.play.currentEvent.evt, Game.WinLose.Lose).HC;
            }
            else
            {
                int bonusVal = 0;
                // Daily events get no customization bonus, even on a win.
                bool isDaily = Env.play.currentEvent.evt.parentEvtChain.isDaily;
                if (isPlayerWin && !isDaily)
                {
                    bonusVal = Env.play.cgsRules.GetCustomizationBonus(Env.play.cgsRules.GetSelectedVehicle());
                    pveData.Sponsorship = new GameplayResultCurrencyLine();
                    pveData.Sponsorship.Value = bonusVal;
                }

                // Example: skill 50, stunt 20, win reward 100 and bonus 10 give 180 soft currency.
                pveData.TotalSCCurrencyValue = vehicleMemory.skillScReward + vehicleMemory.stuntScReward + pveData.WinLose.Value + bonusVal;
                pveData.TotalHCCurrencyValue = Env.play.info.GetEventReward(Env.play.currentEvent.evt, isPlayerWin ? Game.WinLose.Win : Game.WinLose.Lose).HC;
            }
        }

        /// <summary>
        /// Builds the PVP rank-point breakdown; the streak fields predict the state after this race
        /// from the values read before it.
        /// </summary>
        private void AddAndFillPvpCurrencyField(GameplayResultData data, bool isPlayerWin, bool isCrashed)
        {
            GameplayPVPResult pvpData = new GameplayPVPResult();
            data.CurrencyData = pvpData;

            pvpData.RaceRewards = new GameplayResultCurrencyLine() { Value = Env.play.info.GetRankedPVPBaseRankReward(isPlayerWin ? Game.WinLose.Win : Game.WinLose.Lose), CurrencyType = GameplayResultData.CurrencyType.RankPoints };
            pvpData.WinStreakBonus = new GameplayResultCurrencyLine() { Value = Env.play.info.GetRankedPVPWinStreaksCount(), CurrencyType = GameplayResultData.CurrencyType.RankPoints };
            pvpData.TierBonus = new GameplayResultCurrencyLine() { Value = isPlayerWin ? Env.play.info.GetCurrentTierSetup().pvpRankPerWinBonus : Env.play.info.GetCurrentTierSetup().pvpRankPerLoseBonus, CurrencyType = GameplayResultData.CurrencyType.RankPoints };

            pvpData.CurrentWinStreak = Env.play.info.GetRankedPVPWinStreaksCount();
            pvpData.WinsToNextTier = Env.play.info.GetRankedPVPWinsToNextWinStreakTier();
            // A loss ends a streak only if one was running; for example, a streak of 4 followed by
            // a loss sets WinStreakOver and resets CurrentWinStreak to 0.
            pvpData.WinStreakOver = pvpData.CurrentWinStreak > 0 && !isPlayerWin;
            if (isPlayerWin)
            {
                pvpData.CurrentWinStreak++;
                // A win counts one step toward the next tier; when WinsToNextTier was 1, it
                // reaches 0 and NewTierUnlocked becomes true.
                pvpData.WinsToNextTier--;
            }
            else
            {
                pvpData.CurrentWinStreak = 0;
            }

            pvpData.NewTierUnlocked = (pvpData.WinsToNextTier == 0);

            pvpData.BikeBonus = new GameplayResultCurrencyLine();
            pvpData.BikeBonus.CurrencyType = GameplayResultData.CurrencyType.RankPoints;
            VehicleRef selectedVehicle = Env.play.info.GetSelectedVehicle().vehicle;
            pvpData.BikeBonus.Value = selectedVehicle.rankBonus;

            RankPointsBuff buff = Env.play.info.GetOngoingRankPointsBuff();
            // WinStreakBonus is rebuilt here from the ongoing rank points buff, replacing the line
            // created above; without a buff, or on a loss, its value is 0.
            pvpData.WinStreakBonus = new GameplayResultCurrencyLine();
            pvpData.WinStreakBonus.CurrencyType = GameplayResultData.CurrencyType.RankPoints;
            if (buff != null && isPlayerWin)
            {
                // Example: RaceRewards 30 with bonusRatio 0.5 gives 15.
                pvpData.WinStreakBonus.Value = Mathf.RoundToInt(pvpData.RaceRewards.Value * buff.bonusRatio);
            }
            else
            {
                pvpData.WinStreakBonus.Value = 0;
            }

            pvpData.TotalValue = new GameplayResultCurrencyLine();
            pvpData.TotalValue.CurrencyType = GameplayResultData.CurrencyType.RankPoints;

            // Example: a streak bonus of 15, race reward 30, tier bonus 5 and bike bonus 10 give a
            // total of 60.
            pvpData.TotalValue.Value = pvpData.WinStreakBonus.Value + pvpData.RaceRewards.Value + pvpData.TierBonus.Value + pvpData.BikeBonus.Value;
        }

        #endregion

        #region Game Stats methods implementation


        /// <summary>
        /// Absolute gap between the two race times, so 61.5 and 63.8 give 2.3; it does not say who
        /// is ahead.
        /// </summary>
        private float CalculateTimeDelta()
        {
            return Mathf.Abs(_raceSvr.arbiter.GetVehicleRaceTime(PlayerVehicle) - _raceSvr.arbiter.GetVehicleRaceTime(OpponentVehicle));
        }

        /// <summary>
        /// Also reports which side leads, as named by the arbiter's GetLeader.
        /// </summary>
        private float CalculateTimeDelta(out bool playerIsLeader)
        {
            playerIsLeader = _raceSvr.arbiter.GetLeader() == PlayerVehicle;
            return CalculateTimeDelta();
        }

        /// <summary>
        /// Fills up to three trick slots from the first three entries of tricksPerformed, and
        /// unused slots stay empty strings. Ratings are formatted through the "trick_rating"
        /// localization key.
        /// </summary>
        private void FillTrickPerfection(GameplayResultTrickPerfection result)
        {
            VehicleMemory memory = PlayerVehicle.GetComponent<VehicleMemory>();

            result.Trick1Name = string.Empty;
            result.Trick1Rating = string.Empty;
            result.Trick2Name = string.Empty;
            result.Trick2Rating = string.Empty;
            result.Trick3Name = string.Empty;
            result.Trick3Rating = string.Empty;
            if (memory.tricksPerformed.Count > 0)
            {
                result.Trick1Name = memory.tricksPerformed[0].trick.name;
                result.Trick1Rating = Zenmetor.Localization.Strings.GetParticularString("trick_rating", memory.tricksPerformed[0].value);
            }
            if (memory.tricksPerformed.Count > 1)
            {
                result.Trick2Name = memory.tricksPerformed[1].trick.name;
                result.Trick2Rating = Zenmetor.Localization.Strings.GetParticularString("trick_rating", memory.tricksPerformed[1].value);
            }
            if (memory.tricksPerformed.Count > 2)
            {
                result.Trick3Name = memory.tricksPerformed[2].trick.name;
                result.Trick3Rating = Zenmetor.Localization.Strings.GetParticularString("trick_rating", memory.tricksPerformed[2].value);
            }

        }

        /// <summary>
        /// Tallies how many performed tricks share each rating value; values x, y, x add x:2 and
        /// y:1 to any counts already in tricksRating. The tricks come from the arbiter's player,
        /// whatever the local is called.
        /// </summary>
        private GameplayResultData FillTricksResults(GameplayResultData data)
        {
            Vehicle winner = _raceSvr.arbiter.GetPlayer();
            VehicleMemory memory = winner.GetComponent<VehicleMemory>();
            for(int i=0;i<memory.tricksPerformed.Count;++i)
            {
                VehicleMemory.TrickPerformInfo p = memory.tricksPerformed[i];
                string strValue = p.value;
                if (data.tricksRating.ContainsKey(strValue))
                    data.tricksRating[strValue] = data.tricksRating[strValue] + 1;
                else
                    data.tricksRating.Add(strValue, 1);
            }

            return data;
        }

        /// <summary>
        /// Scores are floored to two decimals, so 12.3456 becomes 12.34, and only the leader gets a
        /// time bonus. Example: the player leads by 2.314 s, which floors to 2.31 and gives a bonus
        /// of 3. The player's total of 40.5 + 3 = 43.5 then beats the opponent's 42.
        /// </summary>
        private GameplayResultData FillSpeedNStyleResults(GameplayResultData data, bool wasCrashed)
        {
            float pStyle = _raceSvr.arbiterScore.GetTotalScore(PlayerVehicle);
            float oStyle = _raceSvr.arbiterScore.GetTotalScore(OpponentVehicle);
            pStyle = Mathf.Floor(pStyle * 100f) / 100f;
            oStyle = Mathf.Floor(oStyle * 100f) / 100f;

            float pStye = _raceSvr.arbiterScore.GetStuntScore(PlayerVehicle);
            float oStye = _raceSvr.arbiterScore.GetStuntScore(OpponentVehicle);
            pStye = Mathf.Floor(pStye * 100f) / 100f;
            oStye = Mathf.Floor(oStye * 100f) / 100f;

            bool playerIsLeader = true;
            float time = CalculateTimeDelta(out playerIsLeader);
            time = Mathf.Floor(time * 100f) / 100f;            
            float pTime = playerIsLeader ? time : 0;
            float oTime = playerIsLeader ? 0 : time;            
            
            float pBonus = GetTimeBonus(pTime);
            float oBonus = GetTimeBonus(oTime);
            
            pStyle += pBonus;
            oStyle += oBonus;
            
            // Ties go to the player.
            data.playerWin = (pStyle >= oStyle);
            string pStyleText = "DNF";
            string pTimeText = "0.00";
            string pBonusText = "0.00";
            string pTotalText = "DNF";

            // On a crash, the player column shows DNF for style and total and 0.00 for time and
            // bonus, while the opponent column is always filled.
            if (!wasCrashed)
            {
                pStyleText = pStye.ToString("0.00");
                pTimeText = (pTime > 0 ? "+" : string.Empty) + pTime.ToString("0.00");
                pBonusText = pBonus.ToString("0.00");
                pTotalText = pStyle.ToString("0.00");
            }

            GameplayResultVersusData versusData = data.VersusData;
            versusData.Lines.Add(new GameplayResultVersusDataLine(pStyleText, oStye.ToString("0.00"), VersusDataLineName.STYLE));
            versusData.Lines.Add(new GameplayResultVersusDataLine(pTimeText, (oTime > 0 ? "+" : string.Empty) + oTime.ToString("0.00"), VersusDataLineName.RACE_TIME));
            versusData.Lines.Add(new GameplayResultVersusDataLine(pBonusText, oBonus.ToString("0.00"), VersusDataLineName.BONUS_SCORE));
            versusData.Total = new GameplayResultVersusDataLine(pTotalText, oStyle.ToString("0.00"), VersusDataLineName.FINAL_SCORE);

            return data;
        }

        /// <summary>
        /// Unlike Speed and Style, scores are not floored before comparison and no time bonus
        /// applies.
        /// </summary>
        private GameplayResultData FillFreestyleResults(GameplayResultData data, bool wasCrashed)
        {
            float pStyle = _raceSvr.arbiterScore.GetTotalScore(PlayerVehicle);
            float oStyle = _raceSvr.arbiterScore.GetTotalScore(OpponentVehicle);

            float pStye = _raceSvr.arbiterScore.GetStuntScore(PlayerVehicle);
            float oStye = _raceSvr.arbiterScore.GetStuntScore(OpponentVehicle);

            // A crash sets playerWin to true here, but GenerateResult forces it back to false
            // afterwards.
            data.playerWin = wasCrashed ? true : (pStyle >= oStyle);

            GameplayResultVersusData versusData = data.VersusData;
            // JUMP
            VersusDataLineName[] jumpNames = new VersusDataLineName[] { VersusDataLineName.JUMP1, VersusDataLineName.JUMP2, VersusDataLineName.JUMP3 };
            int pStunts = _raceSvr.arbiterScore.GetStuntCountForVehicle(PlayerVehicle);
            int oStunts = _raceSvr.arbiterScore.GetStuntCountForVehicle(OpponentVehicle);
            // Rows cover the longer of the two stunt lists, and a negative player stunt score
            // shows as DNF.
            int maxCount = System.Math.Max(pStunts, oStunts);
            for (int i = 0; i < maxCount; i++)
            {
                float pStuntScore = _raceSvr.arbiterScore.GetStuntScore(PlayerVehicle, i);
                float oStuntScore = _raceSvr.arbiterScore.GetStuntScore(OpponentVehicle, i);
                string pStuntScoreText = (pStuntScore >= 0) ? pStuntScore.ToString("0.00") : "DNF";
                versusData.Lines.Add(new GameplayResultVersusDataLine(pStuntScoreText, oStuntScore.ToString("0.00"), jumpNames[i]));
            }

            if (wasCrashed)
            {
                versusData.Total = new GameplayResultVersusDataLine("DNF", oStyle.ToString("0.00"), VersusDataLineName.FINAL_SCORE);
            }
            else
            {
                versusData.Total = new GameplayResultVersusDataLine(pStyle.ToString("0.00"), oStyle.ToString("0.00"), VersusDataLineName.FINAL_SCORE);
            }

            return data;
        }

        /// <summary>
        /// The higher best jump wins, with ties going to the player, and wasCrashed is not read
        /// here. Rows follow the player's attempts, and an opponent without a matching attempt
        /// shows 0.00.
        /// </summary>
        private GameplayResultData FillStepUpResults(GameplayResultData data, bool wasCrashed)
        {
            float pHighJump = GetHighestJumpForVehicle(PlayerVehicle);
            float oHighJump = GetHighestJumpForVehicle(OpponentVehicle);

            data.playerWin = pHighJump >= oHighJump;

            float[] pJumps = PlayerVehicle.GetComponent<VehicleMemory>().jumpAttempts.ToArray();
            float[] oJumps = OpponentVehicle.GetComponent<VehicleMemory>().jumpAttempts.ToArray();

            VersusDataLineName[] jumpNames = new VersusDataLineName[] { VersusDataLineName.JUMP1, VersusDataLineName.JUMP2, VersusDataLineName.JUMP3 };
            GameplayResultVersusData versusData = data.VersusData;
            for (int i = 0; i < pJumps.Length; i++)
            {
                float pJump = pJumps[i];
                float oJump = (i < oJumps.Length) ? oJumps[i] : 0f;
                versusData.Lines.Add(new GameplayResultVersusDataLine(pJump.ToString("0.00"), oJump.ToString("0.00"), jumpNames[i]));
            }
            versusData.Total = new GameplayResultVersusDataLine(pHighJump.ToString("0.00"), oHighJump.ToString("0.00"), VersusDataLineName.BEST_HEIGHT);

            return data;
        }

        /// <summary>
        /// The lower total race time wins, with ties going to the player. Rows follow the player's
        /// lap list and read the opponent's lap at the same index.
        /// </summary>
        private GameplayResultData FillMotocrossResults(GameplayResultData data, bool wasCrashed)
        {
            float pTime = _raceSvr.arbiter.GetVehicleRaceTime(PlayerVehicle);
            float oTime = _raceSvr.arbiter.GetVehicleRaceTime(OpponentVehicle);

            data.playerWin = pTime <= oTime;

            float[] pLaps = _raceSvr.arbiter.GetLapTimesForVehicle(PlayerVehicle);
            float[] oLaps = _raceSvr.arbiter.GetLapTimesForVehicle(OpponentVehicle);

            VersusDataLineName[] jumpNames = new VersusDataLineName[] { VersusDataLineName.LAP1, VersusDataLineName.LAP2, VersusDataLineName.LAP3 };
            GameplayResultVersusData versusData = data.VersusData;
            for (int i = 0; i < pLaps.Length; i++)
            {
                float pLap = pLaps[i];
                float oLap = oLaps[i];
                versusData.Lines.Add(new GameplayResultVersusDataLine(pLap.ToString("0.00"), oLap.ToString("0.00"), jumpNames[i]));
            }
            versusData.Total = new GameplayResultVersusDataLine(pTime.ToString("0.00"), oTime.ToString("0.00"), VersusDataLineName.FINAL_TIME);

            return data;
        }

        /// <summary>
        /// Fills resultData in a fixed order: tap stats and the leading flag, trick rating counts,
        /// and the mode's versus lines and win flag. The crash overrides come next, then currency,
        /// which must follow the overrides because it reads the final playerWin.
        /// </summary>
        private void GenerateResult(GameplayResultData resultData, bool wasCrashed)
        {
            Vehicle ofP = _raceSvr.arbiter.GetPlayer();
            VehicleMemory v = ofP.GetComponent<VehicleMemory>();
            resultData.totalTaps = v.tapsPerformed;
            resultData.tapsCount = v.tapsCount;
            resultData.startTapZone = v.startTapZone;
            resultData.playerLeadingAllRace = _isPlayerLeadingAllRace;

            FillTricksResults(resultData);
            switch (_raceSvr.raceRules.raceMode)
            {
                case Game.RaceMode.SpeedAndStyle:
                    FillSpeedNStyleResults(resultData, wasCrashed);
                    break;
                case Game.RaceMode.Freestyle:
                    FillFreestyleResults(resultData, wasCrashed);
                    break;
                case Game.RaceMode.StepUp:
                    FillStepUpResults(resultData, wasCrashed);
                    break;
                case Game.RaceMode.Motocross:
                    FillMotocrossResults(resultData, wasCrashed);
                    break;
            }

            // A crash overrides whatever the mode decided: the player gets no win and no full-race
            // lead.
            if (wasCrashed)
            {
                resultData.playerWin = false;
                resultData.playerLeadingAllRace = false;
                resultData.isCrashed = true;
            }

            if (Env.play.currentEvent.evtType == Game.EventProfile.Type.PVP)
            {
                AddAndFillPvpCurrencyField(resultData, resultData.playerWin, wasCrashed);
            }
            else
            {
                AddAndFillPVECurrencyData(resultData, resultData.playerWin, wasCrashed);
                switch (_raceSvr.raceRules.raceMode)
                {
                    case Game.RaceMode.SpeedAndStyle:
                    case Game.RaceMode.Freestyle:
                        // The trick perfection line exists only for a race without a crash that
                        // earned a stunt reward, so it is filled only when present.
                        GameplayResultTrickPerfection trickParField = (resultData.CurrencyData as GameplayPVEResult).TrickPerfection;
                        if (trickParField != null)
                        {
                            FillTrickPerfection(trickParField);
                        }
                        break;
                }
            }

            // If the UI_HandleRaceFinishWithResult exclusion exists, it receives the finished
            // resultData together with the event type.
            Game.UI_HandleRaceFinishWithResult exHandleRaceWithResult = Env.play.GetExclusion<Game.UI_HandleRaceFinishWithResult>();
            if (exHandleRaceWithResult != null)
            {
                exHandleRaceWithResult.onRaceFinishedWithResult(Env.play.currentEvent.evtType, resultData);
            }
        }
        #endregion
    }


}
