using Game;

namespace Racing.Events
{
	/// <summary>
	/// A vehicle's crash is over.
	/// </summary>
	public class OnPilotPerformCrash
	{
		public Vehicle vehicle;
		public StuntCrashReason crashReason;
	}
}
