/*
 * Pairs a single box with a sale box; it has no CacheReference step of its own.
 */
namespace Game
{
    public class MysteryBoxSaleRef
    {
        public MysteryBoxRef singleBox;
        public MysteryBoxRef saleBox;
    }
}
