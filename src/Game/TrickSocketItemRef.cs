/*
 * Trick buff in the socket category, which it shares with VehicleSocketItemRef.
 */
namespace Game
{
    public class TrickSocketItemRef : TrickBuffRef
    {
        public override ItemCategory GetItemCategory()
        {
            return ItemCategory.socket;
        }
    }
}
