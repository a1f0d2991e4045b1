/*
 * Offer that adds a races-played count and a tier-playing value.
 */
namespace Game
{
    public class TierUnlockOfferRef : OfferRef
    {
        public int racesPlayed;
        public int tierPlaying;
    }
}
