/*
 * Vehicle buff in the socket category; the category alone does not tell it apart from
 * TrickSocketItemRef.
 */
namespace Game
{
    public class VehicleSocketItemRef : VehicleBuffRef
    {
        public override ItemCategory GetItemCategory()
        {
            return ItemCategory.socket;
        }
    }
}
