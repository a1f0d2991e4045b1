/*
 * Exclusion subtype carrying a single StaticEventGroupRef, null until set.
 */
namespace Game
{
public class UI_ShortcutToLocalMap : Exclusion
{
	public StaticEventGroupRef eventGroup;
}
}
