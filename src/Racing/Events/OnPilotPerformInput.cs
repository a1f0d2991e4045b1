using Game;

namespace Racing.Events
{
	/// <summary>
	/// A pilot's tap or hold; gas is true for the gas pedal's input.
	/// </summary>
	public class OnPilotPerformInput
	{
		public Vehicle vehicle;
		public PhaseInput input;
		public TapZone zone;
		public bool gas;
	}
}
