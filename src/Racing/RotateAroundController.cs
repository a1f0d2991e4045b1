using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Turns a transform around a point and axis by an angle, spread evenly over a duration, one
	/// step per Update.
	/// </summary>
	public class RotateAroundController
	{
		private readonly Transform _target;
		private readonly Vector3 _point;
		private readonly Vector3 _axis;
		private readonly float _angle;
		private readonly float _duration;
		private float _elapsed;

		public RotateAroundController(Transform target, Vector3 point, Vector3 axis, float angle, float duration)
		{
			_target = target;
			_point = point;
			_axis = axis;
			_angle = angle;
			_duration = duration;
		}

		public bool IsActive()
		{
			return _target != null && _elapsed < _duration;
		}

		public void Update()
		{
			if (!IsActive())
			{
				return;
			}

			float dt = Mathf.Min(Time.deltaTime, _duration - _elapsed);
			_elapsed += dt;
			float step = _duration > 0f ? _angle * dt / _duration : _angle;

			Quaternion turn = Quaternion.AngleAxis(step, _axis);
			_target.position = _point + turn * (_target.position - _point);
			_target.rotation = turn * _target.rotation;
		}
	}
}
