/*
 * Describes a wheel as a Unity asset and adds its modifiers to caller-held totals, with the
 * wheel's own Friction counted as well.
 */
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Wheel config.
	/// </summary>
	public class WheelCfg : baseclassCfg {
		public float Radius;
		public float Friction; 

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
			// Unlike the other modifiers, friction also takes the wheel's base Friction, so
			// rFriction 0.5, additionalFriction 0.1 and Friction 0.8 give 1.4.
			rFriction+=additionalFriction+Friction;
			rBreakForce+=additionalBreakForce;
			rDecelerationBoost+=additionalDecelerationBoost;
			rAccelerationBoost+=additionalAccelerationBoost;
		}

	}
}
