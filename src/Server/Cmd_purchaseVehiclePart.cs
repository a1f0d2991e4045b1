/*
 * Buys a part for a given vehicle by sending the vehicle id, the part id and a purchase type as a
 * Directive. The decoded result string goes to OnResponse. HandleDefaultResponse reports "OK"
 * without reading a server reply.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
public class Cmd_purchaseVehiclePart : Cmd {

	public class Request : CmdRequest {

		public string command = "purchaseVehiclePart";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {

			public string vehicleId;
			/// <summary>
			/// Names the part to buy. It is sent together with vehicleId, and nothing here checks
			/// that they match.
			/// </summary>
			public string vehiclePartId;
			/** according Purchase enum **/
			public Game.Purchase purchaseType;

		}

	}
	
	public class Response{
		public string result;
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_purchaseVehiclePart(Request.Parameters args) {
		
		this.BuildRequest(new Request { parameters = args });
	
	}
	public override string GetCode() {
	
		return "prvp";
	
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
