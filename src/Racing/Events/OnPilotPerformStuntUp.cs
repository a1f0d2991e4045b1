using Game;

namespace Racing.Events
{
	/// <summary>
	/// A vehicle takes off into a stunt with the given trick.
	/// </summary>
	public class OnPilotPerformStuntUp
	{
		public Vehicle vehicle;
		public TapZone zone;
		public TrickRef trick;
		public TrickGradeRef trickGrade;
		public int trickScoring;
	}
}
