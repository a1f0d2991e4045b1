/*
 * Fetches content once the connection is up and stores the A/B group and reference in Env, as an
 * Operation that reports to Env.netflow. Start resets the error, then a timeout sequence waits one
 * frame, shows the modal blocker and starts the operation sequence; when the delay ends it fails
 * with AuthenticationTimeout only if the operation is still started and the connection was never
 * seen. Each DCPGetContent callback ends in FinishWithSucceed or FinishWithError, and once the
 * operation is terminated both of these only close the blocker.
 */
using Zenmetor.Localization;
using System;

namespace Services
{
	public class DCPUpdate : Operation
	{
		private OperationError				error;
		private GameAction					operationSequence;
		/// <summary>
		/// Set once the connection trigger passes; after that the timeout step no longer fails the
		/// operation, so a slow content fetch is left to DCPGetContent's own callbacks.
		/// </summary>
		private bool						authenticated;
		private GameAction					timeoutSequence;

		public DCPUpdate()
		{
		}

		public override string GetPrintout()
		{
			return base.GetPrintout();
		}

		public override void Start()
		{
			base.Start();
			Reset();

			status.Set(Status.EXECUTING);

			timeoutSequence = new ActionSequence(
				new ActionWait1Frame(),
				new ActionCall(delegate {
					EnterModalMode(string.Empty);
					AttemptOperation();
				}),
				new ActionDelaySec(Env.netflow.GetOperationTimeout(OperationCode.DCPUpdate)),
				new ActionCall(delegate {
					if(actionState == ActionState.Started && !authenticated) {
						error.failCode = OperationFailCode.AuthenticationTimeout;
						FinishWithError();
					}
				})
			);
			timeoutSequence.Start();
		}

		private void Reset()
		{
			authenticated = false;
			// A fresh error on every Start means a retry never carries the previous fail code,
			// message or printout.
			error = new OperationError() {
				oppCode = OperationCode.DCPUpdate
			};
		}

		public override void Retry()
		{
			base.Retry();
			Start();
		}

		private void AttemptOperation()
		{
			operationSequence = new ActionSequence(
				new ActionCall(delegate {
					operationStatusLabel.text = Zenmetor.Localization.Strings.GetParticularString("Message when game tries to connect to server", "Authenticating...");
				}),
				new ActionTrigger(delegate { return Env.telbeto.IsConnectionEstablished(); }),
				new ActionCall(delegate {
					authenticated = true;
				}),
				new DCPGetContent(
		            delegate(DCPGetContent.Result result) {
		                Env.ab_group = result.ABTestingVairiantId;
		                Env.play.AssignReference(result.reference);
                        if (result.reference_override != null)
                        {
                            Env.play.AssignReferenceOverride(result.reference_override);
                        }
		                FinishWithSucceed();
					},
					delegate {
						error.failCode = OperationFailCode.DCPClientObsolete;
						FinishWithError();
					},
					delegate {
						error.failCode = OperationFailCode.DCPClientDeprecated;
						FinishWithError();
					},
					delegate {
						error.failCode = OperationFailCode.DCPConfigsFailed;
						FinishWithError();
					},
					delegate(Exception exception) {
						error.failCode = OperationFailCode.DCPFailed;
						error.message = exception.Message;
						// The exception message is kept whole in message and abbreviated into
						// errCodeStringed; the stack trace goes to printout.
						error.errCodeStringed = LangUtils.AsAbbreviature(error.message);
						error.printout = "StackFrames: " + exception.StackTrace;
						FinishWithError();
					},
					operationStatusLabel
				)
			);
			operationSequence.Start();
		}

		protected override void Release()
		{
			base.Release();
		}

		private void TerminateOperation()
		{
			// Both are null-checked because operationSequence is built only one frame after Start,
			// and neither exists before the first Start.
			if(operationSequence != null) {
				operationSequence.Terminate();
			}
			if(timeoutSequence != null) {
				timeoutSequence.Terminate();
			}
		}

		public override void Terminate()
		{
			base.Terminate();
			TerminateOperation();
		}

		private void FinishWithSucceed()
		{
			LeaveModalMode();

			if(actionState == ActionState.Terminated) {
				return;
			}

			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.SUCCEEDED);
			Env.netflow.HandleOperationSucceed(this);

			Finish();
			LangUtils.InvokeEvent(OnSucceed);
		}

		private void FinishWithError()
		{
			LeaveModalMode();

			// A terminated operation is not reported to Env.netflow; only the blocker is closed.
			if(actionState == ActionState.Terminated) {
				return;
			}

			// Stopping both sequences here keeps the timeout step from reporting a second failure.
			TerminateOperation();

			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.FAILED);
			Env.netflow.HandleOperationException(this, error);

			Finish();
		}
	}
}
