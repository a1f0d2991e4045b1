using System.Collections.Generic;
using Game;

namespace Racing
{
	/// <summary>
	/// What ends a race and what puts a vehicle out of it, by race mode.
	/// </summary>
	public class ArbiterRules
	{
		public enum RaceFinishConditions
		{
			/// <summary>The race ends when the player crosses the finish line for the last time.</summary>
			OnPlayerVehicleFinished,
			/// <summary>The race ends when the player is disqualified.</summary>
			OnPlayerVehicleDisqualified
		}

		public enum VehicleDisqualifyCondition
		{
			/// <summary>A vehicle is out once its crash is over.</summary>
			OnVehicleCrashFinished
		}

		/// <summary>
		/// A set of conditions.
		/// </summary>
		public class Conditions<T> : HashSet<T>
		{
			public bool Has(T condition)
			{
				return Contains(condition);
			}
		}

		public RaceMode raceMode;
		public Conditions<RaceFinishConditions> raceFinishConditions = new Conditions<RaceFinishConditions>();
		public Conditions<VehicleDisqualifyCondition> vehicleDisqualifyConditions = new Conditions<VehicleDisqualifyCondition>();

		/// <summary>
		/// In every mode a crash puts a vehicle out, and the race ends when the player finishes or
		/// is out; the modes differ in how the arbiters score the result.
		/// </summary>
		public static ArbiterRules CreateRulesBy(RaceMode raceMode)
		{
			ArbiterRules rules = new ArbiterRules();
			rules.raceMode = raceMode;
			rules.raceFinishConditions.Add(RaceFinishConditions.OnPlayerVehicleFinished);
			rules.raceFinishConditions.Add(RaceFinishConditions.OnPlayerVehicleDisqualified);
			rules.vehicleDisqualifyConditions.Add(VehicleDisqualifyCondition.OnVehicleCrashFinished);
			return rules;
		}
	}
}
