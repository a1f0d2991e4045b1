using System.Collections.Generic;

namespace Zenmetor.Localization
{
	/// <summary>
	/// Looks up the translation of a text in the current locale; with no translation loaded the
	/// default text itself is given.
	/// </summary>
	public static class Strings
	{
		static readonly Dictionary<string, string> translations = new Dictionary<string, string>();

		public static string Locale = "en";

		/// <summary>
		/// Replaces the loaded translations; keys are "context|text", or the text alone.
		/// </summary>
		public static void Load(string locale, Dictionary<string, string> table)
		{
			Locale = locale;
			translations.Clear();
			foreach (KeyValuePair<string, string> pair in table) translations[pair.Key] = pair.Value;
		}

		public static string GetParticularString(string context, string text)
		{
			string translated;
			if (translations.TryGetValue(context + "|" + text, out translated)) return translated;
			return GetString(text);
		}

		public static string GetString(string text)
		{
			string translated;
			return translations.TryGetValue(text, out translated) ? translated : text;
		}
	}
}
