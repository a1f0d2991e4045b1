/*
 * Wraps a video-ad plugin that is set up with a single AdColony provider and the player's id.
 * Start and finish callbacks maintain _isShown and pause the game's sound while a video plays.
 * Reward and finish callbacks ask the game to check for Tapjoy currency once the play state is
 * loaded. Open shows a video when one is available and otherwise shows a "not ready" message box.
 */
using zenmetor;
using Zenmetor;
using Zenmetor.VideoAds;
using Zenmetor.VideoAds.Providers;

namespace Services
{
	public class VideoAds : Service
	{
		private bool _isShown = false;

		public VideoAds()
		{
		}

		public bool IsShown()
		{
			return _isShown;
		}

		#region Service Virtuals
		public override void StartUp()
		{
			base.StartUp();

			Zenmetor.VideoAds.VideoAds.Init(new Zenmetor.VideoAds.IProvider[]
			{
				new AdColonyProvider("1.0", Env.ids.adColonyAppID, Env.ids.adColonyZoneID)
			}, zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId);

			// Each handler is removed before it is added, so calling StartUp again does not
			// subscribe it twice.
			Zenmetor.VideoAds.VideoAds.onReward -= OnReward;
			Zenmetor.VideoAds.VideoAds.onReward += OnReward;
			Zenmetor.VideoAds.VideoAds.onStarted -= OnVideoStarted;
			Zenmetor.VideoAds.VideoAds.onStarted += OnVideoStarted;
			Zenmetor.VideoAds.VideoAds.onFinished -= OnVideoFinished;
			Zenmetor.VideoAds.VideoAds.onFinished += OnVideoFinished;
		}

		public override void ShutDown()
		{
			base.ShutDown();
		}
		#endregion

		public bool IsVideosAvailable()
		{
			return Zenmetor.VideoAds.VideoAds.isAvailable;
		}

		public void Open()
		{
			if (Zenmetor.VideoAds.VideoAds.isAvailable)
			{
				Zenmetor.VideoAds.VideoAds.Show();
			}
			else
			{
				MessageBox messageBox = MessageBox.Create("\n" + Zenmetor.Localization.Strings.GetParticularString("VideoAds message", "Sorry, this service is not ready.Please try again later."), string.Empty, 1060f, 360f);
				UIMessages.AddMessageBoxOnTopOfStack(messageBox);
			}
		}

		private void OnReward(uint i)
		{
			// The reward amount is ignored; the play state is left to work out what was credited.
			if (Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				Env.play.CheckIfTapjoyCurrencyConsumed();
			}
		}

		private void OnVideoStarted()
		{
			SRSoundManager.smInstance.PauseSoundSystem(0.0f);
			_isShown = true;
		}

		private void OnVideoFinished()
		{
			_isShown = false;
			// Sound resumes with 1.0 as its argument, while OnVideoStarted pauses it with 0.0.
			SRSoundManager.smInstance.ResumeSoundSystem(1.0f);

			if (Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				Env.play.CheckIfTapjoyCurrencyConsumed();
			}
		}
	}
}
