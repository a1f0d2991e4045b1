namespace Racing.Events
{
	/// <summary>
	/// A crashed vehicle has come down.
	/// </summary>
	public class OnVehicleDummyCrashEnds
	{
		public Vehicle vehicle;
	}
}
