using UnityEngine;

namespace Racing
{
	/// <summary>
	/// A working copy of a transform's position and rotation, changed during VehiclePh's physics
	/// substeps and written back once at the end of the frame.
	/// </summary>
	public class DummyTransform
	{
		public Vector3 position;
		public Quaternion rotation;

		private readonly Transform _source;

		public DummyTransform(Transform source)
		{
			_source = source;
			position = source.position;
			rotation = source.rotation;
		}

		/// <summary>
		/// Setting it turns the rotation to look along the value, keeping the current up as far as
		/// it allows. A zero vector leaves the rotation as it is.
		/// </summary>
		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set
			{
				if (value.sqrMagnitude < 1e-10f)
				{
					return;
				}

				Vector3 upwards = up;
				if (Mathf.Abs(Vector3.Dot(value.normalized, upwards)) > 0.999f)
				{
					upwards = rotation * Vector3.back;
				}
				rotation = Quaternion.LookRotation(value, upwards);
			}
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		/// <summary>
		/// Moves the body's transform, or the source transform when there is no body, to the
		/// copy's pose.
		/// </summary>
		public void ApplyToRigidbody(Rigidbody body)
		{
			Transform target = body != null ? body.transform : _source;
			if (target == null)
			{
				return;
			}

			target.position = position;
			target.rotation = rotation;
		}
	}
}
