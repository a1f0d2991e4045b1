using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Race state enumeration
	/// </summary>
	public enum RaceState
	{
		/// <summary>
		/// Numbered 0 to 4 in declaration order; inserting a member shifts every later value.
		/// </summary>
		UNDEFINED,
		READYCHECK,
		COUNTINGDOWN,
		STARTED,
		FINISHED
	}
}
