/*
 * Queries the server's UTC time as a question command with empty parameters; the JSON reply is
 * decoded into Response and handed to OnResponse, if one is set.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
/// <summary>
/// Asks the server for its UTC time.
/// </summary>
public class Cmd_serverUtcTime : Cmd {

	public class Request : CmdRequest {

		public string command = "serverUtcTime";
		public Parameters parameters;

		public class Parameters : Cmd.Parameters {

		}

	}

	public class Response{
		/// <summary>
		/// Filled by JSONCodec from the reply's serverTime field.
		/// </summary>
		public DateTime serverTime;
	}

	public Action<Response> OnResponse;

	public Cmd_serverUtcTime(Request.Parameters args) {
		this.BuildRequest(new Request { parameters = args });
	}

	public override string GetCode() {
		return "utc";
	}

	protected override CmdFlow GetFlow() {
		return CmdFlow.Question;
	}

	protected override object BuildResponse(string response) {
		return JSONCodec.Decode<Response>(response);
	}

	protected override void HandleResponse() {
		if(OnResponse != null)
			OnResponse((Response)this.response);
	}

	/// <summary>
	/// Returns false, so this time query is flagged as not needing play state synchronization.
	/// </summary>
	public override bool IsPlayStateSynchronizationRequired() {
		return false;
	}
}
}
