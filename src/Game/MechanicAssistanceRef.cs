/*
 * Vehicle buff with a duration type and value, a PvMode setting and a trick score boost, listed
 * under the mechanic category.
 */
namespace Game
{
    public class MechanicAssistanceRef : VehicleBuffRef
    {
        public DurationType durationType;
        public int durationValue;
        public PvMode pvMode;
        public int modTrickScoreBoost;

        public override ItemCategory GetItemCategory()
        {
            return ItemCategory.mechanic;
        }
    }
}
