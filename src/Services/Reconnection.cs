/*
 * Re-authenticates with retries in the same way as Authentication. Each attempt is counted;
 * success raises the success callback and finishes, while failure waits three real-time seconds
 * and builds a new sequence. Unlike Authentication, the sequence is started directly and not kept
 * in a field.
 */
using System;
using Strings 						= Zenmetor.Localization.Strings;

namespace Services
{
	internal class Reconnection : GameAction 
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger ()
			{
				SetLoggerName("GlobalLogger.Disconnection");
			}
		}

		const int MAX_AUTHENTICATION_ATTEMPTS = 3;
		const int AUTHENTICATION_RETRY_WAIT_SEC = 3;

		Action 	onReconnectionSuccess;
		Action 	onReconnectionFailed;

		bool authenticated = false;
		int  attemptsCount = 0;

		public Reconnection(Action onReconnectionSuccess, Action onReconnectionFailed, Action onTimeout)
		{
			this.onReconnectionSuccess = onReconnectionSuccess;
			this.onReconnectionFailed = onReconnectionFailed;
		}

		public override void Start()
		{
			Attempt();
		}

		/// <summary>
		/// Example: the first two failures raise attemptsCount to 1 and then 2, and each retries
		/// after 3 s. The third failure makes it equal MAX_AUTHENTICATION_ATTEMPTS (3) and raises
		/// the failure callback.
		/// </summary>
		void Attempt() 
		{
			new ActionSequence(
				new AuthenticationAttempt (
					() =>
					{
						authenticated = true;
					},
					null
				),
				new ActionCall (
					() =>
					{
						attemptsCount++;
					}
				),
				new ActionConditional (
					() =>
					{
						return authenticated;
					},
					new ActionCall (
						() =>
						{
							LangUtils.InvokeEvent(onReconnectionSuccess);
							Finish ();
						}
					),
					new ActionSequence (
						new ActionDelayRealtimeSec (AUTHENTICATION_RETRY_WAIT_SEC),
						new ActionCall (
							() =>
							{
								if (attemptsCount == MAX_AUTHENTICATION_ATTEMPTS) {
									LangUtils.InvokeEvent(onReconnectionFailed);
									Finish () ;
								} else {
									Attempt () ;
								}
							}
						)
					)
				)
			).Start();
		}
			
		protected override void Release ()
		{
			base.Release ();
		}
	}
}
