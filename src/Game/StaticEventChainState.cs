/*
 * Records progress through a static event chain: which events are done and the soft-currency
 * totals of the last and the current run. The transferable form holds the chain and each completed
 * event as id strings, and Deploy resolves them back through IReference.
 */
using Game;
using System.Collections.Generic;
using System.Linq;

namespace Game {
public class StaticEventChainState : EntityState {
    
    /* Core data */
    public List<StaticEventRef> eventsCompleted = new List<StaticEventRef>();
    public StaticEventChainRef eventChain;
    public float totalEarnedLastRun_SC;
    public float totalEarnedThisRun_SC;
}

/* State (transferable) */
public class StaticEventChainStateTransferable : EntityState {
    
    /* Core data */
    public List<string> eventsCompleted = new List<string>();
    public string eventChain;
    public float totalEarnedLastRun_SC;
    public float totalEarnedThisRun_SC;
    
    public StaticEventChainStateTransferable(StaticEventChainState src) {
        eventChain = src.eventChain.id;
        // List order is kept, so each id lines up with its event in the source list; an empty list
        // gives an empty list.
        eventsCompleted = src.eventsCompleted.Select(i => i.id).ToList();
        totalEarnedLastRun_SC = src.totalEarnedLastRun_SC;
        totalEarnedThisRun_SC = src.totalEarnedThisRun_SC;
    }
    
    public StaticEventChainState Deploy(IReference reference) {
        return new StaticEventChainState {
            eventChain = reference.Get<StaticEventChainRef>(eventChain),
            eventsCompleted = eventsCompleted.Select(i => reference.Get<StaticEventRef>(i)).ToList(),
            totalEarnedLastRun_SC = totalEarnedLastRun_SC,
            totalEarnedThisRun_SC = totalEarnedThisRun_SC
        };
    }
}
}
