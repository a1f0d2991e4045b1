using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Engine part: its maximum rpm and torque and its rev deltas, added to the quality parameters with the part's extras.
	/// </summary>
	public class EngineCfg : baseclassCfg {
		public float MaxRpm;
		public float MaxTorque;
		public float RevUpRpmDelta;
		public float RevDownRpmDelta;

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
			rMaxRpm+=additionalMaxRpm+MaxRpm;
			rRevUpRpmDelta+=additionalRevUpRpmDelta+RevUpRpmDelta;
			rRevDownRpmDelta+=additionalRevDownRpmDelta+RevDownRpmDelta;
			rMaxTorque+=additionalMaxTorque+MaxTorque;
			rMass+=additionalMass;
			rCx+=additionalCx;
			rFriction+=additionalFriction;
			rBreakForce+=additionalBreakForce;
			rDecelerationBoost+=additionalDecelerationBoost;
			rAccelerationBoost+=additionalAccelerationBoost;
		}
	}
}
