/*
 * Item that stands for a package of items. get_itemsPackage scans every PackageItemRef and keeps
 * those whose overridden tag equals this prize's raw packageTag, building a new list on each call.
 */
using System.Collections.Generic;
using System.Linq;

namespace Game
{
    public class PrizeRef : ItemRef
    {
        public string packageTag;

        public List<PackageItemRef> get_itemsPackage()
        {
            return reference.GetAll<PackageItemRef>().Where(pi => pi.get_packageTag() == packageTag).ToList();
        }

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);
        }
    }
}
