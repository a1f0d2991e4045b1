using Game;

namespace Racing.Events
{
	/// <summary>
	/// A vehicle lands a step-up jump of jumpHeight feet.
	/// </summary>
	public class OnPilotPerformStepUpLanding
	{
		public Vehicle vehicle;
		public TapZone zone;
		public float jumpHeight;
	}
}
