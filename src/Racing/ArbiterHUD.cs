using UnityEngine;
using Game;

namespace Racing
{
	/// <summary>
	/// Shows the referee's standing on the HUD's top plate while racing: the stunt scores in the
	/// stunt modes, the race time in Motocross, the higher or better one in green. StepUp's
	/// referee shows its own.
	/// </summary>
	public class ArbiterHUD : MonoBehaviour
	{
		private RaceSupervisor _raceSvr;

		private void Start()
		{
			_raceSvr = GetComponent<RaceSupervisor>();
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
