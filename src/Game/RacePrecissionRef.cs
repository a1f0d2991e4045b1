/*
 * Holds five timing-zone ratios and sums them; ratios of 1, 2, 4, 2 and 1 give a GetSum of 10.
 */
namespace Game
{
    public class RacePrecissionRef : EntityRef
    {
        public float earlyRatio;
        public float normal1Ratio;
        public float perfectRatio;
        public float normal2Ratio;
        public float lateRatio;

        public float GetSum()
        {
            return earlyRatio + normal1Ratio + perfectRatio + normal2Ratio + lateRatio;
        }
    }
}
