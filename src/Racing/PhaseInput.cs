using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Phase Input enumeration
	/// </summary>
	public enum PhaseInput
	{
		/// <summary>
		/// UNDEFINED is 0 and the default. The other results are numbered explicitly from 1 to 7.
		/// </summary>
		UNDEFINED = 0,
		SUCCESS = 1,
		MISS = 2,
		MISSTAP = 3,
		MISSHOLD = 4,
		UNDERHOLD = 5,
		OVERHOLD = 6,
		RELEASE_FOR_ENDLESS = 7,
	}
}
