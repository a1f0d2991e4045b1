using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Marks the vehicle the player drives.
	/// </summary>
	public class Player : MonoBehaviour
	{
	}
}
