/*
 * Keeps an in-memory queue of UI notifications and schedules device-local notifications from the
 * current play state. At startup and on resume, every scheduled and shown device notification is
 * cleared. On pause, if notifications are enabled and the play state is loaded, they are cleared
 * and then rebuilt. The rebuild turns each target moment into a delay from now, in whole seconds.
 * The enabled switch is stored in PlayerPrefs.
 */
using Game;
using Zenmetor.Localization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Services
{
	public class Notifications : Service
	{
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("Env.NotificationSystem");
			}
		}

		private const string PlayerPrefsKey = "LocalNotificationsEnable";
		/// <summary>
		/// Kept in insertion order and duplicates are allowed; marking a notification as read
		/// removes only its first occurrence.
		/// </summary>
		private List<UINotification> uiNotifications = new List<UINotification>();

		private bool _waitingForDeviceToken;

		public void AddUINotification(UINotification notification)
		{
			uiNotifications.Add(notification);
		}

		public IList<UINotification> GetUINotifications()
		{
			// The read-only wrapper still shows later additions and removals, but callers cannot
			// change the list through it.
			return uiNotifications.AsReadOnly();
		}

		public void MarkUINotificationAsRead(UINotification notification)
		{
			uiNotifications.Remove(notification);
		}

		public bool Enabled
		{
			get
			{
				// An unset preference counts as enabled.
				if (!UnityEngine.PlayerPrefs.HasKey(PlayerPrefsKey))
				{
					return true;
				}
				else
				{
					// Any stored value other than 1 reads as disabled.
					return (UnityEngine.PlayerPrefs.GetInt(PlayerPrefsKey) == 1);
				}
			}
			set
			{
				UnityEngine.PlayerPrefs.SetInt(PlayerPrefsKey, value ? 1 : 0);
			}
		}

		#region Service Methods

		public override void StartUp()
		{
			base.StartUp();
			ClearAllDeviceLocalNotifications();
		}

		public override void OnApplicationPause(bool pause)
		{
			base.OnApplicationPause(pause);
			// The else branch covers both resuming and pausing while disabled, so turning
			// notifications off and then pausing still clears anything scheduled earlier.
			if (pause && Enabled)
			{
				// If the play state is not loaded, earlier scheduled notifications are left as
				// they are.
				if (Env.flags.Has(EnvFlags.PlayStateLoaded))
				{
					// Clearing first keeps repeated pauses from stacking duplicate notifications.
					ClearAllDeviceLocalNotifications();
					CreateAllLocalDeviceNotifications();
				}
			}
			else
			{
				ClearAllDeviceLocalNotifications();
			}
		}

		public void ClearAllDeviceLocalNotifications()
		{
			ANotificationManager.ClearScheduledNotifications();
			ANotificationManager.ClearActiveNotifications();
		}

		void CreateAllLocalDeviceNotifications()
		{
			// Read once so that every delay below is measured from the same instant.
			var timeNow = Env.playTime.UtcNow;

			var myRef = Env.play.reference;
			// Each durable is matched against independent type checks; a durable matching none of
			// them schedules nothing.
			foreach (var timeDurable in Env.play.state.durables.OfType<TimeDurable>())
			{
				if (timeDurable is DailyEventCooldown)
				{
					CreateLocalDeviceNotification(string.Format(Zenmetor.Localization.Strings.GetParticularString("Local notification", "Daily event {0} cooldown has been finished"), (timeDurable as DailyEventCooldown).EvtChain(myRef).name), timeDurable.durableToBeFinished - timeNow);
				}

				if (timeDurable is VehicleDelivery)
				{
					CreateLocalDeviceNotification(string.Format(Zenmetor.Localization.Strings.GetParticularString("Local notification", "Vehicle {0} has been finished"), (timeDurable as VehicleDelivery).Vehicle(myRef).name), timeDurable.durableToBeFinished - timeNow);
				}

				if (timeDurable is VehiclePartDelivery)
				{
					VehicleRef vehicle = (timeDurable as VehiclePartDelivery).Vehicle(myRef);
					var vehiclePartInfo = (timeDurable as VehiclePartDelivery).VehiclePart(myRef);
					// The stage shown is the zero-based index in the category's upgrade chain, so
					// the second part in a chain reads as stage 1.
					var vehiclePartUpgradeLevel = vehicle.upgradeChainsByCategory[vehiclePartInfo.category].IndexOf(vehiclePartInfo);

					CreateLocalDeviceNotification(string.Format(Zenmetor.Localization.Strings.GetParticularString("Local notification", "Your {0} upgrade stage {1} for {2} has been delivered and installed!"), UIUtils.GetVehiclePartName(vehiclePartInfo), vehiclePartUpgradeLevel.ToString(), vehicle.name), timeDurable.durableToBeFinished - timeNow);
				}

				if (timeDurable is TrickGradeDelivery)
				{
					var trickGrade = (timeDurable as TrickGradeDelivery).TrickGrade(myRef);
					var trick = trickGrade.parentTrick;
					// Unlike the vehicle stage, the grade is shown one-based, so the second grade
					// reads as grade 2.
					var gradeLevel = trick.grades.IndexOf(trickGrade) + 1;

					CreateLocalDeviceNotification(string.Format(Zenmetor.Localization.Strings.GetParticularString("Local notification", "Trick {0} grade {1} has been delivered"), trick.name, gradeLevel), timeDurable.durableToBeFinished - timeNow);
				}

				if (timeDurable is TimedBonus)
				{
					TimedBonusRef timedBonusImbalancing = (timeDurable as TimedBonus).TimeBonus(Env.play.reference);

					CreateLocalDeviceNotification(timedBonusImbalancing.notificationMessage, timeDurable.durableToBeFinished - timeNow);
				}
			}

			var ongoingResourceDeliveries = Env.play.info.GetOngoingDurables<ResourceDelivery>();
			// A delivery carrying both energy kinds appears in both lists.
			var pveRefills = ongoingResourceDeliveries.Where(d => d.resources.pveEnergy > 0).ToList();
			var pvpRefills = ongoingResourceDeliveries.Where(d => d.resources.pvpEnergy > 0).ToList();

			if (pveRefills.Count > 0)
			{
				//sort!
				pveRefills.Sort((i, j) => i.durableToBeFinished.CompareTo(j.durableToBeFinished));

				// After sorting by finish time, only the last refill gets a notification. For
				// example, refills finishing in 10 and 30 minutes give one notification at 30
				// minutes.
				CreateLocalDeviceNotification(Zenmetor.Localization.Strings.GetParticularString("Local notification", "Your PVE energy has been refilled"), pveRefills.Last().durableToBeFinished - timeNow);
			}
			if (pvpRefills.Count > 0)
			{
				//sort!
				pvpRefills.Sort((i, j) => i.durableToBeFinished.CompareTo(j.durableToBeFinished));

				CreateLocalDeviceNotification(Zenmetor.Localization.Strings.GetParticularString("Local notification", "Your PVP energy has been refilled"), pvpRefills.Last().durableToBeFinished - timeNow);
			}

			// These reminders are scheduled on every pause regardless of game state, 3, 7 and 15
			// days after it.
			int[] daysToSendNotificationInAdvance = new int[] { 3, 7, 15 };
			foreach (int days in daysToSendNotificationInAdvance)
			{
				CreateLocalDeviceNotification(Zenmetor.Localization.Strings.GetParticularString("Local notification", "Several days has passed since you were in game. Go back!"), new TimeSpan(days, 0, 0, 0));
			}

			FTBOffer ftbo = Env.play.info.GetFTBOffer();
			if (ftbo != null)
			{
				// Targets two hours before the offer ends. An offer ending in 5 hours gives a
				// 3-hour delay, while one ending in 1 hour gives a negative span and is skipped.
				TimeSpan messageTimeDiff = (ftbo.durableToBeFinished - new TimeSpan(2, 0, 0)) - timeNow;
				if (messageTimeDiff.Ticks > 0)
					CreateLocalDeviceNotification(Zenmetor.Localization.Strings.GetParticularString("Local notification", "You have only 2 hours left to get for free your first time buyer offer!"), messageTimeDiff);
			}

			SeasonRef os = Env.play.info.GetOngoingSeason();
			if (os != null)
			{
				CreateLocalDeviceNotification(string.Format(Zenmetor.Localization.Strings.GetParticularString("Local notification", "Season {0} is finished. Check if you got any prizes from!"), os.name), os.dateEnding - timeNow);
			}

			var activeLeaderboardCompleteTime = Env.leaderboards.GetActiveLeaderboardCompleteTime();
			var activeLeaderboardCompleteTimeDiff = activeLeaderboardCompleteTime - timeNow;
			// Scheduled only when more than 10 seconds remain before the leaderboard completes.
			if (activeLeaderboardCompleteTimeDiff > new TimeSpan(0, 0, 10))
				CreateLocalDeviceNotification(Zenmetor.Localization.Strings.GetParticularString("Local notification", "Leaderboard is complete. Check if got any prizes from!"), activeLeaderboardCompleteTimeDiff);
		}

		private void CreateLocalDeviceNotification(string message, TimeSpan span)
		{
			// The cast truncates toward zero, so a 90.7-second span is scheduled as 90 seconds.
			ANotificationManager.ScheduleNotificationSecFromNow((int)span.TotalSeconds, message, string.Empty);
		}

		public string pushToken
		{
			get
			{
				return "Not assigned";
			}
			private set { }
		}

		public override void ShutDown() { base.ShutDown(); }

		public override void Update() { base.Update(); }

		public void ResetRemoteNotifications()
		{
		}
		
		#endregion
	}
}
