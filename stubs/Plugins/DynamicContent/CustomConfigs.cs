// Stand-in for the content downloader's file list (Zenmetor.DynamicContentPipeline.CustomConfigs): keeps what is registered, downloads none of it.
using System.Collections.Generic;

namespace Zenmetor.DynamicContentPipeline
{
	public static class CustomConfigs
	{
		static readonly List<string> localPaths = new List<string>();

		internal static int RegisteredCount { get { return localPaths.Count; } }

		public static void UnregisterAll()
		{
			localPaths.Clear();
		}

		/// <summary>A file whose address depends on the A/B variant, saved to localPath.</summary>
		public static void RegisterABTestedDownloadableFile(string name, string localPath)
		{
			localPaths.Add(localPath);
		}

		/// <summary>A file fetched from the first of urls that answers, saved to localPath.</summary>
		public static void RegisterDownloadableFile(string[] urls, string localPath)
		{
			localPaths.Add(localPath);
		}
	}
}
