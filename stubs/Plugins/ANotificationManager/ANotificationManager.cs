// Stand-in for the device's local-notification plug-in (ANotificationManager): keeps what is scheduled so tests can see it, shows nothing.
using System;
using System.Collections.Generic;

/// <summary>
/// Scheduled notifications are kept in Scheduled until ClearScheduledNotifications. None is ever
/// delivered (there is no device), so there are never active ones to clear. Reached without a
/// using by its callers, hence the global namespace.
/// </summary>
public static class ANotificationManager
{
	public sealed class ScheduledNotification
	{
		public ScheduledNotification(int secondsFromNow, string message, string extra, DateTime dueUtc)
		{
			SecondsFromNow = secondsFromNow;
			Message = message;
			Extra = extra;
			DueUtc = dueUtc;
		}

		public int SecondsFromNow { get; private set; }

		public string Message { get; private set; }

		/// <summary>The third text the caller passes (the game passes an empty string).</summary>
		public string Extra { get; private set; }

		/// <summary>The clock time (UTC) at which a device would show it.</summary>
		public DateTime DueUtc { get; private set; }
	}

	static readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

	public static IList<ScheduledNotification> Scheduled { get { return scheduled.AsReadOnly(); } }

	/// <summary>Whether the player allows notifications; on until SetEnabled says otherwise.</summary>
	public static bool Enabled { get; private set; } = true;

	public static void SetEnabled(bool enabled)
	{
		Enabled = enabled;
	}

	public static void ScheduleNotificationSecFromNow(int seconds, string message, string extra)
	{
		scheduled.Add(new ScheduledNotification(seconds, message, extra, DateTime.UtcNow.AddSeconds(seconds)));
	}

	public static void ClearScheduledNotifications()
	{
		scheduled.Clear();
	}

	/// <summary>Nothing was ever shown, so there is nothing to clear.</summary>
	public static void ClearActiveNotifications()
	{
	}
}
