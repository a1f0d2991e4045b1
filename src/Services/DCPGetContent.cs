/*
 * Fetches the game's reference content through the dynamic content pipeline and hands it, with the
 * A/B-testing resolution, to the success callback. Start either takes a shortcut with embedded
 * resources when SkipDCP is set, or registers two A/B-tested downloadable files, wires four
 * pipeline handlers and starts the update. While the update runs, Update writes a progress
 * percentage to the optional label. Each handler raises one callback and then calls Finish.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using Zenmetor.Localization;
using Zenmetor.DynamicContentPipeline;
using Zenmetor.ABTesting;
using Zenmetor.JSON;

using Strings 						= Zenmetor.Localization.Strings;

namespace Services
{
	internal class DCPGetContent : GameAction
	{
		//Represents DCP success result
		public class Result
		{
			public string						ABTestingVairiantId;
			public Dictionary<string, string>	ABTestingResolve;

			public byte[]						reference;
			public byte[]						reference_override;
		}

		Action					onVerObsolete;
		Action					onVerDeprecated;
		Action					onConfigsDonwloadFail;
		Action<Exception>		onDCPFail;
		Action<Result>			onDCPSuccess;

		UILabel 				progressIndicator;

		public DCPGetContent(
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
		}

		public override void Start()
		{
			Env.OnUpdate += Update;

			// Offline path: both references come from embedded TextAsset resources, the variant is
			// labelled Offline and no download happens. Resources.Load returns null for a missing
			// asset, so reading .text after the cast would then throw.
			if (Env.flags.Has(EnvFlags.SkipDCP))
			{
				LangUtils.InvokeEvent(onDCPSuccess, new Result()
				{
					reference = Encoding.UTF8.GetBytes(((TextAsset)Resources.Load("reference")).text),
					reference_override = Encoding.UTF8.GetBytes(((TextAsset)Resources.Load("reference_override")).text),
					ABTestingVairiantId = "Offline",
					ABTestingResolve = new Dictionary<string, string>()
					{
						{"VariantId", "Offline"},
						{"reference", "reference.xml(embeded)"},
						{"reference_override", "reference_override.xml(embeded)"},
					}
				});
				Env.localization.ReloadLocales();
				Finish();
				return;
			}

			// Clears earlier registrations so only the two files registered next are downloaded.
			// Each file is saved under persistentDataPath, where Handle_DCPSuccess reads it back.
			CustomConfigs.UnregisterAll();
			CustomConfigs.RegisterABTestedDownloadableFile("reference", Path.Combine(Application.persistentDataPath, "reference.xml"));
			CustomConfigs.RegisterABTestedDownloadableFile("reference_override", Path.Combine(Application.persistentDataPath, "reference_override.xml"));

			Zenmetor.ABTesting.TelbetoABTestingResolver resolver = new TelbetoABTestingResolver(Env.ids.cgsCode);
			DynamicContent.Init(Env.ids.baseUrl, resolver);
			DynamicContent.OnObsoleteForcedUpdate			= Handle_ObsoleteForcedUpdate;
			DynamicContent.OnDeprecatedForcedUpdate			= Handle_DeprecatedForcedUpdate;
			DynamicContent.OnFail							= Handle_DLCFail;
			DynamicContent.OnSuccess						= Handle_DCPSuccess;
			Screen.sleepTimeout = SleepTimeout.NeverSleep ;
			DynamicContent.StartContentUpdate();
		}

		void Update()
		{
			if (progressIndicator != null && DynamicContent.IsUpdateInProgress())
			{
				// Example: a Progress of 0.456 gives RoundToInt(45.6) = 46, shown as the localized
				// Loading text followed by " (46%)".
				progressIndicator.text = Strings.GetParticularString("Message while game updates content from server", "Loading")  + " (" + Mathf.RoundToInt(DynamicContent.Progress * 100) + "%)";
			}			
		}

		/// <summary>
		/// Removes Update from Env.OnUpdate, undoing the subscription made at the top of Start.
		/// </summary>
		protected override void Release()
		{
			base.Release();
			Env.OnUpdate 				-= Update;
		}

		void Handle_ObsoleteForcedUpdate(ForcedUpdateResolver resolver)
		{
			resolver.StopPipeline();
			LangUtils.InvokeEvent(onVerObsolete);
			Finish();
		}

		void Handle_DeprecatedForcedUpdate(ForcedUpdateResolver resolver)
		{
			// The deprecated case raises the deprecated callback.
			resolver.StopPipeline();
			LangUtils.InvokeEvent(onVerDeprecated);
			Finish();
		}

		void Handle_DLCFail(Exception error)
		{
			LangUtils.InvokeEvent(onDCPFail, error);
			Finish();
			return;
		}

		void Handle_DCPSuccess()
		{
			byte[] reference;
			byte[] reference_override;
			try
			{
				// Any exception while reading either file, whether embedded or downloaded, is
				// reported as a config download failure instead of a success.
				if (Env.flags.Has(EnvFlags.UseEmbededReference))
				{
					reference = Encoding.UTF8.GetBytes(((TextAsset)Resources.Load("reference")).text);
					reference_override = Encoding.UTF8.GetBytes(((TextAsset)Resources.Load("reference_override")).text);
				}
				else
				{
					reference = StorageManager.ReadFromLocation(Path.Combine(Application.persistentDataPath, "reference.xml"));
					reference_override = StorageManager.ReadFromLocation(Path.Combine(Application.persistentDataPath, "reference_override.xml"));
				}
			}
			catch (Exception)
			{
				LangUtils.InvokeEvent(onConfigsDonwloadFail);
				Finish();
				return;
			}

			Result res = new Result()
			{
				reference = reference,
				reference_override = reference_override,
				ABTestingVairiantId = DynamicContent.ABTestingResolution.VariantId
			};

			res.ABTestingResolve = new Dictionary<string, string>();
			// Copies the resolution data into a new dictionary, so the result does not hold the
			// pipeline's own map.
			foreach(string key in DynamicContent.ABTestingResolution.Data.Keys)
			{
				res.ABTestingResolve.Add(
					key
					,DynamicContent.ABTestingResolution.Data[key]
				);
			}

			// The resolution data must contain a "reference" key, or this indexer throws
			// KeyNotFoundException outside the try above. Locales are reloaded only after the
			// success callback has run.
			Env.version = res.ABTestingResolve["reference"];
			LangUtils.InvokeEvent(onDCPSuccess, res);
			Env.localization.ReloadLocales();
			Finish();
			return;
		}
	}
}
