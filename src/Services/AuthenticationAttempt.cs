/*
 * Performs one authentication request through Env.telbeto, using the timeout Env.netflow gives for
 * the TelbeToAuthenticate operation. When the result arrives, the matching success or failure
 * callback is raised and then the action finishes, so a sequence containing it moves on only after
 * the callback has run.
 */
using System;

using zenmetor.Telbeto;
using Result 		= zenmetor.Telbeto.Result;


namespace Services
{
	internal class AuthenticationAttempt : GameAction 
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger ()
			{
				SetLoggerName("GlobalLogger.AuthenticationAttempt");
			}
		}

		Action 	onAuthenticaionAttemptSuccess;
		Action 	onAuthenticaionAttemptFailed;

		public AuthenticationAttempt(Action onAuthenticaionAttemptSuccess, Action onAuthenticaionAttemptFailed)
		{
			this.onAuthenticaionAttemptSuccess = onAuthenticaionAttemptSuccess;
			this.onAuthenticaionAttemptFailed = onAuthenticaionAttemptFailed;
		}

		public override void Start()
		{
			base.Start();
			Env.telbeto.AttemptAuthentication(Handle_AuthenticationResult, Env.netflow.GetOperationTimeout(OperationCode.TelbeToAuthenticate));
		}

		private void Handle_AuthenticationResult(bool success)
		{
			if (!success)
			{
				LangUtils.InvokeEvent(onAuthenticaionAttemptFailed);
				Finish();
			}
			else
			{
				LangUtils.InvokeEvent(onAuthenticaionAttemptSuccess);
				Finish();
			}
		}

		protected override void Release ()
		{
			base.Release ();
		}
	}
}
