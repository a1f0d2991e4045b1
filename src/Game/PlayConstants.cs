/*
 * Shared game constants: the highest tier number and the leaderboard ids for the XP and RP scores.
 */
namespace Game
{
    public class PlayConstants
    {        
        public const int MaxTier = 5;
        
        // Leaderboards
        public const string GCXPLeaderboardId = "STUNTRACING_XP_SCORE";
        public const string GCRPLeaderboardId = "STUNTRACING_RP_SCORE";
    }
}
