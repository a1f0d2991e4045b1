/*
 * Abstract item that modifies trick scoring through base score, perfect kick-off bonus, minimal
 * score and final score.
 */
namespace Game
{
    public abstract class TrickBuffRef : ItemRef
    {
        public int modBaseTrickScore;
        public int modPerfectKickOffBonus;
        public float modMinimalTrickScore;
        public float modFinalTrickScore;
    }
}
