// Stand-in for the content downloader (Zenmetor.DynamicContentPipeline.DynamicContent): with no network, every update ends through OnFail.
using System;
using System.Collections.Generic;
using System.Net.Http;
using Zenmetor.ABTesting;

namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// Downloads nothing. StartContentUpdate reports the failure to OnFail at once, so no update is
	/// ever in progress, Progress stays 0, ABTestingResolution stays null and no forced update is
	/// announced (that would need the server's version answer).
	/// </summary>
	public static class DynamicContent
	{
		public enum UpdateScope
		{
			CustomDynamicContent,
			AssetBundles
		}

		static string baseUrl;

		/// <summary>Share of the progress meter per scope; every scope starts with an equal share.</summary>
		public static Dictionary<UpdateScope, float> ProgressMeterSplitting { get; private set; } = EqualShares();

		public static Action<ForcedUpdateResolver> OnObsoleteForcedUpdate { get; set; }

		public static Action<ForcedUpdateResolver> OnDeprecatedForcedUpdate { get; set; }

		public static Action<Exception> OnFail { get; set; }

		public static Action OnSuccess { get; set; }

		public static float Progress { get; private set; }

		/// <summary>The A/B variant the last update resolved; null, since none is resolved here.</summary>
		public static ABTestingResolution ABTestingResolution { get; private set; }

		/// <summary>resolver may be null (no A/B testing); this stand-in never asks it.</summary>
		public static void Init(string baseUrl, IABTestingResolver resolver)
		{
			DynamicContent.baseUrl = baseUrl;
			Progress = 0f;
			ABTestingResolution = null;
		}

		public static bool IsUpdateInProgress()
		{
			return false;
		}

		public static void StartContentUpdate()
		{
			Exception error = new HttpRequestException("Content update failed: no network in this build; nothing downloaded from '"
				+ baseUrl + "' for " + CustomConfigs.RegisteredCount + " registered file(s)");
			if (OnFail != null) OnFail(error);
		}

		static Dictionary<UpdateScope, float> EqualShares()
		{
			Array scopes = Enum.GetValues(typeof(UpdateScope));
			Dictionary<UpdateScope, float> shares = new Dictionary<UpdateScope, float>();
			foreach (UpdateScope scope in scopes) shares[scope] = 1f / scopes.Length;
			return shares;
		}
	}
}
