/*
 * Sends purchaseIAP with an iapId as a Directive, and passes the decoded result string to
 * OnResponse. HandleDefaultResponse reports "OK" without reading a server reply. The class is
 * marked Obsolete.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
[Obsolete] 
public class Cmd_purchaseIAP : Cmd {

	public class Request : CmdRequest {

		public string command = "purchaseIAP";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {

			public string iapId;

		}

	}
	
	public class Response{
		public string result;
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_purchaseIAP(Request.Parameters args) {
		
		this.BuildRequest(new Request { parameters = args });
	
	}
	public override string GetCode() {
		return "priap";
	}
	
	protected override CmdFlow GetFlow() {
		return CmdFlow.Directive;
	}
	
	protected override object BuildResponse(string response) {
	
		return JSONCodec.Decode<Response>(response);
		
	}
		
	/// <summary>
	/// The cast expects this.response to hold the Response that BuildResponse decodes. With no
	/// subscriber, nothing happens.
	/// </summary>
	protected override void HandleResponse() {
	
		if(OnResponse != null)
			OnResponse((Response)this.response);
		
	}
	
	protected override void HandleDefaultResponse() {
	
		if(OnResponse != null)
			OnResponse(new Response { result = "OK" });
		
	}

}
}
