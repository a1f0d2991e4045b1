/*
 * Holds one vehicle's mission tricks, trick grades, performed tricks, score rewards, tap
 * statistics and jump attempts. It is a plain data holder; no method here changes it after
 * construction.
 */
using System.Collections.Generic;
using UnityEngine;
using Racing.Events;

namespace Racing
{
	public class VehicleMemory : MonoBehaviour
	{
		public Game.IPlayInfo pilotRules;	// Rules of the play. defines logic for current pilot level
		// vehicle mission information 
		public List<Game.TrickRef> tricksToBePerformed;
		public List<Game.TrickGradeRef> tricksGrades;
		public int nextTrickToPerform;
		public List<TrickPerformInfo> tricksPerformed;
		public struct TrickPerformInfo {
			public Game.TrickRef trick;
			public string value;
		}
		
		// scoring info
		public int skillScReward;
		public int stuntScReward;
		public int tapsPerformed;
		public int perfectTaps;
		public int normalTaps;
		public int totalTaps;
		public Game.TapZone startTapZone;
		public List<float> jumpAttempts;

		public Dictionary<Game.TapZone, int> tapsCount;

		public VehicleMemory()
		{
			this.tricksToBePerformed = new List<Game.TrickRef>();
			this.tricksGrades = new List<Game.TrickGradeRef>();
			this.tricksPerformed = new List<TrickPerformInfo>();

			this.jumpAttempts = new List<float>();

			// Only these five zones start at 0. NORMAL2 and NORMAL3 have no entry, so reading them
			// with the indexer throws until they are added.
			this.tapsCount = new Dictionary<Game.TapZone, int>() {
				{Game.TapZone.EARLY, 0},
				{Game.TapZone.NORMAL1, 0},
				{Game.TapZone.PERFECT, 0},
				{Game.TapZone.LATE, 0},
				{Game.TapZone.UNDEFINED, 0},
			};
		
		}
	}
}
