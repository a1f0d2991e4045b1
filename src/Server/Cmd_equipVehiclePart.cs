/*
 * Asks the server to put a part on a vehicle, or to take one off, and sends the request as a
 * Directive. The decoded result string goes to OnResponse. HandleDefaultResponse reports "OK"
 * without reading any server reply.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
public class Cmd_equipVehiclePart : Cmd {

	public class Request : CmdRequest {

		public string command = "equipVehiclePart";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {

			public string vehicleId;
			/** optional - can be unequipped **/
			public string vehiclePartId;

		}

	}
	
	public class Response{
		public string result;
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_equipVehiclePart(Request.Parameters args) {
		
		// The request is built once, in the constructor, from the caller's parameters.
		this.BuildRequest(new Request { parameters = args });
	
	}
	
	public override string GetCode() {
	
		return "eqvp";
	
	}
	
	protected override CmdFlow GetFlow() {
	
		return CmdFlow.Directive;
	
	}
	
	protected override object BuildResponse(string response) {
	
		return JSONCodec.Decode<Response>(response);
		
	}
		
	protected override void HandleResponse() {
	
		// The cast expects this.response to hold the Response that BuildResponse decodes. With no
		// subscriber on OnResponse, the result is dropped.
		if(OnResponse != null)
			OnResponse((Response)this.response);
		
	}
	
	protected override void HandleDefaultResponse() {
	
		if(OnResponse != null)
			OnResponse(new Response { result = "OK" });
		
	}

}
}
