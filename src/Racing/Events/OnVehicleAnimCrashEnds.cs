namespace Racing.Events
{
	/// <summary>
	/// A vehicle's crash animation is over.
	/// </summary>
	public class OnVehicleAnimCrashEnds
	{
		public Vehicle vehicle;
	}
}
