using System;
using System.Globalization;

/// <summary>
/// When a patch applies: from start to end (UTC, "yyyy-MM-dd HH:mm:ss" or any invariant date form),
/// once, or again every "every" periods (1 when not given) when a period is set.
/// </summary>
public class Timing
{
	public enum Period
	{
		Day,
		Week,
		Month,
		Year
	}

	public string strStart;
	public string strEnd;
	public Period? period;
	public string every;

	/// <summary>
	/// The occurrence of this timing that starts last at or before the given time (the first one
	/// when the time is earlier), or null when the dates can't be read.
	/// </summary>
	public TimeRange GetCloseRange(DateTime time)
	{
		DateTime start, end;
		if (!TryParse(strStart, out start) || !TryParse(strEnd, out end) || end < start)
		{
			return null;
		}
		if (period == null || time <= start)
		{
			return new TimeRange(start, end);
		}
		int step = string.IsNullOrEmpty(every) ? 1 : int.Parse(every, CultureInfo.InvariantCulture);
		int count = 0;
		while (Shift(start, (count + 1) * step) <= time)
		{
			count++;
		}
		return new TimeRange(Shift(start, count * step), Shift(end, count * step));
	}

	DateTime Shift(DateTime date, int periods)
	{
		switch (period.Value)
		{
			case Period.Day: return date.AddDays(periods);
			case Period.Week: return date.AddDays(7 * periods);
			case Period.Month: return date.AddMonths(periods);
			default: return date.AddYears(periods);
		}
	}

	static bool TryParse(string value, out DateTime date)
	{
		return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date);
	}
}
