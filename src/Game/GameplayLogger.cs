/*
 * Appends one semicolon-separated row per finished race to a gameplay.csv file in the app's
 * persistent data folder. LogRace collects event, result, tap, reward, currency and bike details
 * into a key-to-value dictionary. It writes the keys as a header line on the first call of the
 * process and the values as a row on every call. The header flag is static and not persisted, so
 * each new run of the app appends another header line to the same file.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Analytics;

namespace Game {
	public static class GameplayLogger {

		#region Member vars

		private static bool started;

		/// <summary>
		/// This is joined directly onto Application.persistentDataPath, so it keeps its leading
		/// slash.
		/// </summary>
		private static string _fileName = "/gameplay.csv";

		#endregion

		#region functions

		/// <summary>
		/// Joins values with " | " and puts no separator after the last one: [12.5, 13] becomes
		/// "12.5 | 13", and an empty list becomes an empty string.
		/// </summary>
		private static string ListToString(List<float> list)
		{
			string str = string.Empty;
			for (int index = 0; index < list.Count; index++){
				str += list[index].ToString() + (index<list.Count-1?" | ":string.Empty);
			}
			return str;
		}

		public static void LogRace(StaticEventRef evt, EventSummary summary, EventResults results)
		{
			if ( results == null
			     || results.opponentResult == null
			     || results.playerResult == null)
					return;
			
			// The row reads results only from summary.eventResults; the results argument is only
			// checked for missing parts above.
			if ( summary.eventResults == null
			     || summary.eventResults.opponentResult == null 
			     || summary.eventResults.playerResult == null)
					return;				

			string filePath = Application.persistentDataPath+_fileName;

			StringBuilder sb = new StringBuilder();

			IPlayInfo pInfo = Env.play.info;

			VehicleState selectedState = pInfo.GetSelectedVehicle();

			List<TrickGradeRef> tgRefs = pInfo.GetEquippedTricksGrades();

			RaceMode raceMode = evt.rules.raceMode;
			
			EventResults.PilotResult pr =  summary.eventResults.playerResult;
			EventResults.PilotResult irp = summary.eventResults.opponentResult;

			// Each key is added once per call in a fixed order, and both the header and the row
			// iterate this one dictionary's Keys, so a row's values line up with its own header.
			// Add throws on a repeated key.
			Dictionary<string,string> dict = new Dictionary<string, string>();
			dict.Add("MISSION",evt.id);
			dict.Add("REPLAYABLE",evt.parentEvtChain.isReplayable?"YES":string.Empty);
			dict.Add("TYPE",raceMode.ToString());
			dict.Add("DIFFICULTY",Env.play.info.GetEventDifficulty(evt).ToString());
			dict.Add("RESULT",summary.winLose == WinLose.Win
			         ?"WON"
			         :summary.hasCrashed?"CRASHED":"LOST");

			// The time columns show the per-attempt list in Motocross, the time bonus in
			// SpeedAndStyle and "n/a" in other modes; the score and jump columns follow the same
			// pattern for their modes.
			dict.Add("PLAYER_TIME",raceMode == RaceMode.Motocross 	  
			         ?ListToString(pr.attemptValues)
			         :raceMode == RaceMode.SpeedAndStyle ?pr.speedAndStyle_TimeBonus.ToString():"n/a");
			dict.Add("OPPONENT_TIME",raceMode == RaceMode.Motocross 	  
			         ?ListToString(irp.attemptValues)
			         :raceMode == RaceMode.SpeedAndStyle ?irp.speedAndStyle_TimeBonus.ToString():"n/a");
			dict.Add("PLAYER_SCORE",raceMode == RaceMode.Freestyle || raceMode == RaceMode.SpeedAndStyle
			         ?ListToString(pr.attemptValues)
			         :"n/a");
			dict.Add("OPPONENT_SCORE",raceMode == RaceMode.Freestyle || raceMode == RaceMode.SpeedAndStyle
			         ?ListToString(irp.attemptValues)
			         :"n/a");
			dict.Add("PLAYER_JUMPS",raceMode == RaceMode.StepUp
			         ?ListToString(pr.attemptValues)
			         :"n/a");
			dict.Add("OPPONENT_JUMPS",raceMode == RaceMode.StepUp
			         ?ListToString(irp.attemptValues)
			         :"n/a");

			dict.Add("PLAYER_FINAL",pr.finalValue.ToString());
			dict.Add("OPPONENT_FINAL",irp.finalValue.ToString());

			// A tap zone that never occurred is absent from tapsCount and is written as 0.
			dict.Add("EARLY",summary.tapsCount.ContainsKey(TapZone.EARLY)
			         ?summary.tapsCount[TapZone.EARLY].ToString():"0");
			dict.Add("GOOD",summary.tapsCount.ContainsKey(TapZone.NORMAL1)
			         ?summary.tapsCount[TapZone.NORMAL1].ToString():"0");
			dict.Add("PERFECT",summary.tapsCount.ContainsKey(TapZone.PERFECT)
			         ?summary.tapsCount[TapZone.PERFECT].ToString():"0");
			dict.Add("LATE",summary.tapsCount.ContainsKey(TapZone.LATE)
			         ?summary.tapsCount[TapZone.LATE].ToString():"0");
			
			dict.Add("SC_REWARD",Env.play.info.GetEventReward(evt,summary.winLose).SC.ToString());
			dict.Add("SC_REWARD_TAPS",summary.clientRewardSC.ToString());
			dict.Add("HC_REWARD",Env.play.info.GetEventReward(evt,summary.winLose).HC.ToString());
			dict.Add("XP_REWARD",Env.play.info.GetEventReward(evt,summary.winLose).XP.ToString());

			dict.Add("SC",pInfo.GetSoftCurrencyOwned().ToString());
			dict.Add("HC",pInfo.GetHardCurrencyOwned().ToString());
			dict.Add("XP",pInfo.GetCurrentXP().ToString());
			dict.Add("LEVEL",pInfo.GetCurrentLevel().ToString());

			dict.Add("BIKE",selectedState.vehicle.id);
			dict.Add("RATING",pInfo.GetVehicleStats(selectedState,StatsContext.UI).Rating.ToString());
			dict.Add("SCORE",pInfo.GetAvgTrickScore(pInfo.GetEquippedTricks(),StatsContext.UI).ToString());

			dict.Add("ENGINE",pInfo.GetVehicleEngine(selectedState).id);
			dict.Add("BODY",pInfo.GetVehicleBody(selectedState).id);
			dict.Add("WHEELS",pInfo.GetVehicleWheels(selectedState).id);
			dict.Add("EXHAUST",pInfo.GetVehicleIntake(selectedState).id);
			dict.Add("SUSPENSION",pInfo.GetVehicleSuspension(selectedState).id);
			dict.Add("BRAKES",pInfo.GetVehicleBrakes(selectedState).id);

			// Up to three equipped trick grades are logged, and missing slots are written as
			// "none".
			dict.Add("TRICK_1",tgRefs.Count>0?tgRefs[0].id:"none");
			dict.Add("TRICK_2",tgRefs.Count>1?tgRefs[1].id:"none");
			dict.Add("TRICK_3",tgRefs.Count>2?tgRefs[2].id:"none");

			System.Collections.Generic.Dictionary<string, string>.KeyCollection keys = dict.Keys;

			// File.AppendText creates the file if needed and adds to its end; the using block
			// closes the file after the row is written.
			using (StreamWriter sw = File.AppendText(filePath))
			{
				if(!started){
					foreach (string key in keys){
						sb.Append(key+";");
					}
					sw.WriteLine(sb);
					// Clears the header text so the row starts from an empty builder.
					sb.Length = 0;
					started = true;
				}
				foreach (string key in keys){
					// Every value, including the last, is followed by a semicolon.
					sb.Append(dict[key] + ";");
				}
				sw.WriteLine(sb);
			}
		}		
#endregion

	}
}
