using Game;

namespace Racing.Events
{
	/// <summary>
	/// A vehicle starts to crash.
	/// </summary>
	public class OnVehicleDummyCrashBegins
	{
		public Vehicle vehicle;
		public StuntCrashReason crashReason;
	}
}
