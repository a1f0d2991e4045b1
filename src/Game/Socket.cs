namespace Game
{

	//--------------------------------------------
	// Sockets are most likely should go into strict
	// numeric order. Highest index is most desirable.
	//--------------------------------------------
	public enum Socket
	{
		Slot1,

		Slot2
	}
}
