/*
 * Per-tier bonuses to PvP rank change on a win and on a loss; each is read through a get_ accessor
 * that prefers an override keyed by the field name.
 */
namespace Game
{
    public class TierSetupRef : EntityRef
    {
        public int get_pvpRankPerWinBonus()
        {
            return (int)GetOverrideOrDefault("pvpRankPerWinBonus", pvpRankPerWinBonus);
        }

        public int get_pvpRankPerLoseBonus()
        {
            return (int)GetOverrideOrDefault("pvpRankPerLoseBonus", pvpRankPerLoseBonus);
        }

        public int pvpRankPerWinBonus;
        public int pvpRankPerLoseBonus;
    }
}
