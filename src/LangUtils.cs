/*
 * Each helper works only on its arguments and keeps no state, and the null checks let callers pass
 * absent handlers, sources or text without guarding first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Small language helpers: raising a delegate that may be null, filling collections, joining,
/// and turning strings into enums or abbreviations.
/// </summary>
public static class LangUtils
{
	public static void InvokeEvent(Action handler)
	{
		// A null handler is skipped, so raising an event that has no subscribers does nothing.
		if (handler != null) handler();
	}

	public static void InvokeEvent<T>(Action<T> handler, T arg)
	{
		if (handler != null) handler(arg);
	}

	public static void InvokeEvent<T1, T2>(Action<T1, T2> handler, T1 arg1, T2 arg2)
	{
		if (handler != null) handler(arg1, arg2);
	}

	public static void InvokeEvent<T1, T2, T3>(Action<T1, T2, T3> handler, T1 arg1, T2 arg2, T3 arg3)
	{
		if (handler != null) handler(arg1, arg2, arg3);
	}

	public static void InvokeEvent<T1, T2, T3, T4>(Action<T1, T2, T3, T4> handler, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
	{
		if (handler != null) handler(arg1, arg2, arg3, arg4);
	}

	public static void AddCollection<T>(this ICollection<T> target, IEnumerable<T> source)
	{
		// A null source leaves the target unchanged, and duplicates are added as the target's own
		// Add allows.
		if (source == null) return;
		foreach (T item in source) target.Add(item);
	}

	public static void AddArray<T>(this List<T> target, T[] items)
	{
		if (items != null) target.AddRange(items);
	}

	public static string JoinToString<T>(this IEnumerable<T> items, Func<T, string> toString, string separator)
	{
		// Items keep their enumeration order: 1, 2, 3 with x => x.ToString() and ", " give "1, 2,
		// 3".
		return string.Join(separator, items.Select(toString).ToArray());
	}

	public static T StringToEnum<T>(string value)
	{
		// Case is ignored, so "red" matches a member named Red.
		return (T)Enum.Parse(typeof(T), value, true);
	}

	/// <summary>
	/// The first letter of each word, upper-cased: "Request timed out" gives "RTO".
	/// </summary>
	public static string AsAbbreviature(string text)
	{
		StringBuilder result = new StringBuilder();
		if (text == null) return "";
		foreach (string word in text.Split(new[] { ' ', '\t', '\n', '\r', '.', ',', ':', ';', '-', '_' }, StringSplitOptions.RemoveEmptyEntries))
		{
			// A word that starts with a symbol adds nothing: "(a) b" gives "B".
			if (char.IsLetterOrDigit(word[0])) result.Append(char.ToUpperInvariant(word[0]));
		}
		return result.ToString();
	}
}
