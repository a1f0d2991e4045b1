/*
 * Runs network operations one at a time: a call that finds the service busy is queued in
 * pendingOperations, and each Operation reports back through HandleOperationSucceed or
 * HandleOperationException. Success clears the ongoing operation and starts the next queued one. A
 * failure leaves it ongoing, so the queue stays held while a dialog chosen by fail code offers
 * retry, restart, close or update. Failures can be deferred and replayed later by
 * EnableExceptionsHandling. FlushOperationsQueue waits behind one blocker until the queue drains,
 * and Restart drops all of this state.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Services
{
	public class Netflow : Service
	{
		[Flags]
		public enum Status
		{
			/// <summary>
			/// While set, a failure of the ongoing operation is held in pausedExceptionOpp/Err
			/// instead of showing a dialog; while FlushingOperations is set, EnterModalMode and
			/// LeaveModalMode do nothing, so the flush keeps its single blocker.
			/// </summary>
			DefferExceptionHandling = (1 << 0),
			FlushingOperations = (1 << 1)
		};

		[Flags]
		public enum FlushOptions
		{
			KillModalsAfterFlush = (1 << 0),
			CheckMaintenanceStatus = (1 << 1)
		};
		
		private enum ErrorBox
		{
			Retry,
			Restart,
			RetryOrRestart,
			RetryOrClose,
			Close,
			Update
		}

		/// <summary>
		/// Timeouts in seconds per operation code; GetOperationTimeout throws KeyNotFoundException
		/// for a code that is neither listed here nor added by SetOperationTimeout.
		/// </summary>
		private Dictionary<OperationCode, int> operationTimeouts = new Dictionary<OperationCode, int>() {
			{ OperationCode.TelbeToInit, 40 },
			{ OperationCode.DCPUpdate, 30 },
			{ OperationCode.StatusCheck, 20 },
			{ OperationCode.ServerRequest, 50 },
			{ OperationCode.IAPPurchase, 30 },
			{ OperationCode.TelbeToAuthenticate, 15 },
			{ OperationCode.TelbeToCGSMessage, 15 },
			{ OperationCode.TelbeToLBPlayerEntry, 20 },
			{ OperationCode.TelbeToLBEntriesByRankRange, 30 },
		};

		public FlagsWrapper<Status>				status = new FlagsWrapper<Status>();
		/// <summary>
		/// The one started operation; it stays set after a failure, so nothing else starts until
		/// HandleOperationSucceed or Restart clears it.
		/// </summary>
		private Operation						ongoingOperation;
		private MessageBox						errorMessageBox;
		private MessageBox						modalMessageBox;
		private List<Operation>					pendingOperations = new List<Operation>();

		private Operation						pausedExceptionOpp;
		private OperationError					pausedExceptionErr;
		private GameAction						flushingOperation;

		public void SetOperationTimeout(OperationCode opp, int maxTimeSec)
		{
			operationTimeouts[opp] = maxTimeSec;
		}

		public int GetOperationTimeout(OperationCode opp)
		{
			return operationTimeouts[opp];
		}

		public void FlushOperationsQueue(Action onFinished)
		{
			FlushOperationsQueue(onFinished, (FlushOptions)0);
		}

		public void FlushOperationsQueue(Action onFinished, FlushOptions flushOptions)
		{
			// Flushing re-enables exception handling first, so a failure held while handling was
			// deferred is shown now.
			EnableExceptionsHandling();

			FlagsWrapper<FlushOptions> options = new FlagsWrapper<FlushOptions>(flushOptions);
			if(options.Has(FlushOptions.CheckMaintenanceStatus)) {
				// With an empty queue the StatusCheck starts at once and sets ongoingOperation, so
				// the flush then takes the waiting branch.
				ExecuteOperation(new StatusCheck());
			}
			// The immediate path also requires Env.cgs to have no pending messages, but the wait
			// trigger below checks only the queue and the ongoing operation.
			if(pendingOperations.Count == 0 && ongoingOperation == null && !Env.cgs.HasPendingMessages()) {
				LangUtils.InvokeEvent(onFinished);
			} else {
				string flushingMessage = Zenmetor.Localization.Strings.GetParticularString("Message when game finishes server operations before race starts", "Loading...");
				EnterModalMode(flushingMessage);

				status.Set(Status.FlushingOperations);
				// Waits at least one real-time second before polling, then finishes once the queue
				// is empty and nothing is ongoing; the flag is cleared before LeaveModalMode so
				// that call actually closes the blocker.
				flushingOperation = new ActionSequence(
					new ActionDelayRealtimeSec(1.0f),
					new ActionTrigger(delegate { return pendingOperations.Count == 0 && ongoingOperation == null; }),
					new ActionCall(delegate {
						status.Reset(Status.FlushingOperations);
						LeaveModalMode();
						LangUtils.InvokeEvent(onFinished);
					})
				);
				flushingOperation.Start();
			}
		}

		public void ExecuteOperation(Operation operation)
		{
			// Starts right away only when idle; otherwise appends, so operations run one at a time
			// in call order.
			if(pendingOperations.Count == 0 && ongoingOperation == null) {
				StartOperation(operation);
			}else {
				pendingOperations.Add(operation);
			}
		}

		private void StartNextOperationInQueue()
		{
			if(pendingOperations.Count > 0) {
				Operation operation = pendingOperations[0];
				pendingOperations.Remove(operation);
				StartOperation(operation);
			}
		}

		public void EnableExceptionsHandling()
		{
			status.Reset(Status.DefferExceptionHandling);

			// The flag is reset and the held pair cleared before the replay, so the replayed
			// failure goes straight to the dialog instead of being held again.
			if(pausedExceptionOpp != null) {
				Operation heldOpp = pausedExceptionOpp;
				OperationError heldErr = pausedExceptionErr;
				pausedExceptionOpp = null;
				pausedExceptionErr = null;
				HandleOperationException(heldOpp, heldErr);
			}
		}

		/// <summary>
		/// Any failure already held is dropped here and is not replayed by a later
		/// EnableExceptionsHandling.
		/// </summary>
		public void DisableExceptionsHandling()
		{
			status.Set(Status.DefferExceptionHandling);
			pausedExceptionErr = null;
			pausedExceptionOpp = null;
		}

		private void StartOperation(Operation operation)
		{
			ongoingOperation = operation;
			// ongoingOperation is set before Start, so an operation that fails inside Start still
			// passes the stale check in HandleOperationException.
			operation.Start();
		}

		private void EnterModalMode(string message)
		{
			if(status.Has(Status.FlushingOperations)) {
				return;
			}

			// At most one blocker exists; a second call keeps the first message.
			if(modalMessageBox == null) {
				modalMessageBox = UIMessages.CreateTimeBlockMessage(message);
			}
		}

		private void LeaveModalMode()
		{
			if(status.Has(Status.FlushingOperations)) {
				return;
			}

			if(modalMessageBox != null) {
				modalMessageBox.Close();
				modalMessageBox = null;
			}
		}

		private void DestroyMessageBox()
		{
			if(errorMessageBox != null) {
				errorMessageBox.Close();
				errorMessageBox = null;
			}
		}

		public void HandleOperationSucceed(Operation opp)
		{
			if(Env.kontagent != null) {
				Env.kontagent.APP__NETWORK_OPP_COMPLETE(opp);
			}

			// ongoingOperation is cleared whichever opp is passed, unlike the failure path, which
			// ignores operations that are not ongoing.
			pendingOperations.Remove(ongoingOperation);
			ongoingOperation = null;

			LeaveModalMode();
			DestroyMessageBox();
			StartNextOperationInQueue();
		}

		public void HandleOperationException(Operation opp, OperationError error)
		{
			// Every failure is reported, including stale ones ignored below; as on the success
			// path, reporting is skipped when the reporter is not set.
			if(Env.kontagent != null) {
				Env.kontagent.APP__NETWORK_OPP_FAILED(error);
			}

			// ignore if it's an old operation for some reason
			if(opp != ongoingOperation) {
				return;
			}

			// delay exception handling until it's enabled for specified operation
			if(status.Has(Status.DefferExceptionHandling)) {
				// Only the latest deferred failure is kept; a later one overwrites it.
				this.pausedExceptionOpp = opp;
				this.pausedExceptionErr = error;
				return;
			}

			// hide device blocker
			LeaveModalMode();

			// prepare message box
			string				message		= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "Unknown error");
			string				caption		= Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network error", "Network Error");
			// Fail codes with no case below keep these defaults: a Retry or Restart dialog with
			// the error code appended.
			ErrorBox			box			= ErrorBox.RetryOrRestart;
			bool				auto		= false;
			bool				details		= true;
			bool				hideDetails	= false;
			// Retry leaves opp as ongoingOperation, so the queue stays held until the retried
			// operation reports again.
			Action				retryAction		= delegate {
				DestroyMessageBox();
				EnterModalMode(Zenmetor.Localization.Strings.GetParticularString("Message when game retries network operation", "Retrying..."));
				opp.Retry();
			};
			Action				restartAction	= delegate {
				Env.Restart();
			};
			Action				quitAction		= delegate {
				Loading.CurrentInstance.ApplicationQuit();
			};
			// Closing is left to the operation; IAPPurchase.Close, for example, reports success
			// and so advances the queue.
			Action				closeOppAction	= delegate {
				opp.Close();
			};
			Action				openInBrowser	= delegate
			{
				UnityEngine.Application.OpenURL(AJavaTools.Internet.GetGameURL());
			};
			Action				showDetails		= delegate
			{
				MessageBox memoBox = null;
				memoBox = MemoContent.Show(error.GetPrintoutForUI(), Zenmetor.Localization.Strings.GetString("Error Details"), Zenmetor.Localization.Strings.GetString("Close"), delegate() { memoBox.Close(); });
			};

			// decide data per fail code
			switch(error.failCode)
			{
			case OperationFailCode.OperationTimeout:
				message			= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "Unable to connect to server. Check your internet connection and try again.");
				box				= ErrorBox.Retry;
				break;
			case OperationFailCode.AuthenticationFail:
			case OperationFailCode.AuthenticationTimeout:
				message			= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "Unable to connect to server. Check your internet connection and try again.");
				box				= ErrorBox.Retry;
				break;
			case OperationFailCode.ServerResponseTimeout:
			case OperationFailCode.ServerResponsedFail:
			case OperationFailCode.ServerExchangeLost:
			case OperationFailCode.TelbetoMessageError:
			case OperationFailCode.TelbetoException:
				// These failures offer Retry only when the error is marked canBeRetried; otherwise
				// the single button restarts the game.
				if(error.canBeRetried) {
					message		= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "Network error has occurred. Check your internet connection and try again.");
					box			= ErrorBox.Retry;
				}else {
					message		= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "Failed to synchronize with server. The game will now restart.");
					box			= ErrorBox.Restart;
				}
				break;
			case OperationFailCode.IAPProductsValidationFail:
				message			= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "Network error has occurred. Check your internet connection and try again.");
				box				= ErrorBox.RetryOrClose;
				break;
			case OperationFailCode.IAPTransactionFail:
				message			= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "Unable to complete transaction. Please try again.");
				box				= ErrorBox.Close;
				break;
			case OperationFailCode.IAPPurchaseValidationFail:
			case OperationFailCode.IAPPurchaseValidationReject:
				if(error.canBeRetried) {
					message		= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "Unable to complete transaction. Please try again.");
					box			= ErrorBox.RetryOrClose;
					if(error.failCode == OperationFailCode.IAPPurchaseValidationReject)
						auto	= true;
				}else {
					message		= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "Unable to complete transaction. Please try again.");
					box			= ErrorBox.Close;
				}	
				break;
			case OperationFailCode.DCPFailed:
			case OperationFailCode.DCPConfigsFailed:
				message			= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "Network error has occurred. Check your internet connection and try again.");
				box				= ErrorBox.Restart;
				// A DCP failure coming from StatusCheck is shown without the error code.
				if (error.oppCode == OperationCode.StatusCheck)
					details = false;
				break;
			case OperationFailCode.DCPClientObsolete:
			case OperationFailCode.DCPClientDeprecated:
				caption			= Zenmetor.Localization.Strings.GetParticularString("Dialog caption", "Version Update");
				message			= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "A new version of the game is required. Please update the game to continue playing.");
				hideDetails		= false;
				details			= false;
				box				= ErrorBox.Update;
				break;
			case OperationFailCode.ServerChangedVersion:
				caption			= Zenmetor.Localization.Strings.GetParticularString("Dialog caption", "Content Update");
				message			= Zenmetor.Localization.Strings.GetParticularString("Dialog message for network error", "New content is available. The game will restart now.");
				hideDetails		= false;
				details			= false;
				box				= ErrorBox.Restart;
				break;
			case OperationFailCode.ServerMaintenance:
				caption			= Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network maintenance", "Server Maintenance");
				// Maintenance and throttle dialogs show the text the operation stored in
				// error.message, such as the server message TelbeToInit sets.
				message			= error.message;
				hideDetails		= false;
				details			= false;
				box				= ErrorBox.Restart;
				break;
			case OperationFailCode.ServerThrottle:
				caption			= Zenmetor.Localization.Strings.GetParticularString("Dialog caption for network maintenance", "Server Load");
				message			= error.message;
				hideDetails		= false;
				details			= false;
				box				= ErrorBox.Restart;
				break;
			default:
				break;
			}

			if(!hideDetails) {
				showDetails = null;
			}

			hideDetails = false;
			if(details) {
				// With details on, the message gets a blank line, then the localized "Error code"
				// label, a colon and error.GetErrorPath().
				message += "\n\n" + Zenmetor.Localization.Strings.GetParticularString("Error message", "Error code") + ": " + error.GetErrorPath();
			}

			// show a message box
			errorMessageBox = null;
			switch(box) {
			case ErrorBox.Retry:
				errorMessageBox = UIMessages.CreateErrorWithDetailsMessage(message, caption, Zenmetor.Localization.Strings.GetParticularString("Error message button", "Retry"), retryAction, null, null, showDetails);
				break;
			case ErrorBox.Restart:
				errorMessageBox = UIMessages.CreateErrorWithDetailsMessage(message, caption, Zenmetor.Localization.Strings.GetParticularString("Error message button", "OK"), restartAction, null, null, showDetails);
				break;
			case ErrorBox.RetryOrRestart:
				errorMessageBox = UIMessages.CreateErrorWithDetailsMessage(message, caption, Zenmetor.Localization.Strings.GetParticularString("Error message button", "Retry"), retryAction, Zenmetor.Localization.Strings.GetParticularString("Error message button", "Restart"), restartAction, showDetails);
				break;
			case ErrorBox.RetryOrClose:
				errorMessageBox = UIMessages.CreateErrorWithDetailsMessage(message, caption, Zenmetor.Localization.Strings.GetParticularString("Error message button", "Retry"), retryAction, Zenmetor.Localization.Strings.GetParticularString("Error message button", "Close"), closeOppAction, showDetails);
				break;
			case ErrorBox.Close:
				if(auto) {
					closeOppAction();
				}else {
					errorMessageBox = UIMessages.CreateErrorWithDetailsMessage(message, caption, Zenmetor.Localization.Strings.GetParticularString("Error message button", "Close"), closeOppAction, null, null, showDetails);
				}
				break;
			case ErrorBox.Update:
				errorMessageBox = UIMessages.CreateErrorWithDetailsMessage(message, caption, Zenmetor.Localization.Strings.GetParticularString("Error message button", "OK"), openInBrowser, null, null, showDetails);
				break;
			default:
				break;
			}

			if(errorMessageBox != null) {
				// The dialog's close button is disabled, so only the supplied action buttons
				// dismiss it.
				errorMessageBox.CloseButtonEnable = false;
				UIMessages.AddMessageBoxOnTopOfStack(errorMessageBox);
			}
		}

		public void Restart()
		{
			// Flags are replaced before LeaveModalMode so a set FlushingOperations flag cannot
			// stop the blocker from closing.
			status = new FlagsWrapper<Status>();

			LeaveModalMode();
			DestroyMessageBox();

			if(ongoingOperation != null) {
				// Any exception from Terminate is swallowed so the rest of the reset always runs.
				try {
					ongoingOperation.Terminate();
				}catch(Exception) {
				}
			}

			ongoingOperation			= null;
			errorMessageBox				= null;
			modalMessageBox				= null;
			pausedExceptionErr			= null;
			pausedExceptionOpp			= null;

			if(flushingOperation != null) {
				// Terminating the flush keeps its onFinished callback from running after the
				// restart.
				flushingOperation.Terminate();
			}

			// Queued operations are discarded without Terminate being called on them.
			pendingOperations.Clear();
		}

		public bool HasOngoingOperation()
		{
			return (ongoingOperation != null);
		}

		public string GetDebugInfo()
		{
			// Example output: "Queue: A | B | Ongoing: C", built from each operation's
			// GetDebugInfo.
			string info = "Queue: " + LangUtils.JoinToString(pendingOperations, delegate(Operation o) {
				return o.GetDebugInfo();
			}, " | ");

			if(ongoingOperation != null) {
				info += " | Ongoing: " + ongoingOperation.GetDebugInfo();
			}

			return info;
		}
	}
}
