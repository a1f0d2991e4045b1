/*
 * Loads the environment description from Env.ids.baseUrl through DCPGetEnvironment, copies its
 * identifiers, limits and timeouts into Env and Netflow, then initializes and connects the client
 * before succeeding. Start, Retry, the one-frame delayed attempt and the two finish paths follow
 * the same pattern as DCPUpdate. A maintenance flag, or a throttle flag on a device with no stored
 * registration, becomes a ServerMaintenance or ServerThrottle failure unless
 * DCPGetEnvironment.CanAvoidMaintenance allows it. A per-device roll saved in PlayerPrefs decides
 * whether PvP is locked, and the other callbacks map to their DCP fail codes.
 */
using System;

using Server;

namespace Services
{
	public class TelbeToInit : Operation
	{
		/// <summary>
		/// PlayerPrefs key holding this device's PvP throttle roll as a decimal string.
		/// </summary>
		public const string PVP_THROTTLE_DICE_KEY = "PvPThrottleDice";

		private OperationError				error;
		private GameAction					operationSequence;
		private GameAction					timeoutSequence;

		public TelbeToInit()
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
				new ActionDelaySec(Env.netflow.GetOperationTimeout(OperationCode.TelbeToInit)),
				new ActionCall(delegate {
					// Unlike DCPUpdate's timeout, this one has no connection check: any operation
					// still started when the delay ends fails with OperationTimeout.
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
				oppCode = OperationCode.TelbeToInit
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
					operationStatusLabel.text = Zenmetor.Localization.Strings.GetParticularString("Message when game tries to initialize network", "Initializing...");
				}),
				new DCPGetEnvironment(
					Env.ids.baseUrl,
					delegate(DCPGetEnvironment.Result result) {
						// environment settings
						Env.ids.cgsCode = result.environmentState.cgsId;
						Env.ids.gameCode = result.environmentState.gameId;
						Env.ids.telbetoEndpoint = result.environmentState.endPoint;

						Env.ids.adColonyAppID = result.environmentState.adColonyAppID;
						Env.ids.adColonyZoneID = result.environmentState.adColonyZoneID;
						Env.ids.flurryAdsApiKey = result.environmentState.flurryAdsApiKey;
						Env.ids.flurryAdsSpaceName = result.environmentState.flurryAdsSpaceName;
						Env.ids.tapjoyGameAppID = result.environmentState.tapjoyGameAppID;
						Env.ids.tapjoyGamePPE = result.environmentState.tapjoyGamePPE;
						Env.ids.tapjoyGameSecretKey = result.environmentState.tapjoyGameSecretKey;

						// leaderboard cap
						Env.leaderboardCap = result.maintenanceState.leaderboardCap;

						// check maintenence
						if(result.maintenanceState.status == DCPGetEnvironment.Result.MaintenanceState.Status.ON
							&& !DCPGetEnvironment.CanAvoidMaintenance()) {
							// Maintenance is checked before the timeouts and the connection; the
							// identifiers and leaderboard cap copied above stay set even when this
							// fails.
							error.failCode = OperationFailCode.ServerMaintenance;
							error.message = Zenmetor.Localization.Strings.GetParticularString("System message", result.maintenanceState.message);
							FinishWithError();
							return;
						}

						// check throttle
						if(result.maintenanceState.throttle == DCPGetEnvironment.Result.MaintenanceState.Throttle.ON && !DCPGetEnvironment.CanAvoidMaintenance()) {
							// Throttle blocks only devices whose PlayerPrefs "Registered" value is
							// empty or missing; GetString returns the given empty default for a
							// missing key.
							string registered = UnityEngine.PlayerPrefs.GetString("Registered", string.Empty); 
							if(registered == string.Empty) {
								error.failCode = OperationFailCode.ServerThrottle;
								error.message = Zenmetor.Localization.Strings.GetParticularString("System message", result.maintenanceState.throttleMessage);
								FinishWithError();
								return;
							}
						}

						// check pvp request throttle
						int throttleDice = 50;
						// The roll is drawn once per device: Random seeded with the current
						// millisecond gives 0 to 99, which is saved and reused on later starts.
						string dice = UnityEngine.PlayerPrefs.GetString(PVP_THROTTLE_DICE_KEY);
						if(string.IsNullOrEmpty(dice))
						{
							throttleDice = new System.Random(System.DateTime.Now.Millisecond).Next(100);
							UnityEngine.PlayerPrefs.SetString(PVP_THROTTLE_DICE_KEY, throttleDice.ToString());
							UnityEngine.PlayerPrefs.Save();
						}
						try
						{
							// The value is always re-read and parsed; a stored value that does not
							// parse gives 0.
							throttleDice = int.Parse(UnityEngine.PlayerPrefs.GetString(PVP_THROTTLE_DICE_KEY));
						}
						catch(Exception)
						{
							throttleDice = 0;
						}
						// Example: roll 37 with throttlePvP 40 locks PvP and with 30 unlocks it;
						// throttlePvP 0 locks no roll of 0 or more, and 100 locks every roll from
						// 0 to 99.
						if(throttleDice < result.maintenanceState.throttlePvP)
						{
							Env.pvpLockedByThrottle = true;
						}
						else
						{
							Env.pvpLockedByThrottle = false;
						}
						
						// immunity check for PvP throttle
						if(DCPGetEnvironment.CanAvoidMaintenance())
						{
							// Devices that can avoid maintenance are never PvP-locked, whatever
							// their roll.
							Env.pvpLockedByThrottle = false;
						}

						// timeouts setting
						if(result.environmentState.timeouts != null) {
							// Later GetOperationTimeout calls use these server values, including
							// this operation's own timeout on a retry.
							foreach(var opp in result.environmentState.timeouts) {
								Env.netflow.SetOperationTimeout(opp.Key, opp.Value);
							}
						}

						// initialize TelbeTo
						Env.telbeto.Initialize(result.environmentState.cgsId, result.environmentState.gameId);
						// FinishWithSucceed follows Connect directly; operations such as DCPUpdate
						// wait for IsConnectionEstablished themselves.
						Env.telbeto.Connect();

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
						error.errCodeStringed = LangUtils.AsAbbreviature(exception.Message);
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

			if(actionState == ActionState.Terminated) {
				return;
			}

			TerminateOperation();

			status.Reset(Status.EXECUTING);
			status.Reset(Status.SOLVING_PROBLEM);
			status.Set(Status.FAILED);
			Env.netflow.HandleOperationException(this, error);

			Finish();
		}
	}
}
