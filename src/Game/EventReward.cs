/*
 * Holds SC, HC and XP amounts returned by IPlayInfo.GetEventReward for a result.
 */
namespace Game
{
	public struct EventReward
	{
		public int SC;
		public int HC;
		public int XP;
	}
}
