namespace Racing.Events
{
	/// <summary>
	/// A vehicle's rear wheel grip changes.
	/// </summary>
	public class OnVehicleDummyWheelSlip
	{
		public Vehicle vehicle;
		public float slipCoef;
	}
}
