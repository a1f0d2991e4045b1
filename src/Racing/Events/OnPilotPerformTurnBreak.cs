using Game;

namespace Racing.Events
{
	/// <summary>
	/// A vehicle brakes into a turn.
	/// </summary>
	public class OnPilotPerformTurnBreak
	{
		public Vehicle vehicle;
		public TapZone zone;
	}
}
