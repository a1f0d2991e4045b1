namespace Racing.Events
{
	/// <summary>
	/// A vehicle is out of the race.
	/// </summary>
	public class OnPilotDisqualified
	{
		public Vehicle vehicle;
	}
}
