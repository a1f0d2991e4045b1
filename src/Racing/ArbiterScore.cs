using System.Collections.Generic;
using UnityEngine;
using Racing.Events;

namespace Racing
{
	/// <summary>
	/// Keeps every vehicle's stunt scores in order. A stunt counts from its take-off; until it is
	/// scored (a crash never is) its score stays -1.
	/// </summary>
	public class ArbiterScore : MonoBehaviour
	{
		private readonly Dictionary<Vehicle, List<float>> _stunts = new Dictionary<Vehicle, List<float>>();

		private List<float> GetStunts(Vehicle vehicle)
		{
			List<float> stunts;
			if (!_stunts.TryGetValue(vehicle, out stunts))
			{
				stunts = new List<float>();
				_stunts[vehicle] = stunts;
			}

			return stunts;
		}

		public int GetStuntCountForVehicle(Vehicle vehicle)
		{
			return GetStunts(vehicle).Count;
		}

		/// <summary>
		/// The score of the vehicle's stunt at the index; -1 for a stunt not scored or not made.
		/// </summary>
		public float GetStuntScore(Vehicle vehicle, int index)
		{
			List<float> stunts = GetStunts(vehicle);
			return index >= 0 && index < stunts.Count ? stunts[index] : -1f;
		}

		/// <summary>
		/// The sum of the vehicle's scored stunts.
		/// </summary>
		public float GetStuntScore(Vehicle vehicle)
		{
			float sum = 0f;
			foreach (float score in GetStunts(vehicle))
			{
				if (score > 0f)
				{
					sum += score;
				}
			}

			return sum;
		}

		/// <summary>
		/// The vehicle's whole score; stunts are all that score.
		/// </summary>
		public float GetTotalScore(Vehicle vehicle)
		{
			return GetStuntScore(vehicle);
		}

		private void OnPilotPerformStuntUp(OnPilotPerformStuntUp msg)
		{
			GetStunts(msg.vehicle).Add(-1f);
		}

		private void OnStuntScoreAcheived(OnStuntScoreAcheived msg)
		{
			List<float> stunts = GetStunts(msg.vehicle);
			int last = stunts.Count - 1;
			if (last >= 0 && stunts[last] < 0f)
			{
				stunts[last] = msg.score;
			}
			else
			{
				stunts.Add(msg.score);
			}
		}

		/// <summary>
		/// A restart forgets the scores.
		/// </summary>
		private void OnArbiterClaimReadyCheck(OnArbiterClaimReadyCheck msg)
		{
			if (msg.isRestart)
			{
				_stunts.Clear();
			}
		}
	}
}
