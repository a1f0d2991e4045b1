/*
 * Rarity grades from Common to UltraRare; Undefined, value zero, is the default.
 */
namespace Game
{
	public enum ItemRarity
	{
		Undefined,
		Common,
		Uncommon,
		Rare,
		UltraRare
	};	
}
