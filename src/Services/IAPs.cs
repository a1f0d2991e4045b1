/*
 * Runs in-app purchases through the AInAppPurchase plugin's events, which StartUp subscribes and
 * ShutDown removes. BuyIAP records a Transaction, requests the purchase after a one-second
 * real-time delay, then waits until the receipt, failure or cancel handler sets a final state on
 * it. It then removes the transaction and calls the matching callback. Consumable receipts are
 * also sent to the server; its response confirms the receipt, grants the item and raises
 * OnPurchaseCompleted. Every purchase handler ignores events unless BeginIAPs has set iapsState to
 * OPENED.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Game;
using Zenmetor.Localization;
using Zenmetor;
using Server;
using AJavaTools;
using Zenmetor.Plugins.AInAppPurchase;


namespace Services
{
		public class IAPs : Service
		{
				/// <summary>
				/// The purchase handlers act only in OPENED, and BuyIAP throws in any other state.
				/// </summary>
				public IAPsState iapsState = IAPsState.CLOSED;
				/// <summary>
				/// GetIAPSaleState answers only after SUCCESSED, and ValidateProducts starts a new
				/// pass only from NONE or FAILED.
				/// </summary>
				private IAPsValiding validationState = IAPsValiding.NONE;
				//
				private float? VALIDATION_TIMEOUT = 30; //sec
				/// <summary>
				/// These are the sorted product ids sent for validation; any of them missing from
				/// productsInAppstore is marked not validated.
				/// </summary>
				private List<string> productsInConfig = new List<string> ();
				private List<string> productsInAppstore = new List<string> ();
				/// <summary>
				/// One entry per BuyIAP call still in progress. Lookups take the first entry with a
				/// matching productId, so with two buys of one product only the earlier one is
				/// updated.
				/// </summary>
				private List<Transaction> activeTransactions = new List<Transaction> ();
				/// <summary>
				/// Holds SKUs with a server validation in flight, so a repeated receipt is not sent
				/// twice. An entry stays until FinalizeServerValidationForProduct removes it.
				/// </summary>
				private List<string> productsBeingValidatedOnServer = new List<string> ();
				//
				private MessageBox _popupWindow = null;
				//
				public Action<Transaction> OnPurchaseCompleted;


				/// <summary>
				/// The Ok button closes the box. The box goes on top of the UI message stack and is
				/// also returned so the caller can close it.
				/// </summary>
				public MessageBox CreateOKPopupWindow (string title, string message)
				{
						MessageBox mBox = MessageBox.Create (title, message);
						mBox.SetButtons ("Ok", () => {
								mBox.Close ();
						});
						UIMessages.AddMessageBoxOnTopOfStack (mBox);
						return mBox;
				}

				public MessageBox CreateNoNetworkDialog ()
				{
						var messageBox = this.CreateOKPopupWindow (
								Zenmetor.Localization.Strings.GetString ("NO NETWORK CONNECTION"),
								Zenmetor.Localization.Strings.GetString ("UNABLE TO CONNECT TO STORE. PLEASE CHECK YOUR CONNECTION AND TRY AGAIN.")
						);
						return messageBox;
				}

				public void HandlePurchasePending (object sender, PurchasePendingEventArgs e)
				{
						// Only a pending state that comes from a user purchase closes the popup.
						if (e.ResponseOrigin == Zenmetor.Plugins.AInAppPurchase.ResponseOrigin.UserPurchase && _popupWindow != null) {
								_popupWindow.Close ();
						}
				}

				/// <summary>
				/// Marks the matching transaction COMPLETE, storing the encoded receipt and the
				/// token as transactionId. BuyIAP's trigger polls that state.
				/// </summary>
				public void HandleReceiptReceived (object sender, ReceiptReceivedEventArgs e)
				{
						Receipt receipt = e.Receipt;
						string sku = receipt.Sku;
						ItemType type = receipt.Type;

						if (this.iapsState != IAPsState.OPENED) {
								//there is no pending transactions!
								return;
						}

						Transaction activeTransaction = this.FindActiveTransactionForProduct (sku);
						if (activeTransaction != null) {
								activeTransaction.state = Transaction.State.COMPLETE;
								activeTransaction.result_receipt = this.CreatePendingReceiptInfo (receipt);
								activeTransaction.transactionId = receipt.Token;
						}			

						// ItemType is tested as a flag. Server validation runs even when no
						// transaction matches, so receipts that arrive without a BuyIAP call are
						// still granted.
						if ((type & ItemType.Consumable) != 0 && !this.productsBeingValidatedOnServer.Contains (sku)) {
								this.ValidateOnServerAndGrantIAP (sku, receipt.Token, this.CreatePendingReceiptInfo (receipt), e);
						}						
				}

				/// <summary>
				/// Sets only the state, so BuyIAP passes the default error code 0 and a null
				/// message to onIAPTransactionFailed.
				/// </summary>
				public void HandlePurchaseFailed (object sender, ReceiptReceivedEventArgs e)
				{
						if (this.iapsState != IAPsState.OPENED) {
								//there is no pending transactions!
								return;
						}
			
						Transaction activeTransaction =this.FindActiveTransactionForProduct (e.Sku);
						if (activeTransaction == null) {
								return;
						}

						activeTransaction.state = Transaction.State.FAILED;
				}

				public void HandlePurchaseCancelled (object sender, ReceiptReceivedEventArgs e)
				{
						if (this.iapsState != IAPsState.OPENED) {
								//there is no pending transactions!
								return;
						}
			
						Transaction activeTransaction =this.FindActiveTransactionForProduct (e.Sku);
						if (activeTransaction == null) {
								return;
						}
						
						activeTransaction.state = Transaction.State.CANCELED;
				}

				public void QueryStoreItems ()
				{
						List<string> productIds = new List<string> ();
						// Every IAPRef in the reference data is queried, not only those marked
						// validated.
						productIds = Env.play.reference.GetAll<IAPRef> ().Select (iap => iap.productId).ToList ();
						AInAppPurchase.QueryStoreItems (productIds);				
				}
			
				public void HandleStoreItemsReceived (object sender, StoreItemsReceivedEventArgs e)
				{
						// Results that are not a success leave the cached descriptions unchanged.
						if (e.Status == ResponseStatus.Success) {
								IList<ItemDescription> itemList = e.Items;
					
								foreach (ItemDescription item in itemList) {
										// A repeated SKU replaces the earlier entry, so a second
										// successful query in one session updates the
										// dictionary.
										_itemsRecieved [item.SKU] = item;
								}
						}
				}


				/// <summary>
				/// On Google builds the receipt data is turned into ASCII bytes and then Base64,
				/// e.g. "ab" becomes bytes 0x61 0x62 and then "YWI=". On other builds the result is
				/// an empty string.
				/// </summary>
				private string CreatePendingReceiptInfo (Receipt receipt)
				{
						var purchaseInfo = string.Empty;
						if (Properties.IsBuildGoogle()) {
								var bytes = Encoding.ASCII.GetBytes (receipt.Data);
								purchaseInfo = Convert.ToBase64String (bytes);
						}
						return purchaseInfo;
				} 

				/// <summary>
				/// Every subscription here has a matching removal in ShutDown; without it this
				/// instance would keep getting plugin events after shutdown.
				/// </summary>
				public override void StartUp ()
				{
						base.StartUp ();

						AInAppPurchase.PurchasePending += HandlePurchasePending;
						AInAppPurchase.ReceiptReceived += HandleReceiptReceived;
						AInAppPurchase.PurchaseFailed += HandlePurchaseFailed;
						AInAppPurchase.PurchaseCancelled += HandlePurchaseCancelled;
						AInAppPurchase.StoreItemsReceived += HandleStoreItemsReceived;
				}

				public override void ShutDown ()
				{
						base.ShutDown ();

						AInAppPurchase.PurchasePending -= HandlePurchasePending;
						AInAppPurchase.ReceiptReceived -= HandleReceiptReceived;
						AInAppPurchase.PurchaseFailed -= HandlePurchaseFailed;
						AInAppPurchase.PurchaseCancelled -= HandlePurchaseCancelled;
						AInAppPurchase.StoreItemsReceived -= HandleStoreItemsReceived;
				}

				private void ValidateProducts ()
				{
						if (this.validationState == IAPsValiding.NONE || this.validationState == IAPsValiding.FAILED) {
								this.validationState = IAPsValiding.STARTED;
								
								this.productsInConfig = Env.play.reference.GetAll<IAPRef> ().Select (iap => iap.productId).ToList ();
								productsInConfig.Sort ();

								IAP.ValidateProducts (productsInConfig.ToArray ());
				
						}
				}

				/// <summary>
				/// Any validated product counts as success, even if some configured ids are
				/// missing; only an empty list counts as failure.
				/// </summary>
				private void Handle_IAPProductsValidationResult (bool listChanged)
				{
						if (Zenmetor.IAP.validatedProducts.Count > 0) {
								this.Handle_IAPProductsValidationSucessfull ();
						} else {
								this.Handle_IAPProductsValidationFailed ();
						}
				}

				private void Handle_IAPProductsValidationFailed ()
				{
						this.validationState = IAPsValiding.FAILED;
				}

				private void Handle_IAPProductsValidationSucessfull ()
				{
						this.validationState = IAPsValiding.SUCCESSED;
						
						//IAP: search for unavailable produts in real store.
						//IAP: if there is any - hide them from the shop.
						this.productsInAppstore = IAP.validatedProducts.Select (iap => iap.productIdentifier).ToList ();
						// Example: config {a, b, c} and store {a, c} give {b}, so only b's IAPRef
						// gets validated = false.
						List<string> differenceProductsIds = this.productsInConfig.Except (this.productsInAppstore).ToList ();

						if (differenceProductsIds.Count > 0) {
								foreach (string productId in differenceProductsIds) {
										Env.play.reference.Get<IAPRef> (productId).validated = false;
								}
						}
				}

				/// <summary>
				/// Moves straight through OPENING to OPENED; neither callback is called.
				/// </summary>
				public void BeginIAPs (Action onIAPsReady, Action onIAPsFailed)
				{
						this.iapsState = IAPsState.OPENING;

						this.iapsState = IAPsState.OPENED;
				}

				public void EndIAPs ()
				{
				}

				private Transaction FindActiveTransactionForProduct (string productId)
				{
						Transaction activeTransaction = activeTransactions.FirstOrDefault (t => t.productId == productId);
						return activeTransaction;
				}
				
				/// <summary>
				/// Opens the handlers so receipts the plugin delivers are processed; the consumable
				/// path validates and grants them without a transaction.
				/// </summary>
				public void RestoreLostTransactionsIfAny ()
				{
						BeginIAPs (null, null);
				}

				public void BuyIAP (IAPRef iap,
                        	Action onIAPComplete,
                        	Action onIAPCanceled,
                            Action<int, string> onIAPTransactionFailed)
				{
						// Callers must run BeginIAPs first.
						if (this.iapsState != IAPsState.OPENED) {
								throw new Exception ("IAPS: Cannot process iaps purchase in illegal IAPs state.");
						}

						string productId = iap.productId;
						Transaction newActiveTransaction = new Transaction () { productId = productId };
			
						new ActionSequence (
								new ActionDelayRealtimeSec (1f),
								new ActionCall (() => {
										// The transaction is added before the request is sent, so
										// a handler that fires right after the request can find
										// it.
										activeTransactions.Add (newActiveTransaction);
								}),
								new ActionCall (() => {
										// The request uses the lower-cased id, while the
										// transaction keeps iap.productId and handlers compare it
										// exactly with the SKU the plugin reports.
										AInAppPurchase.RequestPurchase (iap.productId.ToLower (), ItemType.Consumable, null);
								}),		
								new ActionTrigger (() => {
										// A new transaction starts in PROCESSING, the enum's first
										// value, so the sequence waits here until a handler sets a
										// final state.
										return newActiveTransaction.state == Transaction.State.COMPLETE ||
												newActiveTransaction.state == Transaction.State.FAILED ||
												newActiveTransaction.state == Transaction.State.CANCELED;
								}),
								new ActionCall (() => {
										switch (newActiveTransaction.state) {
										case Transaction.State.COMPLETE:
												activeTransactions.Remove (newActiveTransaction);
												LangUtils.InvokeEvent (onIAPComplete);
												break;
										case Transaction.State.CANCELED:
												activeTransactions.Remove (newActiveTransaction);
												LangUtils.InvokeEvent (onIAPCanceled);
												break;
										case Transaction.State.FAILED:
												activeTransactions.Remove (newActiveTransaction);
												LangUtils.InvokeEvent (onIAPTransactionFailed, newActiveTransaction.result_errorCode, newActiveTransaction.result_errorMessage);
												break;
										}
								})
						).Start ();			
				}
			
				/// <summary>
				/// Unknown product ids do nothing and are not marked in flight. On the server
				/// response the receipt is confirmed and the item granted, tracked and, if visible,
				/// announced. OnPurchaseCompleted then gets a new COMPLETE Transaction, separate
				/// from any BuyIAP one.
				/// </summary>
				private void ValidateOnServerAndGrantIAP (string productId, string transactionId, string receipt, ReceiptReceivedEventArgs androidReceipt)
				{
						IAPRef iap = Env.play.reference.GetAll<IAPRef> ().FirstOrDefault (i => i.productId == productId);
						if (iap != null) {
								productsBeingValidatedOnServer.Add (productId);
				
								Env.cgs.SendCmd_validateIAP (
										productId, 
										new Cmd_validateIAP.Request.Parameters () { ticket = receipt, productId = productId },
                                        response => {
					
												androidReceipt.Receipt.Confirm ();

												Env.play.PurchaseIAP (iap);
												Env.nanigans.TrackPurchase (iap);

												if (iap.isVisible) {
														Env.notifications.AddUINotification (new IAPPurchaseUINotification () { iapPurchased = iap });
												}

												LangUtils.InvokeEvent (OnPurchaseCompleted,  new Transaction () { productId = productId, state = Transaction.State.COMPLETE, transactionId = transactionId, result_receipt = receipt});
											
										});
						}
				}
			
				/// <summary>
				/// Holds one purchase's state and results; state starts at PROCESSING because it is
				/// not initialised.
				/// </summary>
				public class Transaction
				{
						public enum State
						{
								PROCESSING,
								COMPLETE,
								CANCELED,
								FAILED
						}

						public State state;
						public string productId;
						public string transactionId;
						public string result_receipt = null;
						public int result_errorCode = 0;
						public string result_errorMessage = null;
				}

				public static class TransactionState
				{
						/// <summary>
						/// Error codes of a failed transaction; 0 is none.
						/// </summary>
						public enum FailedCodeType
						{
								PURCHASE_DENIED_BY_PARENTAL_CONTROL = 1
						}
				}
		
				public override void Update ()
				{
						base.Update ();
						
						if (srvState == SrvState.Running) {
						}
				}
		
				public void Restart ()
				{
						// Handlers can no longer find transactions that running BuyIAP sequences
						// still hold.
						this.activeTransactions.Clear ();	
				
						EndIAPs ();
				}

				/// <summary>
				/// Finalizes the store transaction and removes the product from the in-flight set,
				/// so a later receipt for the same SKU can be validated again.
				/// </summary>
				public void FinalizeServerValidationForProduct (string productId)
				{
						IAP.FinalizeTransaction (productId);
						this.productsBeingValidatedOnServer.Remove (productId);
				}
			
				public Zenmetor.IAP.Product GetProductInfo (Game.IAPRef iap)
				{
						// Returns null when the store did not validate this product.
						Zenmetor.IAP.Product product = Zenmetor.IAP.validatedProducts.FirstOrDefault (p => p.productIdentifier == iap.productId);
						return product;
				}		
		
				public class Logger : LoggerSingleton<IAPs.Logger>
				{
						public Logger ()
						{
								SetLoggerName ("GlobalLogger.IAPs");
						}
				}

				public class SaleState
				{
						public float salePrice;
				}
			
				/// <summary>
				/// Example: defaultPrice 4.99 with a store price of 2.99 returns salePrice 2.99,
				/// while equal prices return null. The comparison is an exact float equality.
				/// </summary>
				public SaleState GetIAPSaleState (Game.IAPRef iap)
				{
						if (this.validationState != IAPsValiding.SUCCESSED) {
								return null;
						}

						Zenmetor.IAP.Product product = Zenmetor.IAP.validatedProducts.FirstOrDefault (p => p.productIdentifier == iap.productId);
						if (product != null) {
								if ((float)product.price != iap.defaultPrice) {
										return new SaleState () { salePrice = (float)product.price };
								}
						}

						return null;
				}


				public enum IAPsState
				{
						CLOSED,
						OPENING,
						OPENED,
				}

				private enum IAPsValiding
				{
						NONE,
						STARTED,
						SUCCESSED,
						FAILED,
				}

				/// <summary>
				/// Returns the live dictionary, which HandleStoreItemsReceived keeps updating.
				/// </summary>
				public Dictionary<string, ItemDescription> ItemsRecieved {
						get {
								return _itemsRecieved;
						}
				}

				private Dictionary<string, ItemDescription> _itemsRecieved = new Dictionary<string, ItemDescription> ();
		}
}
