namespace Racing.Events
{
	/// <summary>
	/// The arbiter releases one vehicle at the end of its countdown.
	/// </summary>
	public class OnArbiterClaimStartForVehicle
	{
		public Vehicle vehicle;
	}
}
