using UnityEngine;
using Game;
using Racing.Events;

namespace Racing
{
	/// <summary>
	/// Shows the referee's calls on the HUD: the ready check sets it up for the start with both
	/// names, the player's countdown brings in the start button, the player's start switches it to
	/// racing (DRAG in Motocross, STUNT in the other modes); while racing the top plate shows the
	/// stunt scores in the stunt modes, the race time in Motocross, the higher or better one in
	/// green. StepUp's referee shows its own standing. The HUD's pause box stops the race's time
	/// until resumed; its restart charges the event again and loads the track anew, its quit goes
	/// back to the menus.
	/// </summary>
	public class ArbiterHUD : MonoBehaviour
	{
		private RaceSupervisor _raceSvr;

		private void Awake()
		{
			_raceSvr = GetComponent<RaceSupervisor>();
		}

		private void Start()
		{
			UIManager.HUDManager.OnPauseGameEvent.AddDelegate(OnPauseGame);
			UIManager.HUDManager.OnResumeGameEvent.AddDelegate(OnResumeGame);
			UIManager.HUDManager.OnRestartGameEvent.AddDelegate(OnRestartGame);
			UIManager.HUDManager.OnQuitGameEvent.AddDelegate(OnQuitGame);
		}

		private void OnPauseGame()
		{
			MonoSingleton<SlowMotionManager>.Instance.SetForceTimeScale(0f);
		}

		private void OnResumeGame()
		{
			MonoSingleton<SlowMotionManager>.Instance.StopForceTimeScale();
		}

		/// <summary>
		/// The track loads once the queued operations have reached the server, as a restart after
		/// the race does.
		/// </summary>
		private void OnRestartGame()
		{
			OnResumeGame();
			Env.play.RestartEventInRace(Env.play.currentEvent.evt);
			Env.netflow.FlushOperationsQueue(() =>
			{
				Env.netflow.DisableExceptionsHandling();
				TrackLoader.LoadTrack(Env.play.currentEvent.evt.track.trackPrefab);
			}, Services.Netflow.FlushOptions.CheckMaintenanceStatus);
		}

		private void OnQuitGame()
		{
			OnResumeGame();
			Loading.Load("GUI", true);
		}

		private void OnArbiterClaimReadyCheck(OnArbiterClaimReadyCheck msg)
		{
			if (UIManager.HUDManager == null)
			{
				return;
			}

			string opponentName = Env.play.currentEvent.evtType == EventProfile.Type.PVP ? Env.play.currentEvent.pvp_opponentName : _raceSvr.opponentCfg.opponent_name_Localized;
			UIManager.HUDManager.Init(HUDManagerBase.HUDMode.START, Env.play.info.GetNickname(), opponentName);
		}

		private void OnArbiterClaimCountdownForVehicle(OnArbiterClaimCountdownForVehicle msg)
		{
			if (UIManager.HUDManager != null && msg.vehicle == _raceSvr.player)
			{
				UIManager.HUDManager.ShowStartButton();
			}
		}

		private void OnPilotPerformStart(OnPilotPerformStart msg)
		{
			if (UIManager.HUDManager != null && msg.vehicle == _raceSvr.player)
			{
				UIManager.HUDManager.SwitchHUDMode(_raceSvr.raceRules.raceMode == RaceMode.Motocross ? HUDManagerBase.HUDMode.DRAG : HUDManagerBase.HUDMode.STUNT);
			}
		}

		private void Update()
		{
			if (_raceSvr == null || _raceSvr.raceRules == null || _raceSvr.arbiter == null || UIManager.HUDManager == null)
			{
				return;
			}

			Vehicle player = _raceSvr.player;
			Vehicle opponent = _raceSvr.opponent;
			if (player == null || opponent == null)
			{
				return;
			}

			float p;
			float o;
			bool playerBetter;
			switch (_raceSvr.raceRules.raceMode)
			{
				case RaceMode.SpeedAndStyle:
				case RaceMode.Freestyle:
					p = _raceSvr.arbiterScore.GetTotalScore(player);
					o = _raceSvr.arbiterScore.GetTotalScore(opponent);
					playerBetter = p >= o;
					break;
				case RaceMode.Motocross:
					p = _raceSvr.arbiter.GetVehicleRaceTime(player);
					o = _raceSvr.arbiter.GetVehicleRaceTime(opponent);
					playerBetter = p <= o;
					break;
				default:
					return;
			}

			UIManager.HUDManager.ShowResultInfo(HUDTopPlate.WhosData.Player, playerBetter ? Color.green : Color.red, string.Format("{0:0.00}", p));
			UIManager.HUDManager.ShowResultInfo(HUDTopPlate.WhosData.Opponent, playerBetter ? Color.red : Color.green, string.Format("{0:0.00}", o));
		}
	}
}
