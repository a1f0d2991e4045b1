/*
 * Adds a brakes part's own brake force, on top of the shared per-part extras, to running vehicle
 * totals.
 */
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Brakes part: its break force, added to the quality parameters with the part's extras.
	/// </summary>
	public class BreaksCfg : baseclassCfg {
		public float BreakForce;

		/// <summary>
		/// Each parameter is added to, not set, so calling this for several parts in turn sums them
		/// into the same totals.
		/// </summary>
		public override void AddQualityParameters(
			ref float rMaxRpm, 
			ref float rRevUpRpmDelta, 
			ref float rRevDownRpmDelta, 
			ref float rMaxTorque, 
			ref float rMass, 
			ref float rCx, 
			ref float rFriction, 
			ref float rBreakForce,
			ref float rDecelerationBoost,
			ref float rAccelerationBoost
			){
			rMaxRpm+=additionalMaxRpm;
			rRevUpRpmDelta+=additionalRevUpRpmDelta;
			rRevDownRpmDelta+=additionalRevDownRpmDelta;
			rMaxTorque+=additionalMaxTorque;
			rMass+=additionalMass;
			rCx+=additionalCx;
			rFriction+=additionalFriction;
			// With BreakForce 50 and additionalBreakForce 5, rBreakForce grows by 55.
			rBreakForce+=additionalBreakForce+BreakForce;
			rDecelerationBoost+=additionalDecelerationBoost;
			rAccelerationBoost+=additionalAccelerationBoost;
		}
	}
}
