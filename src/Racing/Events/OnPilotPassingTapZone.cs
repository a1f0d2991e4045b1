using Game;

namespace Racing.Events
{
	/// <summary>
	/// A vehicle enters a tap zone of its phase.
	/// </summary>
	public class OnPilotPassingTapZone
	{
		public Vehicle vehicle;
		public TapZone zone;
	}
}
