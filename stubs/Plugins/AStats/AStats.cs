// Stand-in for the maker's analytics plug-in (AStats: Kontagent, MobileAppTracking, Nanigans): sends nothing, records the events it is given.
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Each call is kept in Events (oldest first, at most MaxEvents, the oldest dropped first) with the
/// tracker's name, the kind of call, the event name and its fields as text (numbers in invariant
/// culture, null fields kept as null). Nothing leaves the process. Reached without a using by its
/// callers, hence the global namespace.
/// </summary>
public static class AStats
{
	public enum Kind
	{
		Event,
		Action,
		Revenue
	}

	public sealed class TrackedEvent
	{
		public TrackedEvent(string tracker, Kind kind, string name, string[] fields)
		{
			Tracker = tracker;
			Kind = kind;
			Name = name;
			Fields = fields;
		}

		/// <summary>"Kontagent", "MobileAppTracking" or "Nanigans".</summary>
		public string Tracker { get; private set; }

		public Kind Kind { get; private set; }

		public string Name { get; private set; }

		public string[] Fields { get; private set; }

		public override string ToString()
		{
			return Tracker + " " + Kind + " " + Name + " [" + string.Join(", ", Fields) + "]";
		}
	}

	public const int MaxEvents = 1000;

	static readonly List<TrackedEvent> events = new List<TrackedEvent>();

	public static IList<TrackedEvent> Events { get { return events.AsReadOnly(); } }

	public static void ClearEvents()
	{
		events.Clear();
	}

	static void Record(string tracker, Kind kind, string name, params string[] fields)
	{
		if (events.Count >= MaxEvents) events.RemoveAt(0);
		events.Add(new TrackedEvent(tracker, kind, name, fields ?? new string[0]));
	}

	static string Text(IFormattable value)
	{
		return value.ToString(null, CultureInfo.InvariantCulture);
	}

	public static class Kontagent
	{
		public static bool SessionStarted { get; private set; }

		public static void StartSession()
		{
			SessionStarted = true;
		}

		public static void LogEvent(string name, string[] fields)
		{
			Record("Kontagent", Kind.Event, name, fields == null ? null : (string[])fields.Clone());
		}

		public static void LogEvent(string name, string field1, string field2, string field3, string field4, string field5)
		{
			Record("Kontagent", Kind.Event, name, field1, field2, field3, field4, field5);
		}

		/// <summary>amount in hundredths of the price.</summary>
		public static void RevenueTracking(int amount)
		{
			Record("Kontagent", Kind.Revenue, "revenue", Text(amount));
		}
	}

	public static class MobileAppTracking
	{
		public static bool Initialized { get; private set; }

		public static void Init()
		{
			Initialized = true;
		}

		public static void TrackAction(string action)
		{
			Record("MobileAppTracking", Kind.Action, action);
		}

		public static void RevenueTracking(string name, float price, string currency)
		{
			Record("MobileAppTracking", Kind.Revenue, name, Text(price), currency);
		}
	}

	public static class Nanigans
	{
		public static void TrackRevenue(string sku, decimal amount)
		{
			Record("Nanigans", Kind.Revenue, sku, Text(amount));
		}

		public static void LogEvent(string name, string value)
		{
			Record("Nanigans", Kind.Event, name, value);
		}
	}
}
