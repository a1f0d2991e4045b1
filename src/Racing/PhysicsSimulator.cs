using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Motion formulas at constant acceleration, and the rpm a speed gives through the drive.
	/// </summary>
	public class PhysicsSimulator
	{
		/// <summary>
		/// Speed after the distance, starting at speed with the acceleration: sqrt(v² + 2ad), and
		/// 0 when braking stops the vehicle first.
		/// </summary>
		public static float GetSpeedAtDistanceFinish(float distance, float acceleration, float speed)
		{
			float v2 = speed * speed + 2f * acceleration * distance;
			return v2 > 0f ? Mathf.Sqrt(v2) : 0f;
		}

		/// <summary>
		/// Time to cover the distance while the speed changes evenly from startSpeed to endSpeed;
		/// infinite when both are 0.
		/// </summary>
		public static float GetTimeToTravelDistance(float distance, float startSpeed, float endSpeed)
		{
			float sum = startSpeed + endSpeed;
			if (sum <= 0f)
			{
				return float.PositiveInfinity;
			}

			return 2f * distance / sum;
		}

		/// <summary>
		/// Engine rpm at the speed: wheel revolutions per minute times the transmission ratio.
		/// </summary>
		public static float GetRpmForSpeed(float speed, float transmissionRatio, float wheelRadius)
		{
			if (wheelRadius <= 0f)
			{
				return 0f;
			}

			return speed / (2f * Mathf.PI * wheelRadius) * 60f * transmissionRatio;
		}
	}
}
