/*
 * Holds gear box settings as a Unity asset and pushes this part's inherited additional modifiers
 * onto a car's running totals through AddQualityParameters.
 */
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Gear box config.
	/// </summary>
	public class GearBoxCfg :  baseclassCfg{

		public float Mg;

		public float GearShiftTime;

		/// <summary>
		/// Gears.
		/// </summary>
		public float[] Gears; 

		/// <summary>
		/// Adds each inherited additional value onto its matching ref total, so calling this on
		/// several parts in turn accumulates their modifiers; for example, a max torque total of
		/// 200 with additionalMaxTorque 15 becomes 215.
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
