/*
 * Prize in the mbox category with a key count initialized to 1, a discount target, a number of
 * free boxes and an origin.
 */
namespace Game
{
    public class MysteryBoxRef : PrizeRef
    {
        public int keysCount = 1;
        public string discountFor;
        public int freeBoxes;
        public string origin;

        public override ItemCategory GetItemCategory()
        {
            return ItemCategory.mbox;
        }
    }
}
