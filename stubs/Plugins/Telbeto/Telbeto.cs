// Stand-in for the Telbeto online client (zenmetor.Telbeto.Telbeto): it reaches no address, stays signed out and fails every request.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace zenmetor.Telbeto
{
	/// <summary>
	/// The game's connection to its backend. This stand-in is not a client: it opens no connection,
	/// so AuthenticatePlayer answers ERROR (after an error line to the log handler) and every request
	/// ends unsucceeded with ErrorType.NOT_CONNECTED. As with a real client, a request's outcome and
	/// its callback arrive from Think, which the game calls every frame; a client never initialized
	/// (InitTelbeto) can't send, so its request fails at once. The disconnect and exception
	/// handlers are never called: nothing is ever connected, so nothing drops.
	/// </summary>
	public class Telbeto
	{
		/// <summary>The sub-system number given with this stand-in's log lines.</summary>
		public const int StandInSystemId = 0;

		static Telbeto instance;

		Action<string, LogLevel, int> onLogMessage;
		bool initialized;
		readonly List<Action> pending = new List<Action>();

		protected Telbeto()
		{
			playerInfo = new PlayerInfo();
		}

		public static Telbeto Instance
		{
			get
			{
				if (instance == null) instance = new Telbeto();
				return instance;
			}
		}

		/// <summary>Nobody signs in, so the record stays empty: playerId and nickName are null.</summary>
		public PlayerInfo playerInfo { get; private set; }

		/// <summary>Keeps the log handler (a later call replaces it). Requests already made stay pending.</summary>
		public void InitTelbeto(string gameCode, FacebookWrapper facebook, Action<string, LogLevel, int> onLogMessage, Action<DisconnectReason> onDisconnect, Action<Exception, List<StackFrame>> onException, Endpoint endpoint)
		{
			this.onLogMessage = onLogMessage;
			initialized = true;
		}

		/// <summary>
		/// Returns ERROR at once and never calls onResult, as the caller expects for that state;
		/// the failure is also written to the log handler.
		/// </summary>
		public AuthenticationState AuthenticatePlayer(Action<bool> onResult, float timeout = 0f)
		{
			Log(LogLevel.LOG_LEVEL_ERROR, "Telbeto: cannot authenticate, no connection (this build reaches no server)");
			return AuthenticationState.ERROR;
		}

		public bool IsAuthenticated()
		{
			return false;
		}

		/// <summary>Delivers the outcomes of the requests made since the last call.</summary>
		public void Think()
		{
			if (pending.Count == 0) return;
			Action[] due = pending.ToArray();
			pending.Clear();
			foreach (Action deliver in due) deliver();
		}

		/// <summary>Nothing is connected, so there is nothing to close and no disconnect is reported.</summary>
		public void Disconnect()
		{
		}

		public CustomGameServerMessageMessage CustomGameServerMessage(string requestBody, string serverCode, Action<CustomGameServerMessageMessage> onResponse, float timeout = 0f)
		{
			CustomGameServerMessageMessage message = new CustomGameServerMessageMessage(this, onResponse);
			FailLater(message, () => { if (onResponse != null) onResponse(message); });
			return message;
		}

		public GetLeaderboardEntriesMessage GetLeaderboardEntries(string leaderboardId, List<string> entityIds, EntityType entityType, Action<GetLeaderboardEntriesMessage> onResponse, float timeout = 0f)
		{
			GetLeaderboardEntriesMessage message = new GetLeaderboardEntriesMessage();
			FailLater(message, () => { if (onResponse != null) onResponse(message); });
			return message;
		}

		public GetLeaderboardEntriesByRankRangeMessage GetLeaderboardEntriesByRankRange(string leaderboardId, long fromRank, long toRank, EntityType entityType, Action<GetLeaderboardEntriesByRankRangeMessage> onResponse, float timeout = 0f)
		{
			GetLeaderboardEntriesByRankRangeMessage message = new GetLeaderboardEntriesByRankRangeMessage();
			FailLater(message, () => { if (onResponse != null) onResponse(message); });
			return message;
		}

		public DeleteAllAttributesMessage DeleteAllAttributes(string playerId, Action<DeleteAllAttributesMessage> onResponse)
		{
			DeleteAllAttributesMessage message = new DeleteAllAttributesMessage();
			FailLater(message, () => { if (onResponse != null) onResponse(message); });
			return message;
		}

		/// <summary>Answers onComplete(false) from the next Think; onConflict is never called.</summary>
		public void LoginEmail(string email, string password, Action<bool> onComplete, Action<List<PlayerAndAttributes>> onConflict, List<string> conflictAttributeNames)
		{
			pending.Add(() => { if (onComplete != null) onComplete(false); });
		}

		internal void FailLater(TelbetoMessage message, Action deliver)
		{
			Action fail = () =>
			{
				if (message.cancelled) return;
				message.Fail();
				deliver();
			};
			if (initialized) pending.Add(fail);
			else fail();
		}

		internal void Log(LogLevel level, string text)
		{
			if (onLogMessage != null) onLogMessage(text, level, StandInSystemId);
		}
	}
}
