using Game;

namespace Racing.Events
{
	/// <summary>
	/// A vehicle lands a jump.
	/// </summary>
	public class OnPilotPerformJumpLanding
	{
		public Vehicle vehicle;
		public TapZone zone;
		public JumpType type;
	}
}
