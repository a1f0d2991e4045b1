using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Localization
{
	/// <summary>
	/// The localization service: ReloadLocales loads the translations of Strings.Locale from the
	/// resource "Locales/&lt;locale&gt;" (a line per text: "context|text", a tab, the translation),
	/// or, where none is shipped, leaves Strings giving the default texts.
	/// </summary>
	public class Localization
	{
		public Config.ResourceSource source = Config.ResourceSource.Resources;

		public void ReloadLocales()
		{
			Dictionary<string, string> table = new Dictionary<string, string>();
			TextAsset asset = source == Config.ResourceSource.Resources ? Resources.Load("Locales/" + Strings.Locale) as TextAsset : null;
			if (asset != null)
			{
				foreach (string line in asset.text.Split('\n'))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0) table[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r');
				}
			}
			Strings.Load(Strings.Locale, table);
		}
	}
}
