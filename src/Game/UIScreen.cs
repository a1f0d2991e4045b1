/*
 * Screens named for UI handling; MAIN_SCREEN, declared first, is the zero default.
 */
namespace Game
{
	public enum UIScreen
	{
		MAIN_SCREEN,
		GARAGE,
		UPGRADES,
		GLOBAL_MAP,
		LOCAL_MAP,
		TRICKS,
		STORE_SCROLLER,
	}
}
