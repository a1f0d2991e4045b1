/*
 * Ranks event difficulty from Easy (1) to Extreme (4); zero has no named member.
 */
namespace Game
{
	public enum Difficulty
	{
		Easy = 1,
		Challenging = 2,
		Hard = 3,
		Extreme = 4
	};
}
