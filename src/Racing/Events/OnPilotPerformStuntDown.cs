using Game;

namespace Racing.Events
{
	/// <summary>
	/// A vehicle ends its stunt.
	/// </summary>
	public class OnPilotPerformStuntDown
	{
		public Vehicle vehicle;
		public TapZone zone;
	}
}
