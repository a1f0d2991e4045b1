/*
 * Drives the shared Telbeto client for the online service. Initialize registers log, disconnect
 * and exception handlers; Connect clears the connection flag, opens the client and starts a
 * delayed authentication that sets CONNECTION_ESTABLISHED on success. A disconnect calls Connect
 * again, while an exception or failed authentication calls ReConnect, which also reinitializes
 * with the Env.ids codes. Update calls Think only while the service is running, and the request
 * methods pass their callbacks through with timeouts from Env.netflow. TelbeToOffline overrides
 * initialization, authentication, polling and messaging with immediate local results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using zenmetor.Telbeto;
using UnityEngine;
using Debug = UnityEngine.Debug;
using System.Text;
using Game;

namespace Services
{
	/// <summary>
	/// Client for the online backend: connection, authentication, leaderboards, e-mail linking and
	/// user reset, on the shared Telbeto singleton.
	/// </summary>
	public class TelbeTo: Service
	{
		public Action OnTelbeToDisconnect;
		public Action<Exception, List<StackFrame>> OnTelbeToException;
		
		/// <summary>
		/// Seconds ResetUser waits for an answer before it returns.
		/// </summary>
		private const float timeoutS = 5.0f;
		
		/// <summary>
		/// Set only by the authentication success handler; cleared by Connect and by both failure
		/// handlers.
		/// </summary>
		public FlagsWrapper<State> state = new FlagsWrapper<State>();
		[Flags]
		public enum State
		{
			CONNECTION_ESTABLISHED = 1 << 0
		}
		
		/// <summary>
		/// Stored by Initialize and sent with every CGS message.
		/// </summary>
		private String cgsServerCode;

		/// <summary>
		/// Attribute names passed to LoginEmail; only filled after authentication succeeds, so it
		/// is null before then.
		/// </summary>
		List<String> conflictAttributeNames;
		/// <summary>
		/// Set by OnConflict to a conflicting player other than the current one; the last such
		/// entry wins.
		/// </summary>
		string playerToKeep;
		
		/// <summary>
		/// Pending authentication sequence; Authenticate terminates it before starting another, and
		/// every outcome sets it back to null.
		/// </summary>
		private ActionSequence authenticationOpp;

		public TelbeTo()
		{
		}
		
		/// <summary>
		/// Restart calls this again each time, so the server code always becomes Env.ids.cgsCode
		/// after a reconnect.
		/// </summary>
		public virtual void Initialize(String cgsServerCode, String gameCode)
		{
			this.cgsServerCode = cgsServerCode;
			zenmetor.Telbeto.Telbeto.Instance.InitTelbeto(gameCode,
			                               null,
			                               Handle_TelbetoLogMessage,
			                               Handle_TelbetoDisconnect,
			                               Handle_TelbetoException,
			                               Env.ids.telbetoEndpoint
			                               );
		}
		
		/// <summary>
		/// The handler gets its result later through the library callback while AUTHENTICATING, or
		/// at once with true or false for the other two handled states.
		/// </summary>
		public virtual void AttemptAuthentication(Action<bool> Handle_AuthenticationResult, float timeout)
		{
			AuthenticationState authenticationState = 
				zenmetor.Telbeto.Telbeto.Instance.AuthenticatePlayer(
					(success) =>
					{
						LangUtils.InvokeEvent(Handle_AuthenticationResult, success);
					},
					timeout
				);
			switch(authenticationState)
			{
			case AuthenticationState.AUTHENTICATING:
				{
					break;
				}
			case AuthenticationState.ALREADY_AUTHENTICATED:
				{
					LangUtils.InvokeEvent(Handle_AuthenticationResult, true);
					break;
				}
			case AuthenticationState.ERROR:
				{
					LangUtils.InvokeEvent(Handle_AuthenticationResult, false);
					break;
				}
			}
		}
		
		private void Handle_TelbetoLogMessage(string messageText, LogLevel logLevel, int systemId)
		{
		}
		
		/// <summary>
		/// Subscribers hear of the disconnect first; then Connect runs without reinitializing.
		/// </summary>
		private void Handle_TelbetoDisconnect(DisconnectReason reason)
		{
			LangUtils.InvokeEvent(OnTelbeToDisconnect);
			
			Connect();
		}
		
		/// <summary>
		/// Unlike a disconnect, an exception goes through ReConnect, which reinitializes before
		/// connecting.
		/// </summary>
		private void Handle_TelbetoException(Exception ex, List<StackFrame> stackFrames)
		{
			LangUtils.InvokeEvent(OnTelbeToException, ex, stackFrames);
			
			ReConnect();
		}

		public override void Update()
		{
			base.Update();
			
			if(this.srvState == SrvState.Running)
			{
				zenmetor.Telbeto.Telbeto.Instance.Think();
			}
		}

		/// <summary>
		/// The library's message object is returned directly and the completion callback does
		/// nothing.
		/// </summary>
		public virtual CustomGameServerMessageMessage SendCGSMessage(String requestBody)
		{
			return zenmetor.Telbeto.Telbeto.Instance.CustomGameServerMessage(
				requestBody,
				cgsServerCode,
				(msg) => {},
				timeout: Env.netflow.GetOperationTimeout(OperationCode.TelbeToCGSMessage)
			);
		}
		
		public virtual void GetLeaderboardEntriesByRankRange(String leaderboardTelbeToId, long from, long to, Action<GetLeaderboardEntriesByRankRangeMessage> onResponse)
		{
			zenmetor.Telbeto.Telbeto.Instance.GetLeaderboardEntriesByRankRange(
				leaderboardTelbeToId,
				from,
				to,
				EntityType.PLAYER,
				msg => LangUtils.InvokeEvent(onResponse, msg),
				Env.netflow.GetOperationTimeout(OperationCode.TelbeToLBEntriesByRankRange)
			);
		}
		
		/// <summary>
		/// Asks only for the current player's entry, so playerInfo must come from an earlier
		/// authentication.
		/// </summary>
		public virtual void GetLeaderboardPlayerEntry(String leaderboardTelbeToId, Action<GetLeaderboardEntriesMessage> onResponse)
		{
			zenmetor.Telbeto.Telbeto.Instance.GetLeaderboardEntries(
				leaderboardTelbeToId,
				new List<string>()
				{
					zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId
				},
				EntityType.PLAYER,
				msg => LangUtils.InvokeEvent(onResponse, msg),
				Env.netflow.GetOperationTimeout(OperationCode.TelbeToLBPlayerEntry)
			);
		}
		
		private void Authenticate()
		{
			if(authenticationOpp != null)
			{
				authenticationOpp.Terminate();
			}
			authenticationOpp = new ActionSequence(
				new ActionDelaySec(1),//INFO: lets some delay before RAG request since the status file might be locked
				new Authentication(
					() => 
					{
						// On success: set the flag, record registration, build the conflict list
						// with "score", then link e-mails.
						state.Set(State.CONNECTION_ESTABLISHED);
						RegisterIfNotYet();
						conflictAttributeNames = new List<string>();
						conflictAttributeNames.Add("score");
						SendEmailtoTelbeTo();
						authenticationOpp = null;
					}, 
					() =>
					{
						// Both failure outcomes clear the flag and restart the whole connect
						// cycle.
						state.Reset(State.CONNECTION_ESTABLISHED);
						authenticationOpp = null;
						ReConnect();
					}, 
					() =>
					{ 
						state.Reset(State.CONNECTION_ESTABLISHED);
						authenticationOpp = null;
						ReConnect();
					}
				)
			);
			authenticationOpp.Start();
		}
		
		private void RegisterIfNotYet()
		{
			// Check if user is already registered, if not register him.
			var registered = PlayerPrefs.GetString("Registered", string.Empty);
			if (registered == string.Empty)
			{
				// Only a local PlayerPrefs flag; Save writes it to disk at once.
				PlayerPrefs.SetString("Registered", "True");
				PlayerPrefs.Save();
			}
		}
		
		public void Connect()
		{
			// Cleared first so IsConnectionEstablished stays false until the new authentication
			// succeeds.
			state.Reset(State.CONNECTION_ESTABLISHED);
			TelbetoClient.Instance.Connect();
			Authenticate();
		}
		
		public void ReConnect()
		{
			Restart();
		}

		public bool IsConnectionEstablished()
		{
			return state.Has(State.CONNECTION_ESTABLISHED);
		}
		
		public void Restart()
		{
			Initialize(Env.ids.cgsCode, Env.ids.gameCode);
			
			Connect();
		}
		
		private void Log(string message)
		{
		}

		// Response indicator
		private bool haveAnswer;
		
		/// <summary>
		/// The callback sets haveAnswer whether or not deletion succeeded, which ends ResetUser's
		/// wait.
		/// </summary>
		private void ResetTelbetoUser()
		{
			zenmetor.Telbeto.Telbeto.Instance.DeleteAllAttributes(zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId, deleteAllAttributesMessage =>
			{
				haveAnswer = true;
				Log("Response succeeded: " + deleteAllAttributesMessage.succeeded);
			});
		}
		
		/// <summary>
		/// Blocks the caller until a callback sets haveAnswer or timeoutS passes. If not
		/// authenticated, it initializes the library with handlers that end the wait on error-level
		/// logs, disconnects and exceptions.
		/// </summary>
		public virtual void ResetUser()
		{
			Log("Starting");
			// Reset response indicator
			haveAnswer = false;
			
			// Mark start time
			var startTime = Time.realtimeSinceStartup;
			
			if (!zenmetor.Telbeto.Telbeto.Instance.IsAuthenticated())
			{
				// Authenticate user
				zenmetor.Telbeto.Telbeto.Instance.InitTelbeto(
					Env.ids.gameCode,
					null,
					(messageText, logLevel, systemId) =>
					{
						if (logLevel == LogLevel.LOG_LEVEL_ERROR)
						{
							Log(messageText);
							haveAnswer = true;
						}
					},
					(reason) =>
					{
						Log("Disconnected: " + reason);
						haveAnswer = true;
					},
					(exception, stackTrace) =>
					{
						var errorMessage = new StringBuilder();
						foreach (var frame in stackTrace)
						{
							errorMessage.AppendLine(frame.ToString());
						}
						Log("Network error: " + exception.Message + ", stackTrace: " + errorMessage);
						haveAnswer = true;
					},
					Env.ids.telbetoEndpoint
				);
				
				// Do some stuff with TelbeTo such as resetting data, and waiting for response
				zenmetor.Telbeto.Telbeto.Instance.AuthenticatePlayer(
					success =>
					{
						if (!success)
						{
							Log("Auth error");
							haveAnswer = true;
							return;
						}
						ResetTelbetoUser();
					});
			}
			else
			{
				ResetTelbetoUser();
			}
			
			// Spin until there's an answer or 5 seconds timeout
			while (!haveAnswer)
			{
				// Polls the library on each pass, as Update does.
				zenmetor.Telbeto.Telbeto.Instance.Think();
				// If response times out, abort. Taking longer than 5 seconds is meh, but not buggy
				if (Time.realtimeSinceStartup - startTime >= timeoutS)
				{
					Log("Timeout");
					return;
				}
			}
		}
		
		public void Shutdown()
		{
			zenmetor.Telbeto.Telbeto.Instance.Disconnect();
		}
		
		public void SendEmailtoTelbeTo()
		{
			// Uses the device's account e-mails and conflictAttributeNames, which is only set
			// after authentication succeeds.
			zenmetor.Telbeto.Telbeto.Instance.LoginEmail(AJavaTools.DeviceInfo.GetAccountEmails(), "password", 
			                                OnComplete, OnConflict, 
			                                conflictAttributeNames
			                                );
		}
		
		private void OnComplete(bool success)
		{
			if(success){
				Debug.Log("Email successful attached!");
			}
			else{
				Debug.Log("Email failed attached!");
			}
		}
		
		private void OnConflict(List<PlayerAndAttributes> playerAttributesList)
		{
			Debug.Log("A conflict has occurred on the following player attributes" + "\n"
	              + "***********************************************************************");
			foreach (var playerAndAttributes in playerAttributesList)
			{
				Debug.Log("  Player ID: " + playerAndAttributes.playerInfo.playerId + "\n"
		                  	+ "  NickName: " + playerAndAttributes.playerInfo.nickName);
				// The current player's own entry is logged but not recorded.
				if(playerAndAttributes.playerInfo.playerId != zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId)
				{
					playerToKeep = playerAndAttributes.playerInfo.playerId;
				}
				
				foreach (var attribute in playerAndAttributes.attributes)
				{
					Debug.Log("    Name: " + attribute.name + "\n"
			          + "    Value: " + attribute.value);
				}
			}
		}
		
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger() { SetLoggerName("GlobalLogger.TelbeTo"); }
		}
	}
	
	/// <summary>
	/// Overrides only initialization, authentication, Update and SendCGSMessage; Connect, Restart,
	/// ResetUser and the leaderboard methods are inherited unchanged. SendCGSMessage returns null
	/// here, so its callers must accept null.
	/// </summary>
	public class TelbeToOffline: TelbeTo
	{
		public TelbeToOffline()
		{
		}
		
		public override void Initialize(String cgsServerCode, String gameCode)
		{
			return;
		}
		
		public override void AttemptAuthentication(Action<bool> Handle_AuthenticationResult, float timeout)
		{
			LangUtils.InvokeEvent(Handle_AuthenticationResult, true);
		}

		public override void Update()
		{
			return;
		}
		
		public override CustomGameServerMessageMessage SendCGSMessage(String requestBody)
		{
			return null;
		}
	}
}
