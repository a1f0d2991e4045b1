/*
 * Sends an Exchange-flow consume request that has no parameters of its own and skips play-state
 * sync; the reply decodes into a list of consume notifications for OnResponse.
 */
namespace Server {
using System;
using System.Collections.Generic;
using Game;
using Zenmetor.JSON;

public class Cmd_consumeTJCurrency : Cmd {
	
	public Action<Response> OnResponse;
	
	public Cmd_consumeTJCurrency(Request.Parameters args) {
		this.BuildRequest(new Request { parameters = args });
	}
	
	public override string GetCode() {
		return "csmtj";
	}
	
	protected override CmdFlow GetFlow() {
		return CmdFlow.Exchange;
	}
    
    public override bool IsPlayStateSynchronizationRequired() {
        return false;
    }
	
	protected override object BuildResponse(string response) {
		return JSONCodec.Decode<Response>(response);
    }
	
	protected override void HandleResponse() {
		if (this.OnResponse != null) this.OnResponse((Response)response);
	}

	/* Command model */
	public class Request : CmdRequest {
		public string command = "consumeTJCurrency";
		public Parameters parameters;

		/// <summary>
		/// Still runs the base constructor, so the request carries Env.version even though this
		/// class declares no fields.
		/// </summary>
		public new class Parameters : Cmd.Parameters {

		}
	}

	public class Response {
		public List<TapjoyConsumeNotification> notifications;
	}
}
}
