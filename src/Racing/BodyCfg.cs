using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Body part: its mass and drag coefficient, added to the quality parameters with the part's extras.
	/// </summary>
	public class BodyCfg : baseclassCfg {
		public float Mass;
		public float Cx;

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
			rMass+=additionalMass+Mass;
			rCx+=additionalCx+Cx;
			rFriction+=additionalFriction;
			rBreakForce+=additionalBreakForce;
			rDecelerationBoost+=additionalDecelerationBoost;
			rAccelerationBoost+=additionalAccelerationBoost;
		}
	}
}
