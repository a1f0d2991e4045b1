/*
 * Swings this object's rotation toward randomly chosen aim points, gliding between them over
 * random durations between MinDuration and MaxDuration. Update alternates two kinds of step. In a
 * moving step the aim glides from the previous point to a new one. In the holding step that
 * follows, both ends are that same point, so the projector pauses before the next target is
 * picked.
 */
using System;
using UnityEngine;

public class ProjectorAnimator : MonoBehaviour
{
	public Vector3 TargetSphereOffset = Vector3.one;

	public float TargetSphereRadius = 4.0f;

	public float MinDuration = 1.0f;

	public float MaxDuration = 4.0f;

	private Vector3 _currentTarget;

	private Vector3 _prevTarget;

	private Vector3 _nextTarget;

	private float _currentTime;
	
	private int _currentStep;

	private Transform _ownTransform;

	private float _nextStepDuration;

	private static readonly Vector3 UP = Vector3.up;

	/// <summary>
	/// Copies the vector part of a random unit quaternion, which gives a vector whose components
	/// each lie between -1 and 1.
	/// </summary>
	private void GetRandomVector(ref Vector3 v) {
		Quaternion q = UnityEngine.Random.rotation;
		v.x = q.x;
		v.y = q.y;
		v.z = q.z;
	}

	void OnDrawGizmosSelected() {
		Gizmos.color = Color.gray;
		Gizmos.DrawWireSphere(transform.position + TargetSphereOffset, TargetSphereRadius);
	}

	void Awake() {
		_ownTransform = transform;
	}

	void Start() {
		GetRandomVector(ref _prevTarget);
		_currentTarget = _prevTarget;
		GetRandomVector (ref _nextTarget);
		_currentTime = 0.0f;
		_currentStep = 0;
		_nextStepDuration = UnityEngine.Random.Range(MinDuration, MaxDuration);

		LookToTarget();
	}

	private void LookToTarget() {
		Vector3 pos;

		// The result is used as a look direction, not as a world position: the offset plus the
		// target scaled by the radius.
		pos.x = TargetSphereOffset.x + _currentTarget.x * TargetSphereRadius;
		pos.y = TargetSphereOffset.y + _currentTarget.y * TargetSphereRadius;
		pos.z = TargetSphereOffset.z + _currentTarget.z * TargetSphereRadius;

		_ownTransform.rotation = Quaternion.LookRotation(pos, UP);
	}

	void Update () {
		_currentTime += Time.deltaTime;

		if(_currentTime > _nextStepDuration) {
			_currentTime -= _nextStepDuration;

			_nextStepDuration = UnityEngine.Random.Range(MinDuration, MaxDuration);

			_currentStep = 1 - _currentStep;

			_prevTarget = _nextTarget;

			if(_currentStep == 0) {
				GetRandomVector (ref _nextTarget);
			}
		}

		// The duration was already replaced above, so after a step change the phase is measured
		// against the new duration; a 2 s step at 1 s gives a phase of 0.5.
		float phase = _currentTime / _nextStepDuration;

		_currentTarget.x = _prevTarget.x + (_nextTarget.x - _prevTarget.x) * phase;
		_currentTarget.y = _prevTarget.y + (_nextTarget.y - _prevTarget.y) * phase;
		_currentTarget.z = _prevTarget.z + (_nextTarget.z - _prevTarget.z) * phase;

		LookToTarget();
	}

}
