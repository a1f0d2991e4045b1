using UnityEngine;

namespace Racing
{
	/// <summary>
	/// The race effects of a vehicle base. VehicleBuilder strips it from vehicles built for the
	/// shop and the results screens; nothing in the race calls it.
	/// </summary>
	public class VehicleViewFX : MonoBehaviour
	{
	}
}
