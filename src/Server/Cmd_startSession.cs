/*
 * Starts a session as a question command with empty parameters; the reply's JSON is decoded into
 * Response, carrying the play state in data and the server time, and passed to OnResponse when one
 * is set.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
/// <summary>
/// Starts a session: the player's profile comes back in data, with the server's UTC time.
/// </summary>
public class Cmd_startSession : Cmd {

	public class Request : CmdRequest {

		public string command = "startSession";
		public Parameters parameters;

		public class Parameters : Cmd.Parameters {

		}

	}

	public class Response{
		public Game.PlayStateTransferable data;
		public DateTime serverTime;
	}

	public Action<Response> OnResponse;

	public Cmd_startSession(Request.Parameters args) {
		this.BuildRequest(new Request { parameters = args });
	}

	public override string GetCode() {
		return "stses";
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
	/// Returns false: this command is flagged as not needing play state synchronization, as
	/// Cmd_serverUtcTime is.
	/// </summary>
	public override bool IsPlayStateSynchronizationRequired() {
		return false;
	}
}
}
