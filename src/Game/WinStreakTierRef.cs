/*
 * One win-streak tier covering winsFrom to winsTo, with rank and rating bonuses. Its prize is
 * looked up with Find and its AI opponent is resolved with Get, both after the base step.
 */
namespace Game
{
    public class WinStreakTierRef : EntityRef
    {
        public int wsTier;
        public float rankBonus;
        public int raitingBonus;
        public int winsFrom;
        public int winsTo;
        public string prizeId;
        public PrizeRef prize;
        public string opponentId;
        public OpponentRef opponentAI;

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
            prize = reference.Find<PrizeRef>(prizeId);
            opponentAI = reference.Get<OpponentRef>(opponentId);
        }
    }
}
