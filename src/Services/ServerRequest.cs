/*
 * Runs one server command as a network operation, with a deadline, retry rules and error
 * reporting. Start resets the counters and error, may show a modal status message, calls
 * AttemptSend, then waits the configured timeout. If the operation is still in the Started state
 * by then, it fails with an operation or authentication timeout. AttemptSend waits for a
 * connection, sends or resends the command, and waits for a response or failure. On failure it
 * sorts the telbeto error into a scheduled retry or a finish. FinishWithSucceed and
 * FinishWithError update the status flags and report to Env.netflow.
 */
using System;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.Localization;
using Zenmetor.Plugins.ASocial;
using Server;
using UnityEngine;
using MaintenanceState = Services.DCPGetEnvironment.Result.MaintenanceState;


namespace Services
{
	public class ServerRequest : Operation
	{
		/// <summary>
		/// The command being carried; its state, flow and response are read after each send to
		/// decide the outcome.
		/// </summary>
		private Server.Cmd cgsCmd;
		private OperationError error;
		/// <summary>
		/// Reset at each Start. totalSendAttempts counts every send on every path; the other three
		/// cap their own retry branches.
		/// </summary>
		private int totalSendAttempts;
		private int timeoutSendAttempt;
		private int markSendAttempts;
		private int dupWaitingSendAttempts;

		/// <summary>
		/// With 2, a TIMEOUT error reconnects and resends twice, and the third TIMEOUT ends the run
		/// as not retryable.
		/// </summary>
		private int MAX_TIMEOUT_SEND_ATTEMPTS = 2;
		private int MAX_MARK_SEND_ATTEMPTS = 2;
		private int MAX_DUP_WAITING_SEND_ATTEMPTS = 2;
		/// <summary>
		/// The check uses &gt;, so five failed sends still lead to another attempt, and the sixth
		/// failed send ends the run.
		/// </summary>
		private const int MAX_TOTAL_SEND_ATTEMPTS = 5;

		/// <summary>
		/// Reset does not clear this, so it carries into the next Start after Retry. When true,
		/// that run's first send uses ReSend. Only a Directive command that runs out of
		/// DUPLICATE_TRANSACTION_WAITING retries sets it true.
		/// </summary>
		private bool useResendOnStart;
		/// <summary>
		/// Holds the live send sequence or the pending delayed retry; AttemptSend terminates the
		/// old one before replacing it.
		/// </summary>
		private GameAction attemptAction;
		private GameAction oppAction;
		/// <summary>
		/// Becomes true only once a connection is established and a send begins; the deadline uses
		/// it to pick the timeout code.
		/// </summary>
		private bool authenticated;

		/// <summary>
		/// Error types of each failed response, in order; FinishWithError prefixes them to the
		/// printout.
		/// </summary>
		private List<ErrorType> issuesChain = new List<ErrorType>();

		public ServerRequest(Server.Cmd cgsCmd)
		{
			this.cgsCmd = cgsCmd;
		}

		public override string GetPrintout()
		{
			return base.GetPrintout()+ " | " +cgsCmd.GetPrintout();
		}

		public override string GetDebugInfo()
		{
			// For example, a type named Cmd_validateIAP yields "validateIAP".
			return cgsCmd.GetType().Name.Replace("Cmd_", string.Empty);
		}

		public override void Start()
		{
			base.Start();
			// Clears counters and the chain from an earlier run, so a retried operation gets its
			// full attempt budget again.
			Reset();

			status.Set(Status.EXECUTING);

			oppAction =
				new ActionSequence(
					new ActionCall(() =>
                    {
                        string message = cgsCmd.GetStatusMessage();
                        message = message == null ? string.Empty : message;

                        if (!string.IsNullOrEmpty(message))
                        {
                            EnterModalMode(message);
                        }

					    AttemptSend();
					}),
					new ActionDelaySec(Env.netflow.GetOperationTimeout(OperationCode.ServerRequest)),
					new ActionCall(() =>
					{
						if(actionState == ActionState.Started)
						{
							// When false, no connection was established before the deadline, so
							// nothing was sent.
							if(authenticated)
							{
								error.failCode = OperationFailCode.OperationTimeout;
								error.canBeRetried = true;
								FinishWithError();
							}
							else
							{
								error.failCode = OperationFailCode.AuthenticationTimeout;
								error.canBeRetried = true;
								FinishWithError();
							}
						}
					}));

			oppAction.Start();
		}

		private void Reset()
		{
			totalSendAttempts = 0;
			timeoutSendAttempt = 0;
			markSendAttempts = 0;
			dupWaitingSendAttempts = 0;
			authenticated = false;
			issuesChain.Clear();
			// Retryable by default; the failure branches override this and set failCode.
			error = new OperationError{oppCode = OperationCode.ServerRequest, canBeRetried = true};
		}

		public override void Retry()
		{
			base.Retry();
			// Reconnecting first means the new run's AttemptSend waits for a fresh connection.
			Env.telbeto.ReConnect();
			Start();
		}

		private void AttemptSend()
		{
			AttemptSend(false);
		}

		private void AttemptSend(bool forceUsingSend)
		{
			// Keeps only one send sequence or delayed retry alive at a time.
			if(attemptAction != null) attemptAction.Terminate();

			attemptAction =
				new ActionSequence(
					//wait for connection constructed
					new ActionTrigger(() => Env.telbeto.IsConnectionEstablished()),

					//send
					new ActionCall(() =>
					{
						authenticated = true;
						totalSendAttempts++;
						// With forceUsingSend false and useResendOnStart false, the first send
						// uses Send and each later send uses ReSend; forceUsingSend always picks
						// Send.
						if(forceUsingSend)
						{
							this.cgsCmd.Send();
						}
						else if(totalSendAttempts == 1 &&  useResendOnStart)
						{
							this.cgsCmd.ReSend();
						}
						else if(totalSendAttempts == 1 && !useResendOnStart)
						{
							this.cgsCmd.Send();
						}
						else
						{
							this.cgsCmd.ReSend();
						}
					}),

					//wait for send result
					new ActionTrigger(() => (cgsCmd.state == Server.CmdState.Failed || cgsCmd.state == Server.CmdState.ReceivedResponse)),
					new ActionConditional(() => cgsCmd.state == Server.CmdState.ReceivedResponse,

						new ActionCall(() =>
						{
							FinishWithSucceed();
						}),

						new ActionSequence(
							//a server command failed by an internal reason
							new ActionCall(() =>
							{
								// Runs only when the command state is Failed; the response's
								// errorType and description drive every branch below.
								zenmetor.Telbeto.CustomGameServerMessageResponse response = this.cgsCmd.telbetoCGSMessage.response;
								error.telbetoErrCode = this.cgsCmd.telbetoCGSMessage.response.errorType;
								error.message = this.cgsCmd.telbetoCGSMessage.response.description;
								issuesChain.Add(error.telbetoErrCode);

								#region Trying to handle the errors from telbeto
								// The global cap is checked first, so no branch below can retry
								// past it.
								if(totalSendAttempts > MAX_TOTAL_SEND_ATTEMPTS)
								{
									error.canBeRetried = false;
									FinishWithError();
								}
								else if(response.description.Contains("CGS_FAILURE: Invalid version"))
								{
									// Clearing useResendOnStart makes the first send of a retried
									// run a plain Send.
									error.failCode = OperationFailCode.ServerChangedVersion;
									error.canBeRetried = true;
									useResendOnStart = false;
									FinishWithError();
								}
								else if(response.description.Contains("CGS_FAILURE: Short maintenance"))
								{
									error.failCode = OperationFailCode.ServerMaintenance;
									// Replaces the server description with a localized message for
									// display.
									error.message = Strings.GetParticularString("Message", "Server Maintenance is being held for several minutes. Please, try again later");
									error.canBeRetried = false;
									useResendOnStart = false;
									FinishWithError();
								}
								else if(this.cgsCmd is Cmd_validateIAP && (this.cgsCmd as Cmd_validateIAP).transactionRejected)
								{
									// For a rejected IAP transaction, ALREADY_CONSUMED counts as
									// success.
									if(response.errorType == ErrorType.ALREADY_CONSUMED)
									{
										FinishWithSucceed();
									}
									else
									{
										error.failCode = OperationFailCode.IAPPurchaseValidationReject;
										error.canBeRetried = true;
										useResendOnStart = false;
										FinishWithError();
									}
								}//it should be after more strict check above
								else if(response.description.Contains("CGS_FAILURE: "))
								{
									// A CGS failure on a notification read is retried with a
									// forced Send 3 realtime seconds later, up to
									// MAX_MARK_SEND_ATTEMPTS times; any other command fails
									// without retry.
									if(this.cgsCmd is Cmd_markNotificationAsRead)
									{
										if(markSendAttempts < MAX_MARK_SEND_ATTEMPTS)
										{
											// Storing the delayed retry in attemptAction lets
											// Terminate cancel it.
											attemptAction =
												new ActionSequence(
													new ActionDelayRealtimeSec(3.0f),
													new ActionCall(() =>
													{
														markSendAttempts++;
														AttemptSend(true);
													}));
											attemptAction.Start();
										}
										else
										{
											error.failCode = OperationFailCode.ServerResponsedFail;
											error.canBeRetried = false;
											useResendOnStart = false;
											FinishWithError();
										}
									}
									else
									{
										error.failCode = OperationFailCode.ServerResponsedFail;
										error.canBeRetried = false;
										FinishWithError();
									}
								}
								else if(response.errorType == ErrorType.DUPLICATE_TRANSACTION_SUCCESS)
								{
									// A Directive is marked succeeded, a Question is sent again
									// with Send, and an Exchange fails without retry.
									switch(this.cgsCmd.flow)
									{
										case CmdFlow.Directive:
											this.cgsCmd.ForceSucceed();
											FinishWithSucceed();
											break;
										case CmdFlow.Question:
											AttemptSend(true);
											break;
										case CmdFlow.Exchange:
											error.failCode = OperationFailCode.ServerExchangeLost;
											error.message = "Actual CGS answer is unknown";
											error.canBeRetried = false;
											//for this case we do not want resend at all,
											//otherwise we will receive bad item ID with valid duplicate_transaction_success answer
											FinishWithError();
											break;
										default:
											throw new Exception("Unhandled state");
									}
								}
								else if(response.errorType == ErrorType.DUPLICATE_TRANSACTION_FAILURE)
								{
									error.failCode = OperationFailCode.ServerResponsedFail;
									error.message = "Actual CGS answer is unknown";
									error.canBeRetried = true;
									useResendOnStart = false;
									FinishWithError();
								}
								else if(response.errorType == ErrorType.DUPLICATE_TRANSACTION_WAITING)
								{
									// Retries after 3 realtime seconds, up to
									// MAX_DUP_WAITING_SEND_ATTEMPTS times, then fails with a code
									// chosen by the command's flow.
									if(dupWaitingSendAttempts < MAX_DUP_WAITING_SEND_ATTEMPTS)
									{
										attemptAction =
											new ActionSequence(
												new ActionDelayRealtimeSec(3.0f),
												new ActionCall(() =>
												{
													dupWaitingSendAttempts++;
													AttemptSend();
												}));
										attemptAction.Start();
									}
									else
									{
										switch(this.cgsCmd.flow)
										{
											case CmdFlow.Directive:
												error.failCode = OperationFailCode.ServerResponseTimeout;
												error.canBeRetried = true;
												// The retried run's first send then uses ReSend.
												useResendOnStart = true;
												break;
											case CmdFlow.Question:
												error.failCode = OperationFailCode.ServerResponseTimeout;
												error.canBeRetried = true;
												useResendOnStart = false;
												break;
											case CmdFlow.Exchange:
												error.failCode = OperationFailCode.ServerExchangeLost;
												error.canBeRetried = true;
												useResendOnStart = false;
												break;
										}
										FinishWithError();
									}
								}
								else if(error.telbetoErrCode == ErrorType.TIMEOUT)
								{
									if(timeoutSendAttempt < MAX_TIMEOUT_SEND_ATTEMPTS)
									{
										// Reconnects before resending, so the new attempt waits
										// for the fresh connection.
										Env.telbeto.ReConnect();
										timeoutSendAttempt++;
										AttemptSend();
									}
									else
									{
										error.failCode = OperationFailCode.TelbetoMessageError;
										error.canBeRetried = false;
										//as for the case above (success without resend) we need to miss any retries in that case
										FinishWithError();
									}
								}
								else
								{
									// Unrecognized errors resend at once, limited only by the
									// total cap above; these fields feed the final report if the
									// cap is hit.
									error.failCode = OperationFailCode.TelbetoMessageError;
									error.telbetoErrCode = this.cgsCmd.telbetoCGSMessage.response.errorType;
									error.message = this.cgsCmd.telbetoCGSMessage.response.description;
									AttemptSend();
								}
								#endregion
							})
							)
						)
					);

			attemptAction.Start();
		}

		public override void Terminate()
		{
			base.Terminate();
			TerminateOperation();
		}

		protected override void Release()
		{
			base.Release();
		}


		public override void Close()
		{
			base.Close();
			// Takes the command out of the queue, then reports the operation as succeeded.
			Env.cgs.RemoveFromQueue(cgsCmd);
			FinishWithSucceed();
		}

		private void TerminateOperation()
		{
			// Stops the command itself, then both action sequences.
			cgsCmd.Terminate();

			if(attemptAction != null)	attemptAction.Terminate();
			if(oppAction != null) oppAction.Terminate();
		}

		private void FinishWithSucceed()
		{
			LeaveModalMode();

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
			// A terminated operation reports nothing further.
			if(this.actionState == ActionState.Terminated) return;
			TerminateOperation();

			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.FAILED);

			error.source = this.cgsCmd.GetType().Name;
			error.errCodeStringed = cgsCmd.GetCode().ToUpper();
			if(error.failCode == OperationFailCode.ServerResponsedFail && !string.IsNullOrEmpty(error.message))
			{
				// For example, ServerResponsedFail with a message gets ":" plus the message's
				// upper-case abbreviation appended to the code.
				error.errCodeStringed += ":" + LangUtils.AsAbbreviature(error.message).ToUpper();
			}

			error.printout = cgsCmd.GetPrintout() + error.printout;
			if(issuesChain.Count > 0)
			{
				// For example, two timeouts give "ErrChain: TIMEOUT->TIMEOUT | " ahead of the
				// printout.
				error.printout = "ErrChain: "+LangUtils.JoinToString<ErrorType>(issuesChain, i => i.ToString(), "->") + " | "+ error.printout;
			}

			if(cgsCmd is Server.Cmd_validateIAP && error.failCode != OperationFailCode.IAPPurchaseValidationReject)
			{
				// Any IAP validation failure other than a reject is reported as
				// IAPPurchaseValidationFail.
				error.failCode = OperationFailCode.IAPPurchaseValidationFail;
			}

			Env.netflow.HandleOperationException(this, error);
			Finish();
		}

		public Server.Cmd GetCGSRequest()
		{
			return cgsCmd;
		}
	}
}
