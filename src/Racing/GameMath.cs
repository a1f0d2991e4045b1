using UnityEngine;

namespace Racing
{
	/// <summary>
	/// Constants for the race's math.
	/// </summary>
	public static class GameMath
	{
		public const float DEG2RAD = Mathf.PI / 180f;
	}
}
