/*
 * Asks the server to change the player's nickname as a Question-flow command that skips play-state
 * sync; the decoded Response reports a Code result and may carry suggested names, and it is passed
 * to OnResponse when a handler is set.
 */
namespace Server {
using System;
using Game;
using Zenmetor.JSON;

public class Cmd_changeNickname : Cmd {
	
	public Action<Response> OnResponse;
	
	public Cmd_changeNickname(Request.Parameters args) {
		this.BuildRequest(new Request { parameters = args });
	}
	
	public override string GetCode() {
		return "chnn";
	}
	
	protected override CmdFlow GetFlow() {
		return CmdFlow.Question;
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
    
    protected override void HandleDefaultResponse() {
        // A new Response has the result OK, the enum's first value, and suggestedNames null.
        if (this.OnResponse != null) this.OnResponse(new Response());
    }

	/* Command model */
	public class Request : CmdRequest {
		public string command = "changeNickname";
		public Parameters parameters;

		public new class Parameters : Cmd.Parameters {
			public string nickname;
		}
	}

	public class Response {
		public Code result;
		public string[] suggestedNames;
		
		public enum Code {
			OK,
			PLAYER_ALREADY_EXISTS,
			INVALID_NICKNAME
		}
	}
}
}
