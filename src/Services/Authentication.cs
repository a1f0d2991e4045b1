
/*
 * Authenticates with retries: each attempt runs an AuthenticationAttempt inside an action
 * sequence, counts it, and then either raises the success callback and finishes, or waits a few
 * real-time seconds and starts a fresh sequence. The authenticated flag and the attempt counter
 * are shared by every attempt's closures, and opp always points at the newest sequence so
 * Terminate can stop it.
 */
using System;
using Strings = Zenmetor.Localization.Strings;


namespace Services
{
	internal class Authentication : GameAction 
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger ()
			{
				SetLoggerName("GlobalLogger.Authentication");
			}
		}

		const int MAX_AUTHENTICATION_ATTEMPTS = 2;
		const int AUTHENTICATION_RETRY_WAIT_SEC = 2;

		Action 	onAuthenticaionSuccess;
		Action 	onAuthenticaionFailed;

		bool authenticated = false;
		int  attemptsCount = 0;

		GameAction opp;

		public Authentication(Action onAuthenticaionSuccess, Action onAuthenticaionFailed, Action onTimeout)
		{
			this.onAuthenticaionSuccess = onAuthenticaionSuccess;
			this.onAuthenticaionFailed = onAuthenticaionFailed;
		}

		public override void Start()
		{
			Attempt();
		}

		/// <summary>
		/// Each retry builds a new sequence and replaces opp. With MAX_AUTHENTICATION_ATTEMPTS of
		/// 2, the first failure makes attemptsCount 1 and retries after 2 s. The second failure
		/// makes it 2 and raises the failure callback.
		/// </summary>
		void Attempt()
		{
			opp = new ActionSequence(
					new AuthenticationAttempt (
						()=>
						{
							authenticated = true;
						},
						null
					),
					//if opp succeeded everything is great, if not -- we re-try w/o initializing authentication again
					new ActionCall (
						() =>
						{
							attemptsCount++;
						}
					),
					new ActionConditional(
						()=>
						{
							return authenticated;
						},
						//opp was successful
						new ActionCall (
							() =>
							{
								LangUtils.InvokeEvent(onAuthenticaionSuccess);
								Finish();
							}
						),
						//opp was not successful
						new ActionSequence
						(
							new ActionDelayRealtimeSec(AUTHENTICATION_RETRY_WAIT_SEC),
							new ActionCall (
								() =>
								{
									if (attemptsCount == MAX_AUTHENTICATION_ATTEMPTS)
									{
										LangUtils.InvokeEvent(onAuthenticaionFailed);
										Finish ();
									}
									else
									{
										Attempt();
									}
								}
							)
						)
					)
				);
			opp.Start ();
		}

		public override void Terminate ()
		{
			base.Terminate ();
			// Terminates the opp field, which holds the sequence of the current attempt.
			if (actionState == ActionState.Started)
			{
				opp.Terminate();
			}
		}

		protected override void Release ()
		{
			base.Release ();
		}
	}
}
