using System;
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Watches its object and raises OnStop once, when the object has moved less than
	/// StopSpeed units per second for StopTime seconds in a row.
	/// </summary>
	public class MovingDetector : MonoBehaviour
	{
		public float StopSpeed = 0.2f;
		public float StopTime = 0.5f;

		public event Action<GameObject> OnStop;

		private Vector3 _lastPosition;
		private float _stillTime;
		private bool _stopped;

		private void Start()
		{
			_lastPosition = transform.position;
		}

		private void Update()
		{
			if (_stopped || Time.deltaTime <= 0f)
			{
				return;
			}

			Vector3 position = transform.position;
			float speed = Vector3.Distance(position, _lastPosition) / Time.deltaTime;
			_lastPosition = position;

			_stillTime = speed < StopSpeed ? _stillTime + Time.deltaTime : 0f;
			if (_stillTime >= StopTime)
			{
				_stopped = true;
				if (OnStop != null)
				{
					OnStop(gameObject);
				}
			}
		}
	}
}
