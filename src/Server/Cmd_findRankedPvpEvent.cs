/*
 * Asks the server for a ranked PvP opponent in the given race mode, sent as a Question flow. A
 * localized status text shows while it waits. The decoded matchmaking status, event id and
 * opponent details go to OnResponse. The command opts out of play state synchronization.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;
using Zenmetor.Localization;

namespace Server {
public class Cmd_findRankedPvpEvent : Cmd {

	public class Request : CmdRequest {

		public string command = "findRankedPvpEvent";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {

			public Game.RaceMode raceMode;

		}

	}
	
	public class Response{
		public Game.MatchmakingResult status;
		public string staticEventId;
		public string opponentName;
		public Game.PlayStateTransferable opponentPlayState;
		public string opponentUserId;
	}
	/// <summary>
	/// Holds the same fields as Response, except that opponentPlayState is a Game.PlayState rather
	/// than a Game.PlayStateTransferable.
	/// </summary>
	public class ResponseTransfered{
		public Game.MatchmakingResult status;
		public string staticEventId;
		public string opponentName;
		public Game.PlayState opponentPlayState;
		public string opponentUserId;
	}
	
	
	public Action<Response> OnResponse;
	
	public Cmd_findRankedPvpEvent(Request.Parameters args) {
		this.BuildRequest(new Request { parameters = args });
	}
	public override string GetCode() {
		return "frpvpe";
	}
	
	protected override CmdFlow GetFlow() {
		return CmdFlow.Question;
	}
	
	public override bool IsPlayStateSynchronizationRequired() {
		return false;
	}
	
	public override string GetStatusMessage() {
		// The first argument says where the text appears, and the second is the text that is
		// shown.
		return Strings.GetParticularString("Message when game connects to server to find an opponent for PVP race", "Finding Opponent...");
	}
	
	protected override object BuildResponse(string response) {
		return JSONCodec.Decode<Response>(response);
	}
		
	protected override void HandleResponse() {
		if(OnResponse != null)
			OnResponse((Response)this.response);
	}
	
	/// <summary>
	/// Passes errors straight to the base class and adds nothing of its own.
	/// </summary>
	protected override void HandleError(CustomGameServerMessageResponse response) {
		base.HandleError(response);
	}

}
}
