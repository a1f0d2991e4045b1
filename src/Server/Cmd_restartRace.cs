/*
 * Asks the server to restart the race of an event as a Directive, saying whether the event had
 * already finished and how it ended. The decoded result string goes to OnResponse.
 * HandleDefaultResponse reports "OK" without reading a server reply.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
public class Cmd_restartRace : Cmd {

	public class Request : CmdRequest {

		public string command = "restartRace";
		public Parameters parameters;
	
		/// <summary>
		/// All three fields are always sent. When finished is false, result still goes out, holding
		/// whatever the caller set, or the enum's default value if it was never assigned.
		/// </summary>
		public class Parameters : Cmd.Parameters {

			public string eventId;
			
			/** Indicates if event is already finished or not **/
			public bool finished;
			
			/** Indicate result of event (meaningful for finished events only) **/
			public Game.WinLose result;

		}

	}
	
	public class Response{
		public string result;
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_restartRace(Request.Parameters args) {
		
		this.BuildRequest(new Request { parameters = args });
	
	}
	public override string GetCode() {
	
		return "rrace";
	
	}
	
	protected override CmdFlow GetFlow() {
	
		return CmdFlow.Directive;
	
	}
	
	protected override object BuildResponse(string response) {
	
		return JSONCodec.Decode<Response>(response);
		
	}
		
	protected override void HandleResponse() {
	
		if(OnResponse != null)
			OnResponse((Response)this.response);
		
	}
	
	/// <summary>
	/// Builds a new Response on each call, with result fixed to "OK".
	/// </summary>
	protected override void HandleDefaultResponse() {
	
		if(OnResponse != null)
			OnResponse(new Response { result = "OK" });
		
	}

}
}
