namespace Game
{
	public enum TapZone
	{
		/// <summary>
		/// UNDEFINED covers taps outside every named zone.
		/// </summary>
		UNDEFINED, // means late or early
		EARLY, // time flight while in this zone results in crash
		NORMAL1, // baby zone
		NORMAL2, // basic initial zone
		NORMAL3, // wingnut smaller NORMAL2 window (e.g. not that forgiven)
		PERFECT, // mini-perfect zone 
		LATE // glory zone without extra SC bonus, but SC will not be lost,
		// trick is considered fulfilled if flighttime has not elapsed.
	}
}
