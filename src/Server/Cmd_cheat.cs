/*
 * Sends a Cheat to the server as a Directive command and passes the decoded Response to OnResponse
 * when a handler is set.
 */
namespace Server {
using System;
using Game;
using Zenmetor.JSON;

public class Cmd_cheat : Cmd {
	
	public Action<Response> OnResponse;
	
	public Cmd_cheat(Request.Parameters args) {
		this.BuildRequest(new Request { parameters = args });
	}
	
	public override string GetCode() {
		return "cheat";
	}
	
	protected override CmdFlow GetFlow() {
		return CmdFlow.Directive;
	}
    
    public override bool IsPlayStateSynchronizationRequired() {
        // A cheat that resets the user turns play-state sync off. Before a request is built, sync
        // stays on, and a request whose parameters or cheat is null throws NullReferenceException
        // here.
        if (this.request != null && ((Request)this.request).parameters.cheat.resetUser) return false;
        return true;
    }
	
	protected override object BuildResponse(string response) {
		return JSONCodec.Decode<Response>(response);
    }
	
	protected override void HandleResponse() {
		if (this.OnResponse != null) this.OnResponse((Response)response);
	}
    
    protected override void HandleDefaultResponse() {
        if (this.OnResponse != null) this.OnResponse(new Response{ result = "OK" });
    }

	/* Command model */
	public class Request : CmdRequest {
		public string command = "cheat";
		public Parameters parameters;

		public new class Parameters : Cmd.Parameters {
			public Cheat cheat;
		}
	}

	public class Response {
		public string result;
	}
}
}
