namespace Racing.Events
{
	/// <summary>
	/// A vehicle lands while its stunt is still running.
	/// </summary>
	public class OnVehicleAnimPerformLandingDuringStunt
	{
		public Vehicle vehicle;
	}
}
