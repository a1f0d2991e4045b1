using UnityEngine;
using System;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
/// <summary>
/// Asks the server to validate a store receipt of productId; a refusal marks the transaction rejected.
/// </summary>
public class Cmd_validateIAP : Cmd {

	public class Request : CmdRequest {

		public string command = "validateIAP";
		public Parameters parameters;

		public class Parameters : Cmd.Parameters {
			public string ticket;
			public string productId;
		}

	}

	public class Response{
		public string result;
	}

	public Action<Response> OnResponse;

	public string associatedProductId;

	/// <summary>
	/// Set when the server refused the receipt.
	/// </summary>
	public bool transactionRejected;

	public Cmd_validateIAP(Request.Parameters args, string productId) {
		this.BuildRequest(new Request { parameters = args });
		this.associatedProductId = productId;
	}

	public override string GetCode() {
		return "valiap";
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

	protected override void HandleError(CustomGameServerMessageResponse response) {
		transactionRejected = true;
	}

	public override bool IsPlayStateSynchronizationRequired() {
		return false;
	}
}
}
