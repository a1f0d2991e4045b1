/*
 * Exclusion subtype carrying a single int Rating, zero by default.
 */
namespace Game
{
public class UI_OverrideOpponentBikeRating : Exclusion
{
	public int Rating;
}

}
