/*
 * Exclusion subtype carrying a single GUIManager.GUIScreenType value.
 */
namespace Game
{
public class UI_ForceDailyBonusPlacement : Exclusion
{
	public GUIManager.GUIScreenType screen;
}

}
