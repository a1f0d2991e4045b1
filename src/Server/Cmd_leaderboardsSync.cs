/*
 * Fetches leaderboard state as an Exchange flow, without play state synchronization, and passes
 * the decoded Response to OnResponse. The reply carries the last sync time, the active
 * leaderboards, and completion notifications for leaderboards that have finished.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using zenmetor;
using zenmetor.Telbeto;
using Zenmetor.JSON;

namespace Server {
public class Cmd_leaderboardsSync : Cmd {

	public class Request : CmdRequest {

		public string command = "leaderboardsSync";
		public Parameters parameters;
	
		/// <summary>
		/// Declares no fields of its own, so the caller passes an empty instance.
		/// </summary>
		public class Parameters : Cmd.Parameters {

		}

	}
	
	public class Response{
		public DateTime lastLeaderboardSync;
		public List<Game.LeaderboardInfo> activeLeaderboards;
		public List<Game.LeaderboardCompleteNotification> completedLeaderboards;
	}
	
	public Action<Response> OnResponse;
	
	public Cmd_leaderboardsSync(Request.Parameters args) {
		this.BuildRequest(new Request { parameters = args });
	}
	public override string GetCode() {
		return "lbsync";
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
		
	/// <summary>
	/// The cast expects this.response to hold the Response that BuildResponse decodes. With no
	/// subscriber, the reply is dropped.
	/// </summary>
	protected override void HandleResponse() {
		if(OnResponse != null)
			OnResponse((Response)this.response);
	}
}
}
