/*
 * Empty MonoBehaviour in the Racing namespace, with no fields or methods.
 */
using UnityEngine;


namespace Racing
{
	public class RaceCamera : MonoBehaviour
	{


	}
}
