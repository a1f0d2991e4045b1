using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Cals.
	/// </summary>
	public abstract class ScoreCalculator : MonoBehaviour
	{
		/// <summary>
		/// This returns the floating point value for the percentage count
		/// and the value MUST ALWAYS BE BETWEEN 0 AND 1.
		/// </summary>
		/// <returns>Floating point percentage value from 0 to 1.</returns>
		public abstract float GetScore();
		/// <summary>
		/// Declared to control when measurement starts and stops, around GetScore.
		/// </summary>
		public abstract void StartCalculation();
		public abstract void StopCalculation();
	}
}
