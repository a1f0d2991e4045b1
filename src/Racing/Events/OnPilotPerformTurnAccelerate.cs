using Game;

namespace Racing.Events
{
	/// <summary>
	/// A vehicle accelerates out of a turn.
	/// </summary>
	public class OnPilotPerformTurnAccelerate
	{
		public Vehicle vehicle;
		public TapZone zone;
	}
}
