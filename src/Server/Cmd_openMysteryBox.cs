/*
 * Opens the named mystery box on the server as an Exchange flow, without play state
 * synchronization. The decoded list of drop notifications goes to OnResponse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
public class Cmd_openMysteryBox : Cmd {

	public class Request : CmdRequest {

		public string command = "openMysteryBox";
		public Parameters parameters;
	
		public class Parameters : Cmd.Parameters {

			public string mysteryBox;

		}

	}
	
	public class Response{
		/// <summary>
		/// The list as decoded from the server reply. It can hold several drops from a single box.
		/// </summary>
		public List<Game.MysteryBoxDropNotification> drop;
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_openMysteryBox(Request.Parameters args) {
		this.BuildRequest(new Request { parameters = args });
	}
	public override string GetCode() {
		return "opmb";
	}

	protected override CmdFlow GetFlow() {
		return CmdFlow.Exchange;
	}
	
	protected override object BuildResponse(string response) {
		return JSONCodec.Decode<Response>(response);
	}

	/// <summary>
	/// The cast expects this.response to hold the Response that BuildResponse decodes. With no
	/// subscriber, the drops are dropped too.
	/// </summary>
	protected override void HandleResponse() {
		if(OnResponse != null)
			OnResponse((Response)this.response);
	}
	
	public override bool IsPlayStateSynchronizationRequired() {
		return false;
	}
	
}
}
