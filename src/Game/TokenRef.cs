/*
 * Marks an item as a token; it adds no data and only reports the token item category.
 */
namespace Game
{
    public class TokenRef : ItemRef
    {
        /** METHODS **/

        public override ItemCategory GetItemCategory()
        {
            return ItemCategory.token;
        }
    }
}
