using UnityEngine;

namespace Racing
{
	/// <summary>
	/// The final drive: Mg is the ratio between gearbox output and rear wheel speed.
	/// </summary>
	public class Differential : MonoBehaviour
	{
		public float Mg = 1f;
	}
}
