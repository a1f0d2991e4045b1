/*
 * Pairs a ranked PVP event's static event with its opponent's user id and rating; the transferable
 * form keeps only the event's id string, and Deploy resolves that id back through IReference while
 * copying the opponent fields unchanged.
 */
namespace Game {
public class RankedPVPEventState : EntityState {
    
    /* Core data */
    public StaticEventRef staticEvent;
    public string opponentUserId;
    public int opponentPvpRaiting;
}

/* State (transferable) */
public class RankedPVPEventStateTransferable : EntityState {
    public string staticEventId;
    public string opponentUserId;
    public int opponentPvpRaiting;
    
    public RankedPVPEventStateTransferable(RankedPVPEventState src) {
        // Throws NullReferenceException if the source has no static event assigned.
        staticEventId = src.staticEvent.id;
        opponentUserId = src.opponentUserId;
        opponentPvpRaiting = src.opponentPvpRaiting;
    }
    
    public RankedPVPEventState Deploy(IReference reference) {
        return new RankedPVPEventState {
            staticEvent = reference.Get<StaticEventRef>(staticEventId),
            opponentUserId = opponentUserId,
            opponentPvpRaiting = opponentPvpRaiting
        };
    }
}
}
