/*
 * Keeps suspension settings as a Unity asset that contributes only its inherited modifiers to the
 * caller's running totals.
 */
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Suspension config.
	/// </summary>
	public class SuspensionCfg : baseclassCfg {
		

		/// <summary>
		/// The caller owns the totals and must set them to their starting values first, since this
		/// method only adds to them; e.g. Cx 0.30 plus additionalCx 0.02 gives 0.32.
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
			rBreakForce+=additionalBreakForce;
			rDecelerationBoost+=additionalDecelerationBoost;
			rAccelerationBoost+=additionalAccelerationBoost;
		}

	}
}
