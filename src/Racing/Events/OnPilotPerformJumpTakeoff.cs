using Game;

namespace Racing.Events
{
	/// <summary>
	/// A vehicle takes off for a jump.
	/// </summary>
	public class OnPilotPerformJumpTakeoff
	{
		public Vehicle vehicle;
		public TapZone zone;
		public JumpType type;
	}
}
