using System;
using System.Collections.Generic;

namespace Analytics {
	/// <summary>
	/// Event results object - passed into Event Finished logging
	/// Note: these results are required for all races, and there are two pilot results (one for the player, one for the opponent)
	/// </summary>
	public class EventResults {
		/// <summary>
		/// Both pilot results are expected filled for every race.
		/// </summary>
		public PilotResult playerResult;	// Describes results of player's run through the track
		public PilotResult opponentResult; 	// Describes results of opponent's run through the track

		/// <summary>
		/// Describes the results for a particular pilot (player or opponent)
		/// </summary>
		public class PilotResult {
			/// <summary>
			/// Scaled by 100 and rounded when logged, so values keep two decimals.
			/// </summary>
			public float finalValue;	// Key performance indicator. Score in speed and style, ms for motocross and step-up

			#region Nullable
			
			/// <summary>
			/// The analytics pilot result string joins these without a null check, so leave this
			/// list set, possibly empty.
			/// </summary>
			public List<float> attemptValues;	// Individual attempts for motocross and step-up (i.e. the speed from each jump)
			public float speedAndStyle_TimeBonus= 0; 	// Time bonus for speed and style
			public bool crashed = false;		// Whether or not the bike crashed
			public bool won = false;			// Whether or not the pilot won

			#endregion
		}
	}
}
