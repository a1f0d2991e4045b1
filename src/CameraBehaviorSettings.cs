/*
 * Holds the authored settings for one camera behavior: either an animated sequence of timed camera
 * and target path points, or following a bike through offsets relative to named transforms. Path
 * points and follow offsets are stored as local values and converted to world space through a
 * parent or follow transform once one is set, so RefreshPointsParentTransform and
 * UpdatePreviewTransforms must run before world positions are meaningful. Awake binds the follow
 * parameters to this object, binds every path point to this transform, and fills unset high-speed
 * blend times from the normal ones. Editing helpers rescale timings, rebuild target-path timing
 * from distance, and track the selected point.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraBehaviorSettings : MonoBehaviour
{
	/// <summary>
	/// Sentinel meaning a high-speed blend time was not set; Awake detects it by exact equality and
	/// replaces it with the matching normal blend time.
	/// </summary>
	public const float undefinedBlendTime = -987.654f;

	public enum BehaviorType
	{
		AnimatedSequence,
		FollowBike,
		LookAtBikeAtPath
	}

	public enum MovementType
	{
		Bezier,
		Linear,
		Teleport
	}

	[System.Serializable]
	public class FollowParams
	{
		private GameObject _followGameObject;
		private Transform _followPosTransform;
		private Transform _followTargetTransform;

		public float fov = 70.0f;

		/// <summary>
		/// An empty name makes the follow object's own transform the position reference.
		/// </summary>
		public string posTransformName = string.Empty;
		public Vector3 posOffset = new Vector3(-5.0f, 0, 0);

		/// <summary>
		/// Name searched for under the follow object to anchor the look target; if the search finds
		/// nothing, the follow object's transform is used instead.
		/// </summary>
		public string targetTransformName = "Bip01";
		public Vector3 targetOffset = Vector3.zero;

		public Transform followPosTransform
		{
			get
			{
				return _followPosTransform;
			}

			set
			{
				_followPosTransform = value;
			}
		}

		public Transform followTargetTransform
		{
			get
			{
				return _followTargetTransform;
			}

			set
			{
				_followTargetTransform = value;
			}
		}


		public GameObject followGameObject
		{
			get
			{
				return _followGameObject;
			}

			set
			{
				// Only a different object triggers a new lookup of the named transforms, so
				// assigning the same object again keeps the current references.
				if( value != _followGameObject )
				{
					_followGameObject = value;

					UpdatePreviewTransforms();
				}
			}
		}

		public Vector3 camPos
		{
			get
			{
				// Without a resolved transform the offset is used directly as a world position;
				// with one, it is local to that transform and moves with it.
				if( _followPosTransform == null )
				{
					return posOffset;
				}
				else
				{
					return _followPosTransform.TransformPoint(posOffset);
				}
			}

			set
			{
				if( _followPosTransform == null )
				{
					posOffset = value;
				}
				else
				{
					// Converts the world position back into the transform's local space, so the
					// stored offset keeps the camera in place relative to the followed object.
					posOffset = _followPosTransform.InverseTransformPoint(value);
				}
			}
		}

		public Vector3 camTarget
		{
			get
			{
				if( _followTargetTransform == null )
				{
					return targetOffset;
				}
				else
				{
					return _followTargetTransform.TransformPoint(targetOffset);
				}
			}

			set
			{
				if( _followTargetTransform == null )
				{
					targetOffset = value;
				}
				else
				{
					targetOffset = _followTargetTransform.InverseTransformPoint(value);
				}
			}
		}

		/// <summary>
		/// Both references are reset first, so a null follow object leaves the offsets acting as
		/// world coordinates. A named transform that FindTransform cannot find falls back to the
		/// follow object's own transform.
		/// </summary>
		public void UpdatePreviewTransforms()
		{
			_followPosTransform = null;
			_followTargetTransform = null;

			if( _followGameObject != null )
			{
				if( string.IsNullOrEmpty(posTransformName) )
				{
					_followPosTransform = _followGameObject.transform;
				}
				else
				{
					_followPosTransform = UnityUtils.FindTransform(_followGameObject.transform, posTransformName);
					_followPosTransform = _followPosTransform != null ? _followPosTransform : _followGameObject.transform;
				}

				if( string.IsNullOrEmpty(targetTransformName) )
				{
					_followTargetTransform = _followGameObject.transform;
				}
				else
				{
					_followTargetTransform = UnityUtils.FindTransform(_followGameObject.transform, targetTransformName);
					_followTargetTransform = _followTargetTransform != null ? _followTargetTransform : _followGameObject.transform;
				}
			}
		}
	}

	[System.Serializable]
	public class PathPoint
	{
		private Transform _parentTransform;
		private Transform _bindTransform;

		/// <summary>
		/// Time of this point within the sequence; GetSequenceTime reads the last point's time as
		/// the path's length.
		/// </summary>
		public float time;

		public MovementType movementType = MovementType.Linear;

		public Vector3 localPoint = Vector3.zero;
		public Vector3 localLever = Vector3.zero;

		/// <summary>
		/// The copy gets no parent transform, so its point and lever read as raw local values until
		/// a parent is assigned.
		/// </summary>
		public PathPoint Clone() { return new PathPoint(){ movementType = movementType, time = time, localLever = localLever, localPoint = localPoint }; }
		
		public PathPoint AddTime(float t) { time += t; return this; }
		
		/// <summary>
		/// Moves only the point, in world space when a parent is set; the lever stays where it was.
		/// </summary>
		public PathPoint AddPos(Vector3 addPos) { point += addPos; return this; }

		public Vector3 mirrorLever
		{
			get
			{
				// Reflects the lever through the point to get the handle on the opposite side:
				// point (1,0,0) with lever (2,0,0) gives (0,0,0).
				return point - (lever - point);
			}
		}
		

		public Transform parentTransform
		{
			get
			{
				return _parentTransform;
			}

			set
			{
				_parentTransform = value;
			}
		}

		public Vector3 point
		{
			get
			{
				if( _parentTransform == null )
				{
					return localPoint;
				}
				else
				{
					return _parentTransform.TransformPoint(localPoint);
				}
			}

			set
			{
				if( _parentTransform == null )
				{
					localPoint = value;
				}
				else
				{
					localPoint = _parentTransform.InverseTransformPoint(value);
				}
			}
		}

		public Vector3 lever
		{
			get
			{
				if( _parentTransform == null )
				{
					return localLever;
				}
				else
				{
					return _parentTransform.TransformPoint(localLever);
				}
			}

			set
			{
				if( _parentTransform == null )
				{
					localLever = value;
				}
				else
				{
					localLever = _parentTransform.InverseTransformPoint(value);
				}
			}
		}

		public void LocalParentTransformToPoints()
		{
		}
	}

	public BehaviorType behaviorType = BehaviorType.AnimatedSequence;
	/// <summary>
	/// GetSequenceTime takes only the last entry of each list as its end time, so the lists are
	/// read as ordered by time.
	/// </summary>
	public List<CameraBehaviorSettings.PathPoint> cameraPath;
	public List<CameraBehaviorSettings.PathPoint> targetPath;

	public bool normalizeBlend = true;
	public bool ignorePrevBlendout = false;
	public float blendInTime = 0.0f;
	public float blendOutTime = 0.0f;
	public AnimationCurve fovCurve = new AnimationCurve(
		new Keyframe[] { new Keyframe(0, 50.0f), new Keyframe(1, 50.0f) });
	public AnimationCurve fadeCurve = new AnimationCurve(
		new Keyframe[] { new Keyframe(0, 0.0f), new Keyframe(1.0f, 0.0f) });
	public Color baseFadeColor = Color.white;

	public FollowParams followParams;
	public float followCamMaxSpeed = 30.0f;
	/// <summary>
	/// Left at the sentinel, these are copied from blendInTime and blendOutTime in Awake.
	/// </summary>
	public float hiSpeedBlendInTime = undefinedBlendTime;
	public float hiSpeedBlendOutTime = undefinedBlendTime;
	public FollowParams followParamsHiSpeed;
	public float durationScaleBySpeedMin = 1.0f;
	public float durationScaleBySpeedMax = 1.0f;

	public AnimationCurve shakeCurveX = new AnimationCurve(
		new Keyframe[] { new Keyframe(0, 0.0f), new Keyframe(1, 0.0f) });
	public AnimationCurve shakeCurveY = new AnimationCurve(
		new Keyframe[] { new Keyframe(0, 0.0f), new Keyframe(1, 0.0f) });

	public bool interruptibleBehavior = false;
	public float interruptFadeTime = 0.0f;
	public bool breakOnSequenceEnd = true;

	public bool hideHud = false;
	private float _scaleParam = 1.0f;

	public float scaleParam
	{
		get { return _scaleParam; }
		// Clamped to (0, 100]: zero or negative becomes 0.01 and anything above 100 becomes 100,
		// so ApplyScaleParam never collapses every time to zero.
		set
		{
			_scaleParam = value;
			if (_scaleParam <= 0)
				_scaleParam = 0.01f;
			else if (_scaleParam > 100)
				_scaleParam = 100.0f;
		}
	}

	private float _testTime;
	public float testTime
	{
		get { return _testTime; }
		set { _testTime = value; }
	}

	private PathPoint _selectedPoint;
	public PathPoint selectedPoint
	{
		get
		{
			return _selectedPoint;
		}

		// Accepts only a point that is in one of the two paths, checking the camera path first.
		// Any other value, including null, clears the selection and leaves targetPointSelected as
		// it was.
		set
		{
			_selectedPoint = null;
			if( cameraPath != null && cameraPath.Contains(value) )
			{
				_selectedPoint = value;
				_targetPointSelected = false;
			}
			else if( targetPath != null && targetPath.Contains(value) )
			{
				_selectedPoint = value;
				_targetPointSelected = true;
			}
		}
	}

	/// <summary>
	/// Records which list the current selection came from; it starts true.
	/// </summary>
	private bool _targetPointSelected = true;
	public bool targetPointSelected
	{
		get
		{
			return _targetPointSelected;
		}
	}

	/// <summary>
	/// Each point gets this object's transform as parent, so its local coordinates follow this
	/// object when read as world positions.
	/// </summary>
	public void RefreshPointsParentTransform()
	{
		var parent_transform = transform;

		if (cameraPath != null)
		{
			foreach (var p in cameraPath)
			{
				p.parentTransform = parent_transform;
			}
		}

		if( targetPath != null )
		{
			foreach (var p in targetPath)
			{
				p.parentTransform = parent_transform;
			}
		}
	}

	/// <summary>
	/// Returns the later of the two paths' final point times, or 0 when both lists are null or
	/// empty; a camera path ending at 3 and a target path ending at 4.5 give 4.5.
	/// </summary>
	public float GetSequenceTime()
	{
		float cam_path_time = 0.0f;
		float target_path_time = 0.0f;

		if( cameraPath != null && cameraPath.Count > 0 )
		{
			cam_path_time = cameraPath[cameraPath.Count - 1].time;
		}


		if( targetPath != null && targetPath.Count > 0 )
		{
			target_path_time = targetPath[targetPath.Count - 1].time;
		}

		return Mathf.Max(cam_path_time, target_path_time);
	}

	/// <summary>
	/// Makes every target segment linear and times each point by arc length normalized to 0..1:
	/// points at (0,0,0), (3,0,0), (3,4,0) get times 0, 3/7 and 1. If all points coincide, the
	/// length stays 0 and every time is left at 0.
	/// </summary>
	public void ConvertCameraTargetPathToBikePath()
	{
		if( targetPath == null || targetPath.Count == 0 )
		{
			return;
		}

		targetPath[0].movementType = MovementType.Linear;
		targetPath[0].time = 0;

		float lineLen = 0;
		for( int i = 1; i < targetPath.Count; i++ )
		{
			targetPath[i].movementType = MovementType.Linear;
			lineLen += (targetPath[i].point - targetPath[i - 1].point).magnitude;
			targetPath[i].time = lineLen;
		}

		if( lineLen > 0 )
		{	
			for( int i = 1; i < targetPath.Count; i++ )
			{
				targetPath[i].time /= lineLen;
			}
		}
	}

	/// <summary>
	/// For a follow behavior still bound to this object, as Awake leaves it, retargets the follow
	/// parameters to the root object of a Racing.Vehicle found in the scene, if there is one.
	/// </summary>
	public void UpdateOnSelect()
	{
		if( behaviorType == BehaviorType.FollowBike )
		{
			if( followParams.followGameObject == gameObject )
			{
				var racing_vehicle = GameObject.FindObjectOfType(typeof(Racing.Vehicle)) as Racing.Vehicle;
				if( racing_vehicle!= null )
				{
					followParams.followGameObject = racing_vehicle.transform.root.gameObject;
				}
			}
		}
	}

	/// <summary>
	/// Bakes the pending scale into every path time and into the keyframe times of the fov, fade
	/// and shake curves, so a scale of 2 moves a key at 0.5 to 1.0. Keys are copied, edited and
	/// assigned back because AnimationCurve.keys returns a copy. The scale is reset to 1 afterwards
	/// so it is never applied twice.
	/// </summary>
	public void ApplyScaleParam()
	{
		if (_scaleParam != 1.0f)
		{
			if (cameraPath != null)
			{
				foreach(var cameraPoint in cameraPath)
				{
					cameraPoint.time *= _scaleParam;
				}
			}

			if (targetPath != null)
			{
				foreach (var targetPoint in targetPath)
				{
					targetPoint.time *= _scaleParam;
				}
			}

			{
				Keyframe[] keys = fovCurve.keys;
				for (int i = 0; i < keys.Length; i++)
				{
					keys[i].time *= _scaleParam;
				}
				fovCurve.keys = keys;
			}

			{
				Keyframe[] keys = fadeCurve.keys;
				for (int i = 0; i < keys.Length; i++)
				{
					keys[i].time *= _scaleParam;
				}
				fadeCurve.keys = keys;
			}
			
			{
				Keyframe[] keys = shakeCurveX.keys;
				for (int i = 0; i < keys.Length; i++)
				{
					keys[i].time *= _scaleParam;
				}
				shakeCurveX.keys = keys;
			}
			
			{
				Keyframe[] keys = shakeCurveY.keys;
				for (int i = 0; i < keys.Length; i++)
				{
					keys[i].time *= _scaleParam;
				}
				shakeCurveY.keys = keys;
			}
		}

		_scaleParam = 1.0f;
	}

	/// <summary>
	/// Binds followParams to this object first; UpdateOnSelect later recognizes this binding and
	/// swaps in a vehicle.
	/// </summary>
	void Awake()
	{
		followParams.followGameObject = gameObject;
		RefreshPointsParentTransform();

		if (hiSpeedBlendInTime == undefinedBlendTime)
		{
			hiSpeedBlendInTime = blendInTime;
		}

		if (hiSpeedBlendOutTime == undefinedBlendTime)
		{
			hiSpeedBlendOutTime = blendOutTime;
		}
	}
}
