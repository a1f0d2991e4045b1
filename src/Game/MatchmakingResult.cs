/*
 * Outcome of a matchmaking attempt: OK, or one of two failure reasons.
 */
namespace Game
{
	public enum MatchmakingResult
	{
		OK,
		OPPONENT_NOT_FOUND,
		INVALID_OPPONENT_STATE
	}
}
