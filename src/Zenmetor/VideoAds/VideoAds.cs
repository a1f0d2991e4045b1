using System;
using Zenmetor.VideoAds.Providers;

namespace Zenmetor.VideoAds
{
	/// <summary>
	/// Shows video ads through the first of its providers that is ready, and passes that provider's
	/// start, finish and reward events on.
	/// </summary>
	public static class VideoAds
	{
		static IProviderImpl[] providers = new IProviderImpl[0];

		public static event Action onStarted;
		public static event Action onFinished;
		public static event Action<uint> onReward;

		/// <summary>
		/// Initializes the providers; those that are not ready (Init gives null) are left out.
		/// </summary>
		public static void Init(IProvider[] candidates, string userId)
		{
			foreach (IProviderImpl old in providers)
			{
				old.Deactivate();
			}
			System.Collections.Generic.List<IProviderImpl> ready = new System.Collections.Generic.List<IProviderImpl>();
			foreach (IProvider candidate in candidates)
			{
				IProviderImpl impl = candidate.Init();
				if (impl == null) continue;
				impl.onStarted += delegate { if (onStarted != null) onStarted(); };
				impl.onFinished += delegate { if (onFinished != null) onFinished(); };
				impl.onReward += delegate(uint amount) { if (onReward != null) onReward(amount); };
				impl.Activate();
				ready.Add(impl);
			}
			providers = ready.ToArray();
		}

		public static bool isAvailable
		{
			get { return Array.Exists(providers, p => p.isAvailable); }
		}

		public static void Show()
		{
			IProviderImpl provider = Array.Find(providers, p => p.isAvailable);
			if (provider != null) provider.Show();
		}
	}
}
