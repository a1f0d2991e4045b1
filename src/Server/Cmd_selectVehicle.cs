/*
 * Sends the selectVehicle command with a vehicle id as a directive, decoding any reply into a
 * Response and passing it to OnResponse; on the default path OnResponse gets a Response with
 * result "OK".
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
/// <summary>
/// Selects the owned vehicle the player rides, by its id.
/// </summary>
public class Cmd_selectVehicle : Cmd {

	public class Request : CmdRequest {

		/// <summary>
		/// The command name sent in the request body; GetCode gives the separate short code
		/// "selveh".
		/// </summary>
		public string command = "selectVehicle";
		public Parameters parameters;

		public class Parameters : Cmd.Parameters {
			public string vehicleId;
		}

	}

	public class Response{
		public string result;
	}

	public Action<Response> OnResponse;

	public Cmd_selectVehicle(Request.Parameters args) {
		this.BuildRequest(new Request { parameters = args });
	}

	public override string GetCode() {
		return "selveh";
	}

	protected override CmdFlow GetFlow() {
		return CmdFlow.Directive;
	}

	protected override object BuildResponse(string response) {
		return JSONCodec.Decode<Response>(response);
	}

	protected override void HandleResponse() {
		// OnResponse is optional; with no listener the decoded reply is dropped.
		if(OnResponse != null)
			OnResponse((Response)this.response);
	}

	protected override void HandleDefaultResponse() {
		if(OnResponse != null)
			OnResponse(new Response { result = "OK" });
	}
}
}
