/*
 * Sends forceVehiclePartDelivering with a vehicle id and a part id as a Directive, and passes the
 * decoded result string to OnResponse. HandleDefaultResponse reports "OK" without reading a server
 * reply.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
public class Cmd_forceVehiclePartDelivering : Cmd {

	public class Request : CmdRequest {

		public string command = "forceVehiclePartDelivering";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {

			/// <summary>
			/// Both ids are sent as given. Nothing here checks that the part belongs to the
			/// vehicle.
			/// </summary>
			public string vehicleId;
			public string vehiclePartId;

		}

	}
	
	public class Response{
		
		public string result;
		
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_forceVehiclePartDelivering(Request.Parameters args) {
		
		this.BuildRequest(new Request { parameters = args });
	
	}
	public override string GetCode() {
	
		return "frcvp";
	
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
