/*
 * Converts a PVE event state to a form holding only the event id, and back again.
 */
using UnityEngine;

namespace Game {
	public class PVEEventState : EntityState {

		public StaticEventRef eventRef;
		
	}


	public class PVEEventStateTransferable : EntityState {

		public string eventId;

		public PVEEventStateTransferable( PVEEventState src ) {
			// A null eventRef leaves eventId null, and Deploy maps null or empty ids back to a
			// null eventRef, so an absent event survives the round trip.
			if ( src.eventRef != null ) {
				eventId = src.eventRef.id;
			}
		}

		public PVEEventState Deploy( IReference reference ) {
			return new PVEEventState { 
				eventRef = string.IsNullOrEmpty( eventId ) ? null : reference.Get<StaticEventRef>( eventId ),
			};
		}
		
	}
	
}
