/*
 * Exclusion subtype carrying a list of event chain refs and one event group ref.
 */
using System.Collections.Generic;

namespace Game
{
public class UI_OverrideEventGroupState : Exclusion
{
	public List<StaticEventChainRef> OverridesStatEventChains;
	public StaticEventGroupRef OverridesStatEventGroup;
}

}
