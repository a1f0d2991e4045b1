/*
 * Holds SC, HC and XP amounts, the same fields as EventReward.
 */
namespace Game
{
	public struct Reward
	{
		public int SC;
		public int HC;
		public int XP;
	}
}
