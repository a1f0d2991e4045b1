/*
 * Component holding a single colour that can be edited in the Unity inspector.
 */
using UnityEngine;

public class GizmosColor : MonoBehaviour {
	public Color color;
}
