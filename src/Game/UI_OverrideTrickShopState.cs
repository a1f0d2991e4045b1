/*
 * Exclusion subtype naming the trick that should be selected by default.
 */
namespace Game
{
public class UI_OverrideTrickShopState : Exclusion
{
	public TrickRef trickToBeSelectedByDefault;
}

}
