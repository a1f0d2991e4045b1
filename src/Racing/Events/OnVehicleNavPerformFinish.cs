namespace Racing.Events
{
	/// <summary>
	/// A vehicle passes the finish node on its last lap.
	/// </summary>
	public class OnVehicleNavPerformFinish
	{
		public Vehicle vehicle;
	}
}
