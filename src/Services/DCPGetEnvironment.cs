/*
 * Downloads the environment and maintenance configs from the given base URL into persistent
 * storage, decodes both as JSON and passes them to the success callback as one Result. The flow
 * mirrors DCPGetContent: a SkipDCP path builds an offline Result directly; otherwise two plain
 * downloadable files are registered, pipeline handlers are wired and the update starts. Sleep is
 * blocked while the pipeline runs, and each handler restores the system setting before raising its
 * callback and finishing. CanAvoidMaintenance is a separate static check whose result is cached in
 * Env.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Zenmetor.Localization;
using Zenmetor.DynamicContentPipeline;
using Zenmetor.ABTesting;
using Strings 						= Zenmetor.Localization.Strings;
using Zenmetor.JSON;

namespace Services
{
	internal class DCPGetEnvironment : GameAction
	{
		private const string Environment_config = "Environment.config";
		private const string Maintenance_config = "Maintenance.config";
		private const string Local_config = "Local.config";

		//Represents DCP success result
		public class Result
		{
			public EnvironmentState environmentState;
			public MaintenanceState maintenanceState;

			public class EnvironmentState
			{
				public string gameId;
				public string cgsId;

				public zenmetor.Telbeto.Endpoint endPoint;
				/// <summary>
				/// Starts as an empty map for instances created with new, as in the SkipDCP result.
				/// </summary>
				public Dictionary<OperationCode, int> timeouts = new Dictionary<OperationCode, int>();

				public string			tapjoyGameAppID;
				public string			tapjoyGameSecretKey;
				public string			tapjoyGamePPE;

				public string			adColonyAppID;
				public string			adColonyZoneID;

				public string			flurryAdsApiKey;
				public string			flurryAdsSpaceName;
			}

			public class MaintenanceState
			{
				public enum Status
				{
					OFF,
					ON
				}

				public Status status;
				public string message;

				public enum Throttle
				{
					OFF,
					ON
				}

				public Throttle throttle;
				public string throttleMessage;

				public int throttlePvP;
				/// <summary>
				/// Defaults to 100 for instances created with new. Status and throttle default to
				/// OFF, the first member of each enum.
				/// </summary>
				public int leaderboardCap = 100;
			}
		}

		Action					onVerObsolete;
		Action					onVerDeprecated;
		Action					onConfigsDonwloadFail;
		Action<Exception>		onDCPFail;
		Action<Result>			onDCPSuccess;

		UILabel 				progressIndicator;
		string					baseUrl;

		public DCPGetEnvironment(
			string baseUrl,
			Action<Result> 		onDCPSuccess,
			Action				onVerObsolete, 
			Action				onVerDeprecated, 
			Action				onConfigsDonwloadFail, 
			Action<Exception>	onDCPFail,
			UILabel 			progressIndicator
			)
		{
			this.onVerObsolete = onVerObsolete;
			this.onVerDeprecated = onVerDeprecated;
			this.onConfigsDonwloadFail = onConfigsDonwloadFail;
			this.onDCPFail = onDCPFail;
			this.onDCPSuccess = onDCPSuccess;
			this.progressIndicator = progressIndicator;
			this.baseUrl = baseUrl;
		}

		public override void Start()
		{
			Env.OnUpdate += Update;

			// Offline result: placeholder ids with the DEV endpoint, and a maintenance state left
			// with status and throttle OFF, so only the localized messages are set.
			if (Env.flags.Has(EnvFlags.SkipDCP))
			{
				LangUtils.InvokeEvent(onDCPSuccess, new Result()
				{
					environmentState = new Result.EnvironmentState()
					{
						gameId 						= "com.zenmetor.stuntracing.offline",

						endPoint 					= zenmetor.Telbeto.Endpoint.DEV,
						cgsId 						= "offline_proxy",
						tapjoyGameAppID				= "TAPJOY_APP_ID",
						tapjoyGameSecretKey			= "TAPJOY_SECRET_KEY",
						tapjoyGamePPE				= "TAPJOY_PPE_ID",
						adColonyAppID				= "ADCOLONY_APP_ID",
						adColonyZoneID				= "ADCOLONY_ZONE_ID",
						flurryAdsApiKey				= "FLURRY_API_KEY",
						flurryAdsSpaceName			= ""
					},

					maintenanceState = new Result.MaintenanceState()
					{
						message = Strings.GetParticularString("System message", "Server Maintenance is being held. Please, try again later"),
						throttleMessage = Strings.GetParticularString("System message", "Game servers are overloaded. Please, try again later"),
					}
				});
				Finish();
				return;
			}

			CustomConfigs.UnregisterAll();
			// Download URLs are baseUrl + "/" + file name, and each file is saved under
			// persistentDataPath, where Handle_DCPSuccess reads it back. The pipeline itself is
			// initialized with Env.ids.baseUrl and no A/B resolver.
			CustomConfigs.RegisterDownloadableFile(new string[]{baseUrl + "/" + Environment_config}, System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, Environment_config));
			CustomConfigs.RegisterDownloadableFile(new string[]{baseUrl + "/" + Maintenance_config}, System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, Maintenance_config));
			DynamicContent.Init(Env.ids.baseUrl, null);
			DynamicContent.OnObsoleteForcedUpdate			= Handle_ObsoleteForcedUpdate;
			DynamicContent.OnDeprecatedForcedUpdate			= Handle_DeprecatedForcedUpdate;
			DynamicContent.OnFail							= Handle_DLCFail;
			DynamicContent.OnSuccess						= Handle_DCPSuccess;
			// Gives the custom-content scope the same progress-meter share as the asset-bundle
			// scope.
			DynamicContent.ProgressMeterSplitting[DynamicContent.UpdateScope.CustomDynamicContent] = DynamicContent.ProgressMeterSplitting[DynamicContent.UpdateScope.AssetBundles];
			//Block sleep
			Screen.sleepTimeout = SleepTimeout.NeverSleep ;
			DynamicContent.StartContentUpdate();
		}

		void Update()
		{
			if (progressIndicator != null && DynamicContent.IsUpdateInProgress())
			{
				progressIndicator.text = Strings.GetParticularString("Message while game updates content from server", "Loading")  + " (" + Mathf.RoundToInt(DynamicContent.Progress * 100) + "%)";
			}			
		}

		/// <summary>
		/// Removes the Update subscription added in Start.
		/// </summary>
		protected override void Release()
		{
			base.Release();
			Env.OnUpdate 				-= Update;
		}

		void Handle_ObsoleteForcedUpdate(ForcedUpdateResolver resolver)
		{
			// Restores the normal sleep behaviour that Start turned off before the pipeline ran.
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			resolver.StopPipeline();
			LangUtils.InvokeEvent(onVerObsolete);
			Finish();
		}

		void Handle_DeprecatedForcedUpdate(ForcedUpdateResolver resolver)
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			resolver.StopPipeline();
			LangUtils.InvokeEvent(onVerDeprecated);
			Finish();
		}

		void Handle_DLCFail(Exception error)
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			LangUtils.InvokeEvent(onDCPFail, error);
			Finish();
			return;
		}

		void Handle_DCPSuccess()
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			Result res = new Result();
			try
			{
				// If either file is missing, unreadable or fails to decode, control lands in the
				// catch and is reported as a config download failure. On success, both states come
				// from JSON.
				res.environmentState = JSONCodec.Decode<Result.EnvironmentState>(Encoding.UTF8.GetString(StorageManager.ReadFromLocation(System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, Environment_config))));
				res.maintenanceState = JSONCodec.Decode<Result.MaintenanceState>(Encoding.UTF8.GetString(StorageManager.ReadFromLocation(System.IO.Path.Combine(UnityEngine.Application.persistentDataPath, Maintenance_config))));
			}
			catch (Exception)
			{
				LangUtils.InvokeEvent(onConfigsDonwloadFail);
				Finish();
				return;
			}

			LangUtils.InvokeEvent(onDCPSuccess, res);
			Finish();
			return;
		}

		/// <summary>
		/// Returns true when a Local.config file exists in temporaryCachePath. The first successful
		/// check is cached in Env.canAvoidMaintenance, so later changes to the file are not seen.
		/// An exception returns false without caching anything.
		/// </summary>
		public static bool CanAvoidMaintenance()
		{
			try
			{
				if(!Env.canAvoidMaintenance.HasValue)
				{
					Env.canAvoidMaintenance = System.IO.File.Exists(Path.Combine(UnityEngine.Application.temporaryCachePath, Local_config));
				}
				return Env.canAvoidMaintenance.Value;
			}
			catch(Exception)
			{
				return false;
			}
		}
	}
}
