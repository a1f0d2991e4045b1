/*
 * Time scopes Hour, Day, Week, Month and Season, in that declared order.
 */
namespace Game
{
	public enum TimeScope
	{
		Hour,
		Day,
		Week,
		Month,
		Season
	}
}
