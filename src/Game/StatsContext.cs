namespace Game
{
	public enum StatsContext
	{
		// Stats for showcase in store ( probably won't consider tricks).
		UI,
		
		// Probably will consider tricks.
		// Will use Slot2 playstate as well.
		// Will lower stats if KERS dynamics are applied.
		PvE,
		
		// Same as PvE with some additional modifiers applied.
		PvP
	}
}
