namespace Game
{
	public enum TrickSlot
	{
		/// <summary>
		/// Slot3 is the one that can be locked, see IsTrickSlotLocked.
		/// </summary>
		Slot1,

		Slot2,
		
		// unlockable at rank 50 ( for V 0.1 )
		Slot3
	}
	
}
