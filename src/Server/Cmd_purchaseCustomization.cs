/*
 * Buys a customization for a vehicle by sending the vehicle id, the customization id and a
 * Game.Purchase type as a Directive. The decoded result string goes to OnResponse.
 * HandleDefaultResponse reports "OK" without reading a server reply.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
public class Cmd_purchaseCustomization : Cmd {

	public class Request : CmdRequest {

		public string command = "purchaseCustomization";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {

			public string vehicle;
			public string customization;
			/// <summary>
			/// Chooses how the purchase is paid, as a Game.Purchase value.
			/// </summary>
			public Game.Purchase purchaseType;

		}

	}
	
	public class Response{
		public string result;
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_purchaseCustomization(Request.Parameters args) {
		
		this.BuildRequest(new Request { parameters = args });
	
	}
	public override string GetCode() {
		return "prcmz";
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
