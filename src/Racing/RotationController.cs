using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Turns a transform from its local rotation to the given local euler angles over a duration,
	/// one step per Update. Used for the random tumble of a crash.
	/// </summary>
	public class RotationController
	{
		private Transform _target;
		private Quaternion _from;
		private Quaternion _to;
		private float _duration;
		private float _elapsed;
		private bool _active;

		public void Init(Transform target, Vector3 endEulerAngles, float duration)
		{
			_target = target;
			_from = target.localRotation;
			_to = Quaternion.Euler(endEulerAngles);
			_duration = duration;
			_elapsed = 0f;
			_active = target != null;
		}

		public bool IsActive()
		{
			return _active;
		}

		public void Update()
		{
			if (!_active)
			{
				return;
			}

			if (_target == null)
			{
				_active = false;
				return;
			}

			_elapsed += Time.deltaTime;
			float t = _duration > 0f ? Mathf.Clamp01(_elapsed / _duration) : 1f;
			_target.localRotation = Quaternion.Slerp(_from, _to, t);
			if (t >= 1f)
			{
				_active = false;
			}
		}
	}
}
