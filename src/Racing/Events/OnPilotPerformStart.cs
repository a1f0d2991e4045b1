using Game;

namespace Racing.Events
{
	/// <summary>
	/// A vehicle starts; automaticStart is true when no tap came in time.
	/// </summary>
	public class OnPilotPerformStart
	{
		public Vehicle vehicle;
		public TapZone zone;
		public bool automaticStart;
	}
}
