/*
 * Reports a finished event to the server by sending its eventId and a Game.EventSummary as a
 * Directive. The decoded result string goes to OnResponse. HandleDefaultResponse reports "OK" in
 * place of a server reply.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
public class Cmd_finishEvent : Cmd {

	public class Request : CmdRequest {

		public string command = "finishEvent";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {
		
			public string eventId;
			public Game.EventSummary summary;

		}

	}
	
	public class Response{
		public string result;
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_finishEvent(Request.Parameters args) {		
		this.BuildRequest(new Request { parameters = args });		
	}
	public override string GetCode() {
		return "finevt";
	}
	
	protected override CmdFlow GetFlow() {
		return CmdFlow.Directive;
	}
	
	protected override object BuildResponse(string response) {
		return JSONCodec.Decode<Response>(response);
	}
		
	/// <summary>
	/// Casts the stored response back to Response. Nothing happens when no OnResponse handler is
	/// set.
	/// </summary>
	protected override void HandleResponse() {
		if(OnResponse != null)
			OnResponse((Response)this.response);
	}
	
	protected override void HandleDefaultResponse() {
		if(OnResponse != null)
			OnResponse(new Response { result = "OK" });
	}

}
}
