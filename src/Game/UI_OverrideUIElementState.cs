/*
 * Exclusion subtype pairing a UIElement with a UIElementState value.
 */
namespace Game
{
public class UI_OverrideUIElementState : Exclusion
{
	public UIElement element;
	public UIElementState state;
}

}
