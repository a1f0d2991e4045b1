/*
 * Buys a number of copies of an item into the inventory by sending the item id, count and purchase
 * type as a Directive. The decoded result string goes to OnResponse. HandleDefaultResponse reports
 * "OK" without reading a server reply.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
public class Cmd_purchaseItemToInventory : Cmd {

	public class Request : CmdRequest {

		public string command = "purchaseItemToInventory";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {

			public string itemId;
			/// <summary>
			/// The count is sent as given. Nothing here rejects zero or negative values.
			/// </summary>
			public int count;
			/** accoridng Purchase enum **/
			public Game.Purchase purchaseType;

		}

	}
	
	public class Response{
		public string result;
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_purchaseItemToInventory(Request.Parameters args) {
		
		this.BuildRequest(new Request { parameters = args });
	
	}
	public override string GetCode() {
		return "prii";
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
