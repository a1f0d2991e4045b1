namespace Game
{
	public enum StuntCrashReason
	{
		/// <summary>
		/// UNDEFINED means no crash, not an unknown crash.
		/// </summary>
		UNDEFINED, 		// no crash
		NO_INPUT,		// input not done at all, only trick is performed
		LATE_INPUT		// input has ben done and
						// flight duration is exceeded.
						// e.g. groundTime has elepsed
	}
}
