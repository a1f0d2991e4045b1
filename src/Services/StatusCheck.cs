/*
 * Checks server environment status through a DCPGetEnvironment request, with a deadline. Start
 * waits one frame, enters modal mode, runs AttemptOperation and starts the deadline. If the
 * deadline passes while the check is still Started, it counts as success. A response either fails
 * for active maintenance or writes the leaderboard cap, PvP throttle and per-operation timeouts
 * into Env. Only maintenance and obsolete or deprecated client responses fail; a missing client
 * action or a request error also counts as success.
 */
using Zenmetor.Plugins.ASocial;
using UnityEngine;
using MaintenanceState = Services.DCPGetEnvironment.Result.MaintenanceState;

namespace Services
{
	public class StatusCheck : Operation
	{
		OperationError error;
		GameAction operationSequence;
		GameAction timeoutSequence;


		public StatusCheck()
		{}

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
				new ActionCall(() =>
				{
					EnterModalMode(string.Empty);
					AttemptOperation();
				}),
				new ActionDelaySec(Env.netflow.GetOperationTimeout(OperationCode.StatusCheck)),
				new ActionCall(() =>
				{
					if(actionState == ActionState.Started)
					{
						error.failCode = OperationFailCode.OperationTimeout;
						// The timeout code is recorded, but the check still succeeds, so a slow
						// reply lets the flow continue.
						FinishWithSucceed();
					}
				}));
			timeoutSequence.Start();
		}

		void Reset()
		{
			error = new OperationError{oppCode = OperationCode.StatusCheck};
		}

		public override void Retry()
		{
			base.Retry();
			Start();
		}

		void AttemptOperation()
		{
			operationSequence = new ActionSequence(
					new ActionCall(() =>
					{
						operationStatusLabel.text = Zenmetor.Localization.Strings.GetParticularString("Status message", "Connecting...");
					}),
					new DCPGetEnvironment(Env.ids.baseUrl,

					result =>
					{
						// Maintenance blocks the check only when
						// DCPGetEnvironment.CanAvoidMaintenance returns false.
						if(result.maintenanceState.status == MaintenanceState.Status.ON && !DCPGetEnvironment.CanAvoidMaintenance())
						{
							error.failCode = OperationFailCode.ServerMaintenance;
							error.message = Zenmetor.Localization.Strings.GetParticularString("System message", result.maintenanceState.message);
							FinishWithError();
						}
						else
						{
							Env.leaderboardCap = result.maintenanceState.leaderboardCap;

							int throttleSeed = 0;
							try
							{
								// A missing or unparsable stored dice value becomes 0. For
								// example, dice 30 and throttlePvP 50 lock PvP, and dice 50 does
								// not.
								throttleSeed = int.Parse(PlayerPrefs.GetString("PvPThrottleDice"));
							}
							catch(System.Exception)
							{
								throttleSeed = 0;
							}
							Env.pvpLockedByThrottle = throttleSeed < result.maintenanceState.throttlePvP;
							// When maintenance can be avoided, the PvP throttle is lifted too.
							if(DCPGetEnvironment.CanAvoidMaintenance()) Env.pvpLockedByThrottle = false;

							if(result.environmentState.timeouts != null)
							{
								foreach(var pair in result.environmentState.timeouts)
								{
									// Server-supplied timeouts replace the stored ones and set the
									// deadlines of later operations, including ServerRequest.
									Env.netflow.SetOperationTimeout(pair.Key, pair.Value);
								}
							}
							FinishWithSucceed();
						}
					},
					
					() =>
					{
						error.failCode = OperationFailCode.DCPClientObsolete;
						FinishWithError();
					},
					
					() =>
					{ 
						error.failCode = OperationFailCode.DCPClientDeprecated;
						FinishWithError();
					},

					() =>
					{
						//client_action not found
						FinishWithSucceed();			
					},

					exception =>
					{
						//dcp error
						FinishWithSucceed();
					},

					operationStatusLabel
					));

			operationSequence.Start();
		}

		protected override void Release()
		{
			base.Release();
		}

		void TerminateOperation()
		{
			if(operationSequence != null) operationSequence.Terminate();
			if(timeoutSequence != null) timeoutSequence.Terminate();
		}

		public override void Terminate()
		{
			base.Terminate();
			TerminateOperation();
		}

		void FinishWithSucceed()
		{
			LeaveModalMode();
			// A terminated check reports nothing further.
			if(actionState == ActionState.Terminated) return;
			TerminateOperation();
			
			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.SUCCEEDED);
			Env.netflow.HandleOperationSucceed(this);

			Finish();

			LangUtils.InvokeEvent(OnSucceed);
		}

		void FinishWithError()
		{
			LeaveModalMode();
			if(actionState == ActionState.Terminated) return;
			TerminateOperation();

			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.FAILED);
			Env.netflow.HandleOperationException(this, error);

			Finish();
		}
	}
}
