/*
 * Selects PvE or PvP, as in IPlayInfo's mechanic assistance lookups.
 */
namespace Game
{
	public enum PvMode
	{
		PvE,
		PvP
	}
}
