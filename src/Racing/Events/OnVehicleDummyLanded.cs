namespace Racing.Events
{
	/// <summary>
	/// A vehicle touches the ground after a jump.
	/// </summary>
	public class OnVehicleDummyLanded
	{
		public Vehicle vehicle;
	}
}
