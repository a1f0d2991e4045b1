namespace Racing.Events
{
	/// <summary>
	/// A pilot presses or releases the gas pedal; a new message means a press.
	/// </summary>
	public class OnPilotPerformGasControll
	{
		public enum Action { GasPedalDown, GasPedalUp }

		public Vehicle vehicle;
		public Action action = Action.GasPedalDown;
	}
}
