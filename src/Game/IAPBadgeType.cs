/*
 * Badge shown on an IAP offer; None, value zero, is the default.
 */
namespace Game
{
	public enum IAPBadgeType
	{
		None,
		Recommended,
		BestValue,
		MostPopular,
	}
}
