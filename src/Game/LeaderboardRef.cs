/*
 * Leaderboard definition whose prize bands are authored as fifteen flat triples of start, end and
 * prize id. CacheReference folds them into the prizes list of PrizeTier values in tier order, t1
 * to t15. It resolves each prize id and skips tiers that have none.
 */
using System.Linq;
using System.Collections.Generic;

namespace Game
{
    public class LeaderboardRef : EntityRef
    {
        /// <summary>
        /// This is a value type, so reading prizes[i] yields a copy; to change a band, replace the
        /// list element.
        /// </summary>
        public struct PrizeTier
        {
            public int from;
            public int to;
            public PrizeRef prize;
        }

        public TimeScope timeScope;
        /// <summary>
        /// Null until CacheReference runs.
        /// </summary>
        public List<PrizeTier> prizes;

        public int t1_start;
        public int t1_end;
        public string t1_prizeId;
        public int t2_start;
        public int t2_end;
        public string t2_prizeId;
        public int t3_start;
        public int t3_end;
        public string t3_prizeId;
        public int t4_start;
        public int t4_end;
        public string t4_prizeId;
        public int t5_start;
        public int t5_end;
        public string t5_prizeId;
        public int t6_start;
        public int t6_end;
        public string t6_prizeId;
        public int t7_start;
        public int t7_end;
        public string t7_prizeId;
        public int t8_start;
        public int t8_end;
        public string t8_prizeId;
        public int t9_start;
        public int t9_end;
        public string t9_prizeId;
        public int t10_start;
        public int t10_end;
        public string t10_prizeId;
        public int t11_start;
        public int t11_end;
        public string t11_prizeId;
        public int t12_start;
        public int t12_end;
        public string t12_prizeId;
        public int t13_start;
        public int t13_end;
        public string t13_prizeId;
        public int t14_start;
        public int t14_end;
        public string t14_prizeId;
        public int t15_start;
        public int t15_end;
        public string t15_prizeId;
        /// <summary>
        /// Adding a sixteenth tier needs new fields here and another AddPrize call below; no other
        /// code in this class reads the flat fields.
        /// </summary>
        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);

            // A new list is created on every call, so caching twice does not duplicate bands;
            // AddPrize relies on this list already existing.
            prizes = new List<PrizeTier>();
            AddPrize(t1_start, t1_end, t1_prizeId, reference);
            AddPrize(t2_start, t2_end, t2_prizeId, reference);
            AddPrize(t3_start, t3_end, t3_prizeId, reference);
            AddPrize(t4_start, t4_end, t4_prizeId, reference);
            AddPrize(t5_start, t5_end, t5_prizeId, reference);
            AddPrize(t6_start, t6_end, t6_prizeId, reference);
            AddPrize(t7_start, t7_end, t7_prizeId, reference);
            AddPrize(t8_start, t8_end, t8_prizeId, reference);
            AddPrize(t9_start, t9_end, t9_prizeId, reference);
            AddPrize(t10_start, t10_end, t10_prizeId, reference);
            AddPrize(t11_start, t11_end, t11_prizeId, reference);
            AddPrize(t12_start, t12_end, t12_prizeId, reference);
            AddPrize(t13_start, t13_end, t13_prizeId, reference);
            AddPrize(t14_start, t14_end, t14_prizeId, reference);
            AddPrize(t15_start, t15_end, t15_prizeId, reference);
        }

        private void AddPrize(int from, int to, string prize, IReference reference)
        {
            // A null or empty id drops only that tier: with ids on t1, t2 and t5, prizes holds
            // three bands and t5 comes third. Start and end are copied without checks, so
            // overlapping or reversed ranges pass through.
            if (!string.IsNullOrEmpty(prize))
            {
                prizes.Add(new PrizeTier { from = from, to = to, prize = reference.Get<PrizeRef>(prize) });
            }
        }
    }
}
