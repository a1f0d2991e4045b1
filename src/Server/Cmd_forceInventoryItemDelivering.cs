/*
 * Sends forceInventoryItemDelivering with an item id and a count as a Directive, and passes the
 * decoded result string to OnResponse. HandleDefaultResponse reports "OK" without reading a server
 * reply.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
public class Cmd_forceInventoryItemDelivering : Cmd {

	public class Request : CmdRequest {

		public string command = "forceInventoryItemDelivering";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {

			public string itemId;
			/// <summary>
			/// The count is sent as given. Nothing here rejects zero or negative values.
			/// </summary>
			public int count;

		}

	}
	
	public class Response{
		public string result;
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_forceInventoryItemDelivering(Request.Parameters args) {
		
		this.BuildRequest(new Request { parameters = args });
	
	}
	
	public override string GetCode() {
	
		return "frcii";
	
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
