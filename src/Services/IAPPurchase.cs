/*
 * Buys one in-app product as a queued operation: it waits for the connection, opens the purchase
 * session with Env.iaps.BeginIAPs, waits until iapsState is OPENED, then calls BuyIAP. Purchased,
 * canceled, error code 4 and any other store error all end in FinishWithSucceed, which reports
 * success to Env.netflow so the queue advances and then raises the event for that outcome. Only
 * the products-validation failure and the timeout go through FinishWithError and the network error
 * dialog. Both finish paths call EndIAPs, and Close ends the same way as a failed transaction.
 */
using System;
using System.Linq;

namespace Services
{
	public class IAPPurchase : Operation
	{
		private enum SuccessResult
		{
			Purchased,
			Canceled,
			DeniedByParentalControl,
			TransactionFailed
		}

		private OperationError				error;
		private GameAction					operationSequence;
		private Game.IAPRef					iap;
		/// <summary>
		/// Last error code from the store failure callback; it is passed to OnTransactionFailed and
		/// not cleared by Reset, so it stays 0 until a failure sets it.
		/// </summary>
		private int							iapErrorCode;

		/// <summary>
		/// Raised with the newest matching validation command when a purchase completes while one
		/// is queued, before OnSucceed.
		/// </summary>
		public Action<Server.Cmd_validateIAP>	OnValidationQueued;
		public Action							OnCanceled;
		public Action<int>						OnTransactionFailed;
		public Action							OnDeniedByParentalControl;
		private GameAction					timeoutSequence;

		public IAPPurchase(Game.IAPRef iap)
		{
			this.iap = iap;
		}

		public override string GetPrintout()
		{
			return base.GetPrintout() + " | ProductID: " + iap.productId;
		}

		public override string GetDebugInfo()
		{
			return "IAPPurchase:" + iap.productId;
		}

		public override void Start()
		{
			base.Start();
			Reset();

			status.Set(Status.EXECUTING);

			timeoutSequence = new ActionSequence(
				// prepare
				new ActionCall(delegate {
					AttemptOperation();
				}),

				// wait
				new ActionDelaySec(Env.netflow.GetOperationTimeout(OperationCode.IAPPurchase)),

				// exception handling
				new ActionCall(delegate {
					// There is no connection check here: any purchase still started when the delay
					// ends fails with OperationTimeout, including one still inside BuyIAP.
					if(actionState == ActionState.Started) {
						error.failCode = OperationFailCode.OperationTimeout;
						FinishWithError();
					}
				})
			);
			timeoutSequence.Start();
		}

		private void Reset()
		{
			error = new OperationError() {
				oppCode = OperationCode.IAPPurchase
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
				// check network
				new ActionTrigger(delegate { return Env.telbeto.IsConnectionEstablished(); }),
				new ActionCall(delegate {
					Env.iaps.BeginIAPs(
						delegate {
						},
					   	delegate {
							error.failCode = OperationFailCode.IAPProductsValidationFail;
							FinishWithError();
						}
					);
				}),
				new ActionTrigger(delegate { return Env.iaps.iapsState == IAPs.IAPsState.OPENED; }),
				new ActionCall(delegate {
					Env.iaps.BuyIAP(
						iap,
						delegate {
							// check if the transaction is queued correctly
							Server.Cmd_validateIAP validationCmd = (from cmd in Env.cgs.GetQueue().OfType<Server.Cmd_validateIAP>() where cmd.associatedProductId == iap.productId && (cmd.state == Server.CmdState.PendingForStart || cmd.state == Server.CmdState.SentAndWaitingForResponse) select cmd).LastOrDefault();
							if(validationCmd != null) {
								LangUtils.InvokeEvent(OnValidationQueued, validationCmd);
							}
							
							FinishWithSucceed(SuccessResult.Purchased);
						},
						delegate {
							FinishWithSucceed(SuccessResult.Canceled);
						},
						delegate(int errCode, string errDesc) {
							iapErrorCode = errCode;
							// Code 4 is reported as DeniedByParentalControl; every other code
							// becomes TransactionFailed, still through the success path.
							if(errCode == 4)
								FinishWithSucceed(SuccessResult.DeniedByParentalControl);
							else
							{
								error.failCode = OperationFailCode.IAPTransactionFail;
								error.message = errDesc + "(errCode " + errCode + ")";
								FinishWithSucceed(SuccessResult.TransactionFailed);
							}
						}
					);
				})
			);
			operationSequence.Start();
		}

		protected override void Release()
		{
			base.Release();
		}

		public override void Terminate()
		{
			base.Terminate();
			TerminateOperation();
		}

		private void TerminateOperation()
		{
			if(operationSequence != null) {
				operationSequence.Terminate();
			}
			if(timeoutSequence != null) {
				timeoutSequence.Terminate();
			}
		}

		public override void Close()
		{
			base.Close();
			// Closing reports the operation as succeeded with TransactionFailed, so Env.netflow
			// advances its queue and OnTransactionFailed fires with the stored iapErrorCode.
			FinishWithSucceed(SuccessResult.TransactionFailed);
		}

		private void FinishWithSucceed(SuccessResult result)
		{
			Env.iaps.EndIAPs();

			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.SUCCEEDED);
			Env.netflow.HandleOperationSucceed(this);

			Finish();

			switch(result) {
			case SuccessResult.Purchased:
				LangUtils.InvokeEvent(OnSucceed);
				break;
			case SuccessResult.Canceled:
				LangUtils.InvokeEvent(OnCanceled);
				break;
			case SuccessResult.DeniedByParentalControl:
				LangUtils.InvokeEvent(OnDeniedByParentalControl);
				break;
			case SuccessResult.TransactionFailed:
				LangUtils.InvokeEvent(OnTransactionFailed, iapErrorCode);
				break;
			}
		}

		private void FinishWithError()
		{
			Env.iaps.EndIAPs();

			TerminateOperation();

			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.FAILED);
			// The product id is attached so the reported error names what was being bought.
			error.source = iap.productId;
			Env.netflow.HandleOperationException(this, error);

			Finish();
		}
	}
}
