/*
 * A timed cooldown tied to one event chain, stored by its id.
 */
using UnityEngine;

namespace Game
{
public class DailyEventCooldown : TimeDurable
{
public string evtChain;

public StaticEventChainRef EvtChain(IReference reference)
{
	return reference.Get<StaticEventChainRef>(evtChain);
}
}
}
