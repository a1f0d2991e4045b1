/*
 * Energy item: any positive pvpEnergy makes it pvp_fuel; otherwise it is pve_fuel, even when
 * pveEnergy is zero.
 */
namespace Game
{
    public class ResourceItemRef : ItemRef
    {
        public int pveEnergy;
        public int pvpEnergy;

        public override ItemCategory GetItemCategory()
        {
            return pvpEnergy > 0 ? ItemCategory.pvp_fuel : ItemCategory.pve_fuel;
        }
    }
}
