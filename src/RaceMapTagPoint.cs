/*
 * Draws a small red editor gizmo sphere at this object's position.
 */
using UnityEngine;

public class RaceMapTagPoint : MonoBehaviour {

	void Awake () {
	}
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(transform.position, 0.12f);
	}
	void Update () {
	
	}
}
