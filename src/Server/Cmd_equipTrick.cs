/*
 * Equips a trick, given by trickId, into a chosen TrickSlot as a Directive command, with
 * play-state sync left at the base default; OnResponse gets the decoded Response.
 */
namespace Server {
using System;
using Game;
using Zenmetor.JSON;

public class Cmd_equipTrick : Cmd {
	
	public Action<Response> OnResponse;
	
	public Cmd_equipTrick(Request.Parameters args) {
		this.BuildRequest(new Request { parameters = args });
	}
	
	public override string GetCode() {
		return "eqtr";
	}
	
	protected override CmdFlow GetFlow() {
		return CmdFlow.Directive;
	}
	
	protected override object BuildResponse(string response) {
		return JSONCodec.Decode<Response>(response);
    }
	
	protected override void HandleResponse() {
		if (this.OnResponse != null) this.OnResponse((Response)response);
	}
    
    protected override void HandleDefaultResponse() {
        // Invoked through ForceSucceed, this hands OnResponse a Response whose result is "OK".
        if (this.OnResponse != null) this.OnResponse(new Response{ result = "OK" });
    }

	/* Command model */
	public class Request : CmdRequest {
		public string command = "equipTrick";
		public Parameters parameters;

		public new class Parameters : Cmd.Parameters {
			public string trickId;
			public TrickSlot trickSlot;
		}
	}

	public class Response {
		public string result;
	}
}
}
