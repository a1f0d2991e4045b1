/*
 * Sends forceTrickGradeDelivering with a single trick grade id as a Directive, and passes the
 * decoded result string to OnResponse. HandleDefaultResponse reports "OK" without reading a server
 * reply.
 */
using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
public class Cmd_forceTrickGradeDelivering : Cmd {

	public class Request : CmdRequest {

		public string command = "forceTrickGradeDelivering";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {

			public string trickGradeId;

		}

	}
	
	public class Response{
		
		public string result;
		
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_forceTrickGradeDelivering(Request.Parameters args) {
		
		this.BuildRequest(new Request { parameters = args });
	
	}
	public override string GetCode() {
	
		return "frctrg";
	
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
	
	/// <summary>
	/// Builds a new Response on each call, with result fixed to "OK".
	/// </summary>
	protected override void HandleDefaultResponse() {
	
		if(OnResponse != null)
			OnResponse(new Response { result = "OK" });
		
	}

}
}
