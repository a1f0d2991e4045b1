/*
 * Categories of store items in lowercase; undefined, value zero, marks an uninitialized category.
 */
namespace Game
{
	public enum ItemCategory
	{
		// only for initialization
		undefined,

		vehicle,
		
		upgrade,
		
		trick,
		
		speedup,
		
		mbox,
		
		socket,
		
		pvp_fuel,
		
		pve_fuel,
		
		mechanic,

		currency,

		customization,

		token,

		nickname
	}
}
