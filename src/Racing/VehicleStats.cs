using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Added to every racing vehicle by RaceSupervisor. Nothing in the race reads from it.
	/// </summary>
	public class VehicleStats : MonoBehaviour
	{
	}
}
