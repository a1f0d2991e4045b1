/*
 * Sways the object back and forth along its own right axis around the local position captured in
 * Awake.
 */
using UnityEngine;

public class EmphasizeArrow : MonoBehaviour
{
	const float MOVE_SPEED = 300;
	const float MOVE_AMPLITUDE = 30;
	Transform _ownTransform;
	
	Vector3 _defPosition = Vector3.zero;
	
	void Awake()
	{
		_ownTransform = transform;
		_defPosition = _ownTransform.localPosition;
	}
	
	void Update()
	{
		// Uses unscaled real time, so it keeps moving when time is paused; one cycle takes about
		// 1.26 s and the offset ranges over ±30.
		var diff = -Mathf.Cos(Time.realtimeSinceStartup*5) * MOVE_AMPLITUDE;
		_ownTransform.localPosition = _defPosition + _ownTransform.right*diff;
		
	}
	
}
