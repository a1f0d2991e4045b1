/*
 * Buys a mystery box by sending its id and a Game.Purchase value as a Directive. The decoded
 * result string goes to OnResponse. HandleDefaultResponse reports "OK" without reading a server
 * reply.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
public class Cmd_purchaseMysteryBox : Cmd {

	public class Request : CmdRequest {

		public string command = "purchaseMysteryBox";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {

			public string mysteryBox;
			/// <summary>
			/// Carries the purchase type under the name purchase, and that name is how it is
			/// serialized.
			/// </summary>
			public Game.Purchase purchase;

		}

	}
	
	public class Response{
		public string result;
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_purchaseMysteryBox(Request.Parameters args) {
		
		this.BuildRequest(new Request { parameters = args });
	
	}
	public override string GetCode() {
	
		return "prmb";
	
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
