/*
 * Loads the player's profile from the server as a Question flow while a localized status text
 * shows. The decoded Game.PlayStateTransferable goes to OnResponse. The command opts out of play
 * state synchronization.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;
using Zenmetor.Localization;

namespace Server {
public class Cmd_load : Cmd {

	public class Request : CmdRequest {

		public string command = "load";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {
		}

	}
	
	public class Response{
		public Game.PlayStateTransferable data;
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_load(Request.Parameters args) {
		this.BuildRequest(new Request { parameters = args });
	}
	public override string GetCode() {
		return "load";
	}

	protected override CmdFlow GetFlow() {
		return CmdFlow.Question;
	}
	
	public override string GetStatusMessage() {
		// The first argument says where the text appears, and the second is the text that is
		// shown.
		return Strings.GetParticularString("Message when game is loading player data from server", "Loading Profile...");
	}
	
	protected override object BuildResponse(string response) {
		return JSONCodec.Decode<Response>(response);
	}

	/// <summary>
	/// The profile arrives in Response.data. With no subscriber, it is dropped.
	/// </summary>
	protected override void HandleResponse() {
		if(OnResponse != null)
			OnResponse((Response)this.response);
	}
	
	public override bool IsPlayStateSynchronizationRequired() {
		return false;
	}

}
}
