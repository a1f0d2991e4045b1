/*
 * Stores intake settings as a Unity asset whose only behaviour is adding its inherited modifiers
 * to the totals a caller passes in.
 */
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Intake config.
	/// </summary>
	public class IntakeCfg : baseclassCfg {


		/// <summary>
		/// Every modifier is added, not multiplied, so a zero modifier leaves its total unchanged
		/// and a negative one lowers it; e.g. mass 1200 with additionalMass -20 gives 1180.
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
