/*
 * Client-side service that holds the player's play data and mirrors player actions against a game
 * server. Most commands check the action with local rules, apply it to the local state at once,
 * and then send the matching server command with an empty callback, so the response is ignored. A
 * few commands (opening a mystery box, changing the nickname, ranked PvP matchmaking, leaderboard
 * and Tapjoy syncs) instead change local state only inside the server's response callback.
 * Reference tables must be assigned before a play state is deployed, because deploying uses the
 * current reference and the first deployment creates both rule sets. Update ticks durables and the
 * reference, and Restart resets the reference and clears both exclusion sets.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Game;
using Server;
using Analytics;

namespace Services
{
	/// <summary>
	/// Both rule sets are built on the same deployed state object, so a change made through
	/// cgsRules is also visible through info.
	/// </summary>
	public class Play : Service
	{
		//public
		public Analytics.EventResults	currentEventResults			= new Analytics.EventResults ();

		//game play data:
		public IPlayInfo				info;
		/// <summary>
		/// Replaced on every AssignTransferedPlayState by deploying the transferable against the
		/// current reference.
		/// </summary>
		public PlayState				state;
		/// <summary>
		/// Uses the server-synced profile, and every outgoing command in this class applies its
		/// local change through it. It stays null until the first AssignTransferedPlayState, so
		/// commands called before then throw a NullReferenceException.
		/// </summary>
		public PlayRules				cgsRules;
		/// <summary>
		/// Uses the unsynced profile on the same state, and is exposed to callers through info.
		/// </summary>
		PlayRules infoRules;
		/// <summary>
		/// Looked up from the reference by Env.ids.gameRefCode whenever a reference is assigned.
		/// </summary>
		public GameRef					config;
		public IReference				reference;
		public EventProfile				currentEvent;
		/// <summary>
		/// Set by FinishEvent and FinishRankedPVPEvent before the rules apply the summary.
		/// </summary>
		public EventSummary				currentEventSummary;

		// Helpers
		public Exclusions				exclusions				= new Exclusions();
		/// <summary>
		/// Receives the deployed tutorial state in AssignTransferedPlayState.
		/// </summary>
		public Tutorial					tutorial				= new Tutorial();

		// PvP specific info
		public		Exclusions  pvpExclusions  = new Exclusions();
		public		PvpTutorial pvpTutorial    = new PvpTutorial();

		#region Getters and Setters

		/// <summary>
		/// Looks in the general exclusions first and falls back to the PvP set only when the first
		/// lookup returns null. When both lookups return null, the result is null.
		/// </summary>
		public T GetExclusion< T >() where T : Exclusion
		{
			Exclusion exclusion = exclusions.Get< T >();
			if( exclusion == null )
			{
				exclusion = pvpExclusions.Get< T >();
			}

			return ( T )exclusion;
		}

		#endregion


		#region External Messages from Server only

		//***************************************
		// 	Virtual Methods (from Services base class)
		//***************************************

		public override void StartUp ()
		{
			base.StartUp ();
		}

		/// <summary>
		/// Parses the tables from the raw bytes, then the curves from the two Unity resource
		/// assets, and only then hands the finished reference to the other overload. Config lookup
		/// there depends on the tables already being parsed.
		/// </summary>
		public void AssignReference( byte[] referenceContent )
		{
			var reference = new Game.Reference();
			reference.ParseTables( new MemoryStream( referenceContent ) );
			// Each asset is loaded by name and cast to CurveRegistry, so an asset of another type
			// makes the cast throw.
			reference.ParseCurves( new CurveRegistry[]{ ( CurveRegistry )UnityEngine.Resources.Load( "curves_engine" ), ( CurveRegistry )UnityEngine.Resources.Load( "curves_ai" ) } );
			
			AssignReference( reference );
		}

		/// <summary>
		/// Adds a patching schedule to the reference that is already assigned, so it must run after
		/// AssignReference. The cast requires that reference to be a Game.Reference.
		/// </summary>
		public void AssignReferenceOverride( byte[] referenceOverride )
		{
			( ( Reference )reference ).ParsePatchingSchedule( new MemoryStream( referenceOverride ) );
		}

		/// <summary>
		/// Stores the reference and resolves config from it. If a play state was already deployed,
		/// both rule sets are rebound, so they stop reading the old tables.
		/// </summary>
		public void AssignReference( Game.Reference reference )
		{
			this.reference = reference;
			this.config      = reference.Get< GameRef >( Env.ids.gameRefCode );

			// On a first load the rules do not exist yet; they receive the reference when
			// AssignTransferedPlayState creates them.
			if( cgsRules != null )
			{
				cgsRules.AssignReference( reference, config.id );
				infoRules.AssignReference( reference, config.id );
			}
		}

		/// <summary>
		/// Deploys the transferred state against the current reference, so AssignReference has to
		/// run first. The first call creates both rule sets, and later calls only point the
		/// existing ones at the new state.
		/// </summary>
		public void AssignTransferedPlayState( Game.PlayStateTransferable playStateTransferable )
		{
			state = playStateTransferable.Deploy( reference );

			if( cgsRules != null )
			{
				cgsRules.AssignPlayState( state );
				infoRules.AssignPlayState( state );
			}
			else
			{
				// Both rule sets are built with the same reference, state and game ref code; they
				// differ only in the synced and unsynced profile.
				this.cgsRules = new PlayRules( reference, state, Env.ids.gameRefCode, PlayRules.Profile.DefaultServerSynced() );
				this.infoRules = new PlayRules( reference, state, Env.ids.gameRefCode, PlayRules.Profile.DefaultServerUnsynced() );
				// info is assigned only when the rules are created, and later state changes reach
				// it through AssignPlayState.
				this.info = infoRules;
			}
			
			// Analytics gets the new state object on every deployment, not only the first one.
			Env.kontagent.AssignPlaystate( state );
			
			// When the starting scene is anything other than "Boot", or the SkipTutorial flag is
			// set, the tutorial is marked complete. The new value is written only to local state;
			// no command is sent to the server here.
			if( Env.DEBUG_startingScene != "Boot" || Env.flags.Has( EnvFlags.SkipTutorial ) )
			{
				state.tutorialState = TutorialState.SHOP_COMPLETE;
			}
			
			// Runs after the override above, so the tutorial handler sees the forced value when
			// one applies.
			tutorial.HandleState( state.tutorialState );
			
			// PvP
			if( Env.DEBUG_startingScene != "Boot" || Env.flags.Has( EnvFlags.SkipTutorial ) )
			{
				// Uses the same condition as the main tutorial, so both tutorials are skipped
				// together.
				state.pvpTutorialState = PvpTutorialState.COMPLETE;
			}
			
			pvpTutorial.HandleState( state.pvpTutorialState );
		}

		#endregion


		#region External Commands

		/// <summary>
		/// The pattern repeated below is: validate, and return silently on failure; apply the
		/// change locally; then send the command. The callback is empty, so a server rejection does
		/// not roll back the local change.
		/// </summary>
		public void PurchaseVehicle( VehicleRef vehicle, Purchase purchase )
		{
			if( !Validation( this.cgsRules.PurchaseVehicleValidation( vehicle, purchase ) ) )
			{
				return;
			}

			this.cgsRules.PurchaseVehicle( vehicle, purchase );
			
			// The server receives only ids and the purchase type, not the objects themselves.
			Cmd_purchaseVehicle.Request.Parameters param = new Cmd_purchaseVehicle.Request.Parameters(){ purchaseType = purchase, vehicleId = vehicle.id };
			Env.cgs.SendCmd_purchaseVehicle( param, ( Cmd_purchaseVehicle.Response response ) => { } );
		}

		public void ForceVehicleDelivering( VehicleDelivery vehicleDelivery )
		{
			if( !Validation( this.cgsRules.ForceVehicleDeliveringValidation( vehicleDelivery ) ) )
			{
				return;
			}

			this.cgsRules.ForceVehicleDelivering( vehicleDelivery );
			
			Cmd_forceVehicleDelivering.Request.Parameters param = new Cmd_forceVehicleDelivering.Request.Parameters(){ vehicleId = vehicleDelivery.vehicle };
			Env.cgs.SendCmd_forceVehicleDelivering( param, ( Cmd_forceVehicleDelivering.Response response ) => { } );
		}

		/// <summary>
		/// No local validation is done before selecting; the change is applied and sent
		/// unconditionally.
		/// </summary>
		public void SelectVehicle( VehicleState vehicle )
		{
			this.cgsRules.SelectVehicle( vehicle );
			
			Cmd_selectVehicle.Request.Parameters param = new Cmd_selectVehicle.Request.Parameters(){ vehicleId = vehicle.vehicle.id };
			Env.cgs.SendCmd_selectVehicle( param, ( Cmd_selectVehicle.Response response ) => { } );
		}

		public void PurchaseVehiclePart( VehicleState vehicle, VehiclePartRef vehiclePart, Purchase purchase )
		{
			if( !Validation( this.cgsRules.PurchaseVehiclePartValidation( vehicle, vehiclePart, purchase ) ) )
			{
				return;
			}

			this.cgsRules.PurchaseVehiclePart( vehicle, vehiclePart, purchase );
			
			Cmd_purchaseVehiclePart.Request.Parameters param = new Cmd_purchaseVehiclePart.Request.Parameters(){ vehicleId = vehicle.vehicle.id, purchaseType = purchase, vehiclePartId = vehiclePart.id };
			Env.cgs.SendCmd_purchaseVehiclePart( param, ( Cmd_purchaseVehiclePart.Response response ) => { } );
		}

		public void ForceVehiclePartDelivering( VehiclePartDelivery vehiclePartDelivery )
		{
			if( !Validation( this.cgsRules.ForceVehiclePartDeliveringValidation( vehiclePartDelivery ) ) )
			{
				return;
			}

			this.cgsRules.ForceVehiclePartDelivering( vehiclePartDelivery );
			
			Cmd_forceVehiclePartDelivering.Request.Parameters param = new Cmd_forceVehiclePartDelivering.Request.Parameters(){ vehicleId = vehiclePartDelivery.vehicle, vehiclePartId = vehiclePartDelivery.vehiclePart };
			Env.cgs.SendCmd_forceVehiclePartDelivering( param, ( Cmd_forceVehiclePartDelivering.Response response ) => { } );
		}

		public void EquipVehiclePart( VehicleState vehicle, VehiclePartRef vehiclePart )
		{
			if( !Validation( this.cgsRules.EquipVehiclePartValidation( vehicle, vehiclePart ) ) )
			{
				return;
			}

			this.cgsRules.EquipVehiclePart( vehicle, vehiclePart );
			
			Cmd_equipVehiclePart.Request.Parameters param = new Cmd_equipVehiclePart.Request.Parameters(){ vehicleId = vehicle.vehicle.id, vehiclePartId = vehiclePart.id };
			Env.cgs.SendCmd_equipVehiclePart( param, ( Cmd_equipVehiclePart.Response response ) => { } );
		}

		public void PurchaseTrickGrade( TrickGradeRef trickGrade, Purchase purchase )
		{
			if( !Validation( this.cgsRules.PurchaseTrickGradeValidation( trickGrade, purchase ) ) )
			{
				return;
			}

			this.cgsRules.PurchaseTrickGrade( trickGrade, purchase );
			
			Cmd_purchaseTrickGrade.Request.Parameters param = new Cmd_purchaseTrickGrade.Request.Parameters(){ trickGradeId = trickGrade.id, purchaseType = purchase };
			Env.cgs.SendCmd_purchaseTrickGrade( param, ( Cmd_purchaseTrickGrade.Response response ) => { } );
		}

		public void ForceTrickGradeDelivering( TrickGradeDelivery trickGradeDelivery )
		{
			if( !Validation( this.cgsRules.ForceTrickGradeDeliveringValidation( trickGradeDelivery ) ) )
			{
				return;
			}

			this.cgsRules.ForceTrickGradeDelivering( trickGradeDelivery );
			
			Cmd_forceTrickGradeDelivering.Request.Parameters param = new Cmd_forceTrickGradeDelivering.Request.Parameters(){ trickGradeId = trickGradeDelivery.trickGrade };
			Env.cgs.SendCmd_forceTrickGradeDelivering( param, ( Cmd_forceTrickGradeDelivering.Response response ) => { } );
		}

		public void EquipTrick( TrickRef trick, TrickSlot slot )
		{
			if( !Validation( this.cgsRules.EquipTrickValidation( trick, slot ) ) )
			{
				return;
			}

			this.cgsRules.EquipTrick( trick, slot );
			
			Cmd_equipTrick.Request.Parameters param = new Cmd_equipTrick.Request.Parameters(){ trickId = trick.id, trickSlot = slot };
			Env.cgs.SendCmd_equipTrick( param, ( Cmd_equipTrick.Response response ) => { } );
		}

		public void DeEquipTrick( TrickRef trick )
		{
			if( !Validation( this.cgsRules.DeEquipTrickValidation( trick ) ) )
			{
				return;
			}

			this.cgsRules.DeEquipTrick( trick );
			
			Cmd_deEquipTrick.Request.Parameters param = new Cmd_deEquipTrick.Request.Parameters(){ trickId = trick.id };
			Env.cgs.SendCmd_deEquipTrick( param, ( Cmd_deEquipTrick.Response response ) => { } );
		}

		/// <summary>
		/// Unlike DeEquipTrick, clearing by slot skips validation.
		/// </summary>
		public void DeEquipTrickAt( TrickSlot slot )
		{
			this.cgsRules.DeEquipTrickAt( slot );
			
			Cmd_deEquipTrickAt.Request.Parameters param = new Cmd_deEquipTrickAt.Request.Parameters(){ trickSlot = slot };
			Env.cgs.SendCmd_deEquipTrickAt( param, ( Cmd_deEquipTrickAt.Response response ) => { } );
		}

		/// <summary>
		/// Applies the purchase locally only; no server command is sent from here.
		/// </summary>
		public void PurchaseIAP( IAPRef iap )
		{
			if( !Validation( this.cgsRules.PurchaseIAPValidation( iap ) ) )
			{
				return;
			}

			this.cgsRules.PurchaseIAP( iap );
		}

		public void StartEvent( StaticEventRef evt )
		{
			if( !Validation( this.cgsRules.StartEventValidation( evt ) ) )
			{
				return;
			}

			this.cgsRules.StartEvent( evt );
			
			Cmd_startEvent.Request.Parameters param = new Cmd_startEvent.Request.Parameters(){ eventId = evt.id };
			Env.cgs.SendCmd_startEvent( param, ( Cmd_startEvent.Response response ) => { } );
		}

		/// <summary>
		/// The popup handler is called before the rules apply the summary, so it sees the state as
		/// it was before the event is settled.
		/// </summary>
		public void FinishEvent( StaticEventRef evt, EventSummary summary )
		{
			if( !Validation( this.cgsRules.FinishEventValidation( evt, summary ) ) )
			{
				return;
			}

			Env.finishEventPopupHandler.HandleFinishEvent( evt, summary );
			currentEventSummary = summary;
			this.cgsRules.FinishEvent( evt, summary );
			
			Cmd_finishEvent.Request.Parameters param = new Cmd_finishEvent.Request.Parameters(){ eventId = evt.id, summary = summary };
			Env.cgs.SendCmd_finishEvent( param, ( Cmd_finishEvent.Response response ) => { } );
		}

		/// <summary>
		/// No local validation is done; all local changes happen inside the server's response.
		/// onFound may be null, and it is invoked for both outcomes.
		/// </summary>
		public void FindRankedPVPEvent( RaceMode raceMode, Action<Cmd_findRankedPvpEvent.ResponseTransfered> onFound )
		{
			Env.cgs.SendCmd_findRankedPvpEvent( new Cmd_findRankedPvpEvent.Request.Parameters{ raceMode = raceMode }, ( Cmd_findRankedPvpEvent.Response response ) =>
			{
				if ( response.status == MatchmakingResult.OK )
				{
					// The event and the opponent state are rebuilt from ids and transfer data
					// using the reference.
					StaticEventRef eventRef = reference.Get< StaticEventRef >( response.staticEventId );
					PlayState opponentPlayState = response.opponentPlayState.Deploy( Env.play.reference );
					// The rules are set up for the event before currentEvent is replaced and
					// before the caller is notified.
					cgsRules.SetupRankedPVPEventOnClient( eventRef, opponentPlayState, response.opponentUserId );
					// The race and the screens read the PvP event and its opponent from currentEvent.
					currentEvent = new EventProfile(){ evt = eventRef, evtType = EventProfile.Type.PVP, pvp_opponentName = response.opponentName, pvp_opponentState = new PlayRules( reference, opponentPlayState, Env.ids.gameRefCode, PlayRules.Profile.DefaultServerUnsynced() ) };
					
					// On success the caller gets the deployed opponent state rather than the
					// transferable one.
					if( onFound != null )
					{
						onFound.Invoke( new Cmd_findRankedPvpEvent.ResponseTransfered{ 
							status = response.status,
							staticEventId = eventRef.id,
							opponentName = response.opponentName,
							opponentPlayState = opponentPlayState,
							opponentUserId = response.opponentUserId
						});
					}
				}
				else
				{
					if( onFound != null )
					{
						// On failure only the status is filled, so the other fields keep their
						// default values.
						onFound.Invoke( new Cmd_findRankedPvpEvent.ResponseTransfered{ status = response.status });
					}
				}
			} );
		}

		/// <summary>
		/// Relies on a ranked event prepared earlier by FindRankedPVPEvent through cgsRules.
		/// </summary>
		public void StartRankedPVPEvent( bool boosted )
		{
			if( !Validation( this.cgsRules.StartRankedPVPEventValidation( boosted ) ) )
			{
				return;
			}

			this.cgsRules.StartRankedPVPEvent( boosted );
			
			Cmd_startRankedPvpEvent.Request.Parameters param = new Cmd_startRankedPvpEvent.Request.Parameters(){ boosted = boosted };
			Env.cgs.SendCmd_startRankedPvpEvent( param, ( Cmd_startRankedPvpEvent.Response response ) => { } );
		}

		/// <summary>
		/// Stores the summary first, then settles it through the rules and reports it to the
		/// server.
		/// </summary>
		public void FinishRankedPVPEvent( EventSummary summary )
		{
			if( !Validation( this.cgsRules.FinishRankedPVPEventValidation( summary ) ) )
			{
				return;
			}

			currentEventSummary = summary;
			this.cgsRules.FinishRankedPVPEvent( summary );
			                                                    
			Cmd_finishRankedPvpEvent.Request.Parameters param = new Cmd_finishRankedPvpEvent.Request.Parameters(){ summary = summary };
			Env.cgs.SendCmd_finishRankedPvpEvent( param, ( Cmd_finishRankedPvpEvent.Response response ) => { } );
		}
		
		public void PurchaseResourceRefill( ResourceType resource )
		{
			if( !Validation( this.cgsRules.PurchaseResourceRefillValidation( resource ) ) )
			{
				return;
			}

			this.cgsRules.PurchaseResourceRefill( resource );
			
			Cmd_purchaseResourceRefill.Request.Parameters param = new Cmd_purchaseResourceRefill.Request.Parameters(){ resource = resource };
			Env.cgs.SendCmd_purchaseResourceRefill( param, ( Cmd_purchaseResourceRefill.Response response ) => { } );
		}

		public void PurchaseMechanicAssistance( MechanicAssistanceRef mechanic )
		{
			if( !Validation( this.cgsRules.PurchaseMechanicAssistanceValidation( mechanic ) ) )
			{
				return;
			}

			this.cgsRules.PurchaseMechanicAssistance( mechanic );
			
			Cmd_purchaseMechanicAssistance.Request.Parameters param = new Cmd_purchaseMechanicAssistance.Request.Parameters(){ mechanicId = mechanic.id };
			Env.cgs.SendCmd_purchaseMechanicAssistance( param, ( Cmd_purchaseMechanicAssistance.Response response ) => { } );
		}

		/// <summary>
		/// Resolves the notification's id and delegates to the private overload.
		/// </summary>
		public void MarkNotificationAsRead( Notification notification )
		{
			MarkNotificationAsRead( notification.GetId() );
		}

		/// <summary>
		/// A null id skips the local change, but the command is still sent with that null id.
		/// </summary>
		private void MarkNotificationAsRead( string notificationId )
		{
			if( notificationId != null )
			{
				this.cgsRules.MarkNotificationAsRead( notificationId );
			}

			Cmd_markNotificationAsRead.Request.Parameters param = new Cmd_markNotificationAsRead.Request.Parameters(){ notificationId = notificationId };
			Env.cgs.SendCmd_markNotificationAsRead( param, ( Cmd_markNotificationAsRead.Response response ) => { } );

		}

		/// <summary>
		/// Applied and sent without any validation step.
		/// </summary>
		public void Cheat( Cheat cheat )
		{
			this.cgsRules.Cheat( cheat );
			
			Cmd_cheat.Request.Parameters param = new Cmd_cheat.Request.Parameters(){ cheat = cheat };
			Env.cgs.SendCmd_cheat( param, ( Cmd_cheat.Response response ) => { } );
		}

		/// <summary>
		/// The validated state is saved both locally and on the server through the
		/// change-tutorial-state command.
		/// </summary>
		public void SaveTutorialState( TutorialState newState )
		{
			if( !Validation( this.cgsRules.SaveTutorialStateValidation( newState ) ) )
			{
				return;
			}

			this.cgsRules.SaveTutorialState( newState );
			
			Cmd_changeTutorialState.Request.Parameters param = new Cmd_changeTutorialState.Request.Parameters(){ newState = newState };
			Env.cgs.SendCmd_changeTutorialState( param, ( Cmd_changeTutorialState.Response response ) => { } );
		}

		public void SavePvpTutorialState( PvpTutorialState newState )
		{
			if( !Validation( this.cgsRules.SavePvpTutorialStateValidation( newState ) ) )
			{
				return;
			}

			this.cgsRules.SavePvpTutorialState( newState );
			
			Cmd_changePvpTutorialState.Request.Parameters param = new Cmd_changePvpTutorialState.Request.Parameters(){ newState = newState };
			Env.cgs.SendCmd_changePvpTutorialState( param, ( Cmd_changePvpTutorialState.Response response ) => { } );
		}

		public void EquipInventoryTrickSocketItem( TrickRef trick, TrickSocketItemRef item )
		{
			if( !Validation( this.cgsRules.EquipInventoryTrickSocketItemValidation( trick, item ) ) )
			{
				return;
			}

			this.cgsRules.EquipInventoryTrickSocketItem( trick, item );
			
			Cmd_equipInventoryTrickSocketItem.Request.Parameters param = new Cmd_equipInventoryTrickSocketItem.Request.Parameters(){ item = item.id, trick = trick.id };
			Env.cgs.SendCmd_equipInventoryTrickSocketItem( param, ( Cmd_equipInventoryTrickSocketItem.Response response ) => { } );
		}

		public void EquipInventoryVehicleSocketItem( VehicleState vehicle, Socket socket, VehicleSocketItemRef item )
		{
			if( !Validation( this.cgsRules.EquipInventoryVehicleSocketItemValidation( vehicle, socket, item ) ) )
			{
				return;
			}

			this.cgsRules.EquipInventoryVehicleSocketItem( vehicle, socket, item );
			
			Cmd_equipInventoryVehicleSocketItem.Request.Parameters param = new Cmd_equipInventoryVehicleSocketItem.Request.Parameters(){ item = item.id, vehicle = vehicle.vehicle.id, socket = socket };
			Env.cgs.SendCmd_equipInventoryVehicleSocketItem( param, ( Cmd_equipInventoryVehicleSocketItem.Response response ) => { } );
		}

		public void ConsumeInventoryItem( ItemRef item )
		{
			if( !Validation( this.cgsRules.ConsumeInventoryItemValidation( item ) ) )
			{
				return;
			}

			this.cgsRules.ConsumeInventoryItem( item );
			
			Cmd_consumeInventoryItem.Request.Parameters param = new Cmd_consumeInventoryItem.Request.Parameters(){ item = item.id };
			Env.cgs.SendCmd_consumeInventoryItem( param, ( Cmd_consumeInventoryItem.Response response ) => { } );
		}

		public void PurchaseMysteryBox( MysteryBoxRef mbox, Purchase purchase )
		{
			if( !Validation( this.cgsRules.PurchaseMysteryBoxValidation( mbox, purchase ) ) )
			{
				return;
			}

			this.cgsRules.PurchaseMysteryBox( mbox, purchase );
			
			Cmd_purchaseMysteryBox.Request.Parameters param = new Cmd_purchaseMysteryBox.Request.Parameters(){ mysteryBox = mbox.id, purchase = purchase };
			Env.cgs.SendCmd_purchaseMysteryBox( param, ( Cmd_purchaseMysteryBox.Response response ) => { } );
		}

		/// <summary>
		/// Always throws; callers must use the overload that takes a callback.
		/// </summary>
		public List< MysteryBoxDropNotification > OpenMysteryBox( MysteryBoxRef mbox )
		{
			throw new Exception( "Should not be called. Use overload" );
		}

		/// <summary>
		/// Only validation happens up front; the box is opened in the rules after the server
		/// answers, because the drop list comes from the response.
		/// </summary>
		public void OpenMysteryBox( MysteryBoxRef mbox, Action onOpened )
		{
			if( !Validation( this.cgsRules.OpenMysteryBoxValidation( mbox ) ) )
			{
				return;
			}

			Cmd_openMysteryBox.Request.Parameters param = new Cmd_openMysteryBox.Request.Parameters(){ mysteryBox = mbox.id };
			Env.cgs.SendCmd_openMysteryBox( param, ( Cmd_openMysteryBox.Response response ) =>
			{
				cgsRules.OpenMysteryBox( mbox );
				// Each dropped entry is resolved to its item through the reference for the
				// analytics event.
				Env.kontagent.MBOX__OPENED( new MysteryBoxContext()
				{
					mysteryBox = mbox,
					drop = response.drop.Select( d => d.DroppedItem( reference ) ).ToList()
				});
				
				// onOpened is called before the drops are queued as pending notifications, so the
				// callback cannot see them there yet.
				LangUtils.InvokeEvent( onOpened );
				
				state.pendingNotifications.AddCollection( response.drop.Cast< Notification >() );
			} );
		}
		
		/// <summary>
		/// Writes the server's sync time into state and queues each completed leaderboard as a
		/// notification.
		/// </summary>
		public void SyncLeaderboards( Action< Cmd_leaderboardsSync.Response > onFinished )
		{
			Env.cgs.SendCmd_leaderboardsSync( new Cmd_leaderboardsSync.Request.Parameters(), ( Cmd_leaderboardsSync.Response response ) =>
			{
				Env.play.state.lastLeaderboardSync = response.lastLeaderboardSync;
				
				foreach( var leaderboardComplete in response.completedLeaderboards )
				{
					Env.play.state.pendingNotifications.Add( leaderboardComplete );
				}

				// When at least one leaderboard completed, the PvP rank is set to 0.
				if( response.completedLeaderboards.Count > 0 )
				{
					Env.play.state.pvpRank = 0;
				}

				// The caller gets the raw response after the state has been updated.
				LangUtils.InvokeEvent( onFinished, response );
			} );
		}

		/// <summary>
		/// Spaces are turned into underscores before anything else, so "Fast Rider" is compared,
		/// validated and sent as "Fast_Rider".
		/// </summary>
		public void ChangeNickname( string nickname, Action< Cmd_changeNickname.Response > onResponse )
		{
			nickname = nickname.Replace( ' ', '_' );
			
			// An unchanged name completes at once with an empty response and no server call.
			if( nickname == state.nickname )
			{
				LangUtils.InvokeEvent( onResponse, new Cmd_changeNickname.Response() );
				return;
			}

			// On a validation failure the method returns without invoking onResponse.
			if( !Validation( this.cgsRules.ChangeNicknameValidation( nickname ) ) )
			{
				return;
			}
			
			// The name is sent as Base64 of its UTF-8 bytes; "ab" becomes the bytes 0x61 0x62 and
			// is sent as "YWI=".
			Env.cgs.SendCmd_changeNickname( new Cmd_changeNickname.Request.Parameters(){ nickname = Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( nickname ) ) }, ( Cmd_changeNickname.Response response ) =>
			{
				// The local name changes only when the server answers OK, but onResponse is called
				// for every result.
				if( response.result == Cmd_changeNickname.Response.Code.OK )
				{
					cgsRules.ChangeNickname( nickname );
				}

				LangUtils.InvokeEvent( onResponse, response );
			} );
		}

		/// <summary>
		/// Uses the same restart command as RestartEventPostRace, sending only the event id.
		/// </summary>
		public void RestartEventInRace( StaticEventRef evt )
		{
			if( !Validation( this.cgsRules.RestartEventInRaceValidation( evt ) ) )
			{
				return;
			}

			this.cgsRules.RestartEventInRace( evt );
			
			Cmd_restartRace.Request.Parameters param = new Cmd_restartRace.Request.Parameters(){ eventId = evt.id };
			Env.cgs.SendCmd_restartRace( param, ( Cmd_restartRace.Response response ) => { } );
		}

		public void RestartEventPostRace( StaticEventRef evt, WinLose result )
		{
			if( !Validation( this.cgsRules.RestartEventPostRaceValidation( evt, result ) ) )
			{
				return;
			}

			this.cgsRules.RestartEventPostRace( evt, result );
			
			// The post-race variant also marks the race finished and sends its result.
			Cmd_restartRace.Request.Parameters param = new Cmd_restartRace.Request.Parameters(){ eventId = evt.id, finished = true, result = result };
			Env.cgs.SendCmd_restartRace( param, ( Cmd_restartRace.Response response ) => { } );
		}

		/// <summary>
		/// The customization and inventory commands below apply and send without any validation
		/// step.
		/// </summary>
		public void PurchaseCustomization( VehicleState vehicle, CustomizationRef customization, Purchase purchase )
		{
			this.cgsRules.PurchaseCustomization( vehicle, customization, purchase );
			
			Cmd_purchaseCustomization.Request.Parameters param = new Cmd_purchaseCustomization.Request.Parameters(){ vehicle = vehicle.vehicle.id, customization = customization.id, purchaseType = purchase };
			Env.cgs.SendCmd_purchaseCustomization( param, ( Cmd_purchaseCustomization.Response response ) => { } );
		}

		public void ForceCustomizationDelivering( CustomizationDelivery customizationDelivery )
		{
			this.cgsRules.ForceCustomizationDelivering( customizationDelivery );
			
			Cmd_forceCustomizationDelivering.Request.Parameters param = new Cmd_forceCustomizationDelivering.Request.Parameters(){ vehicle = customizationDelivery.vehicleId, customization = customizationDelivery.customizationId };
			Env.cgs.SendCmd_forceCustomizationDelivering( param, ( Cmd_forceCustomizationDelivering.Response response ) => { } );
		}

		public void EquipCustomization( VehicleState vehicle, CustomizationRef customization )
		{
			this.cgsRules.EquipCustomization( vehicle, customization );
			
			Cmd_equipCustomization.Request.Parameters param = new Cmd_equipCustomization.Request.Parameters(){ vehicleId = vehicle.vehicle.id, customizationId = customization.id };
			Env.cgs.SendCmd_equipCustomization( param, ( Cmd_equipCustomization.Response response ) => { } );
		}

		/// <summary>
		/// The count is passed as given to both the rules and the server command.
		/// </summary>
		public void PurchaseItemToInventory( ItemRef item, int count, Purchase purchase )
		{
			this.cgsRules.PurchaseItemToInventory( item, count, purchase );
			
			Cmd_purchaseItemToInventory.Request.Parameters param = new Cmd_purchaseItemToInventory.Request.Parameters(){ itemId = item.id, count = count, purchaseType = purchase };
			Env.cgs.SendCmd_purchaseItemToInventory( param, ( Cmd_purchaseItemToInventory.Response response ) => { } );
		}

		public void ForceInventoryItemDelivering( InventoryItemDelivery itemDelivery )
		{
			this.cgsRules.ForceInventoryItemDelivering( itemDelivery );
			
			Cmd_forceInventoryItemDelivering.Request.Parameters param = new Cmd_forceInventoryItemDelivering.Request.Parameters(){ itemId = itemDelivery.itemId, count = itemDelivery.count };
			Env.cgs.SendCmd_forceInventoryItemDelivering( param, ( Cmd_forceInventoryItemDelivering.Response response ) => { } );
		}

		public void DenyOneTimeOffer( OfferRef offer )
		{
			this.cgsRules.DenyOneTimeOffer( offer );
			
			Cmd_denyOneTimeOffer.Request.Parameters param = new Cmd_denyOneTimeOffer.Request.Parameters(){ offer = offer.id };
			Env.cgs.SendCmd_denyOneTimeOffer( param, ( Cmd_denyOneTimeOffer.Response response ) => { } );
		}
		
		/// <summary>
		/// Any notifications returned by the server are queued as pending; a null list is skipped.
		/// </summary>
		public void CheckIfTapjoyCurrencyConsumed()
		{
			Env.cgs.SendCmd_consumeTJCurrency( new Cmd_consumeTJCurrency.Request.Parameters(), ( Cmd_consumeTJCurrency.Response response ) =>
			{
				if( response.notifications != null )
				{
					Env.play.state.pendingNotifications.AddCollection( response.notifications.Cast< Notification >() );
				}
			} );
		}

		#endregion

		// Start session
		public void StartSession()
		{
			// Applied locally first, then sent with an empty callback like the other commands.
			this.cgsRules.StartSession();

			Env.cgs.SendCmd_startSession( new Cmd_startSession.Request.Parameters(), ( Cmd_startSession.Response response ) => {} );
		}
		
		// Sync seasons
		public void SyncSeasons()
		{
			// Local only; no server command is sent.
			this.cgsRules.SyncSeasons();
		}

		// Check durables - misc services that needs to be verified on tick rate
		public void CheckDurables()
		{
			// Local only, and called from Update once the play state is loaded.
			this.cgsRules.CheckDurables();
		}
				
		/// <summary>
		/// Durables are checked only after the PlayStateLoaded flag is set, because the rules do
		/// not exist before a state is deployed. The reference is ticked whenever one is assigned.
		/// </summary>
		public override void Update()
		{
			base.Update();
			
			//internal
			if( Env.flags.Has( EnvFlags.PlayStateLoaded ) )
			{
				CheckDurables();
			}
			
			//external
			if( reference != null )
			{
				reference.Tick();
			}
		}

		/// <summary>
		/// Reduces a validation result to its boolean flag; any other data in the result is
		/// discarded.
		/// </summary>
		private bool Validation( PlayRulesValidationResult validationResult )
		{
			return validationResult.result;
		}

		/// <summary>
		/// On resume, and only once a play state is loaded, asks the server whether Tapjoy currency
		/// was consumed.
		/// </summary>
		public override void OnApplicationPause( bool pause )
		{
			base.OnApplicationPause( pause );
			
			if(!pause && Env.flags.Has( EnvFlags.PlayStateLoaded ))
			{
				Env.play.CheckIfTapjoyCurrencyConsumed();
			}
		}

		/// <summary>
		/// Resets the reference if one is assigned and clears both exclusion sets; the state and
		/// the rules are left in place.
		/// </summary>
		public void Restart()
		{
			if( reference != null )
			{
				reference.Reset();
			}
			
			// Removing by the base Exclusion type is meant to clear every kind of exclusion.
			exclusions.RemoveExclusions< Exclusion >();
			pvpExclusions.RemoveExclusions< Exclusion >();
		}
	}
}
