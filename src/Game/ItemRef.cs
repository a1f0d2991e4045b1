/*
 * Abstract base for items, holding a localized name and description, granted XP, rarity and an
 * icon, with a category that subclasses override.
 */
namespace Game
{
    public abstract class ItemRef : PricedRef
    {
        /// <summary>
        /// Virtual so that subclasses such as CurrencyItemRef can build the name another way.
        /// </summary>
        public virtual string name
        {
            get { return ResolveString(nameId); }
            private set { }
        }

        public string description
        {
            get { return ResolveString(descriptionId); }
            private set { }
        }

        public string nameId;
        public string descriptionId;
        public int grantXp;
        public ItemRarity rarity;
        public string icon;

        public int get_grantXp()
        {
            // Returns an override stored under grantXp when one exists, otherwise the field.
            return (int)GetOverrideOrDefault("grantXp", grantXp);
        }


        public virtual ItemCategory GetItemCategory()
        {
            return ItemCategory.undefined;
        }
    }
}
