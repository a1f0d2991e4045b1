/*
 * Gives every car part config shared modifier fields and two ways to combine them: an overridable
 * AddQualityParameters that adds a part's modifiers to caller-held totals, and static
 * CalculateTotal helpers that walk an array of parts. Each helper starts from the base value of
 * one part type, such as an engine's MaxRpm, then folds in every part's additional value, summing
 * most quantities but multiplying the rev delta factors.
 */
using UnityEngine;

namespace Racing
{
	public class baseclassCfg: ScriptableObject {

		/// <summary>
		/// The additional max rpm.
		/// </summary>
		[HideInInspector]public float additionalMaxRpm=0;
		/// <summary>
		/// The additional max torque.
		/// </summary>
		[HideInInspector]public float additionalMaxTorque=0;
		/// <summary>
		/// The additional mass.
		/// </summary>
		[HideInInspector]public float additionalMass=0;
		/// <summary>
		/// The additional cx.
		/// </summary>
		[HideInInspector]public float additionalCx=0;
		/// <summary>
		/// The additional friction.
		/// </summary>
		[HideInInspector]public float additionalFriction=0;
		/// <summary>
		/// The additional break force.
		/// </summary>
		[HideInInspector]public float additionalBreakForce=0;
		[HideInInspector]public float additionalDecelerationBoost=0;
		[HideInInspector]public float additionalAccelerationBoost=0;
		/// <summary>
		/// The rev delta modifiers start at 1, not 0, because the rev delta helpers multiply them,
		/// and 1 leaves a product unchanged.
		/// </summary>
		[HideInInspector]public float additionalRevUpRpmDelta=1;
		[HideInInspector]public float additionalRevDownRpmDelta=1;

		/// <summary>
		/// Does nothing here, so a part type that does not override it leaves all totals as they
		/// were.
		/// </summary>
		public virtual void AddQualityParameters(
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
		}


		/// <summary>
		/// Sums BodyCfg.Mass for body parts plus every part's additionalMass; an empty call returns
		/// 0, and a null entry throws NullReferenceException when its additionalMass is read.
		/// </summary>
		public static float CalculateTotalMass(params baseclassCfg[] partConfigs){
			float retval=0;
			for (int i=0;i<partConfigs.Length;i++){
				// body config has mass.
				if (null!=(partConfigs[i] as BodyCfg)){
					retval+=(partConfigs[i] as BodyCfg).Mass;
				}
				retval+=partConfigs[i].additionalMass;
			}
			return retval;
		}

		public static float CalculateTotalCx(params baseclassCfg[] partConfigs){
			float retval=0;
			for (int i=0;i<partConfigs.Length;i++){
				// body config has cx.
				if (null!=(partConfigs[i] as BodyCfg)){
					retval+=(partConfigs[i] as BodyCfg).Cx;
				}
				retval+=partConfigs[i].additionalCx;
			}
			return retval;
		}

		/// <summary>
		/// Each WheelCfg passed adds its own Friction, so several wheels each count; e.g. two
		/// wheels at 0.8 plus a 0.1 additionalFriction elsewhere give 1.7.
		/// </summary>
		public static float CalculateTotalFriction(params baseclassCfg[] partConfigs){
			float retval=0;
			for (int i=0;i<partConfigs.Length;i++){
				// wheel config has friction.
				if (null!=(partConfigs[i] as WheelCfg)){
					retval+=(partConfigs[i] as WheelCfg).Friction;
				}
				retval+=partConfigs[i].additionalFriction;
			}
			return retval;
		}

		public static float CalculateTotalBreakForce(params baseclassCfg[] partConfigs){
			float retval=0;
			for (int i=0;i<partConfigs.Length;i++){
				// breaks config has break force.
				if (null!=(partConfigs[i] as BreaksCfg)){
					retval+=(partConfigs[i] as BreaksCfg).BreakForce;
				}
				retval+=partConfigs[i].additionalBreakForce;
			}
			return retval;
		}

		/// <summary>
		/// Several EngineCfg entries would each add their MaxRpm, since the loop does not stop
		/// after the first engine.
		/// </summary>
		public static float CalculateTotalMaxRpm(params baseclassCfg[] partConfigs){
			float retval=0;
			for (int i=0;i<partConfigs.Length;i++){
				// engine config has max rpm.
				if (null!=(partConfigs[i] as EngineCfg)){
					retval+=(partConfigs[i] as EngineCfg).MaxRpm;
				}
				retval+=partConfigs[i].additionalMaxRpm;
			}
			return retval;
		}

		/// <summary>
		/// Multiplies instead of summing, starting from 1: an engine RevUpRpmDelta of 1.2 and an
		/// intake additionalRevUpRpmDelta of 1.1 give 1.32, an empty call returns 1, and any factor
		/// of 0 makes the result 0.
		/// </summary>
		public static float CalculateTotalRevUpRpmDelta(params baseclassCfg[] partConfigs){
			float retval=1;
			for (int i=0;i<partConfigs.Length;i++){
				// engine config has rev up rpm delta.
				if (null!=(partConfigs[i] as EngineCfg)){
					retval*=(partConfigs[i] as EngineCfg).RevUpRpmDelta;
				}
				retval*=partConfigs[i].additionalRevUpRpmDelta;
			}
			return retval;
		}
		public static float CalculateTotalRevDownRpmDelta(params baseclassCfg[] partConfigs){
			float retval=1;
			for (int i=0;i<partConfigs.Length;i++){
				// engine config has rev down rpm delta.
				if (null!=(partConfigs[i] as EngineCfg)){
					retval*=(partConfigs[i] as EngineCfg).RevDownRpmDelta;
				}
				retval*=partConfigs[i].additionalRevDownRpmDelta;
			}
			return retval;
		}


		public static float CalculateTotalMaxTorque(params baseclassCfg[] partConfigs){
			float retval=0;
			for (int i=0;i<partConfigs.Length;i++){
				// engine config has max torque.
				if (null!=(partConfigs[i] as EngineCfg)){
					retval+=(partConfigs[i] as EngineCfg).MaxTorque;
				}
				retval+=partConfigs[i].additionalMaxTorque;
			}
			return retval;	
		}

	}
}
