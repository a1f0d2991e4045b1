/*
 * Two season grant cases, TokensEnough (zero, the default) and SeasonEnd.
 */
namespace Game
{
	public enum SeasonGrant
	{
		TokensEnough,
		SeasonEnd
	}
}
