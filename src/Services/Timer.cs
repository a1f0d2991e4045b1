namespace Services
{
	/// <summary>
	/// Counts the milliseconds that PlayTime ticks into it; Check tells whether its period has passed
	/// since it was made or last Reset.
	/// </summary>
	public class Timer
	{
		readonly float periodMs;
		float elapsedMs;

		public Timer(float periodMs)
		{
			this.periodMs = periodMs;
		}

		public void Tick(int ms)
		{
			elapsedMs += ms;
		}

		public bool Check()
		{
			return elapsedMs >= periodMs;
		}

		public void Reset()
		{
			elapsedMs = 0f;
		}
	}
}
