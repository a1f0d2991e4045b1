/*
 * Tracks whether the Tapjoy offerwall is on screen and reacts to its state changes. Playhaven
 * reads IsShown to suppress ad placements while the offerwall is open. When the offerwall closes,
 * OnTapjoyClosed queues Playhaven's tj_closed placement and, once the play state is loaded, asks
 * the game to check for Tapjoy currency. If the offerwall fails, a message box appears and the
 * shown flag is cleared. A video playing inside Tapjoy pauses the game's sound, and the sound
 * resumes when it ends.
 */
using zenmetor;
using Zenmetor;
using Zenmetor.Tapjoy;
using Zenmetor.Plugins.AAds;
using UnityEngine;

namespace Services
{
	public class Tapjoy : Service
	{
		private bool _isShown = false;

		public Tapjoy()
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
		}

		public override void ShutDown()
		{
			base.ShutDown();
		}
		#endregion

		public void SendActionId()
		{
			// The action id is read from a platform property rather than written in code.
			AAds.Tapjoy.ActionComplete(AJavaTools.Properties.GetProperty("TAPJOY_PPA_TUTORIAL_COMPLETE", null));
		}

		public void OpenOfferwall()
		{
			Advertising.LaunchGetFreeCredits();
		}

		private void OnTapjoyOfferwallStateChanged(OfferwallState state)
		{
			switch (state)
			{
				case OfferwallState.Open:
					_isShown = true;
					break;
				case OfferwallState.Closed:
					OnTapjoyClosed();
					break;
				case OfferwallState.Failed:
					ShowTapjoyConnectionError();
					break;
			}
		}

		public void OnTapjoyClosed()
		{
			_isShown = false;

			Env.playhaven.Handle_TapJoyClosed();

			if (Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				Env.play.CheckIfTapjoyCurrencyConsumed();
			}
		}

		public void ShowTapjoyConnectionError()
		{
			// The flag is cleared here as well, so a failed open does not keep Playhaven
			// placements blocked.
			MessageBox messageBox = MessageBox.Create("\n" + Zenmetor.Localization.Strings.GetParticularString("Tapjoy message", "Sorry, this service is not ready.Please try again later."), string.Empty, 1060f, 360f);
			UIMessages.AddMessageBoxOnTopOfStack(messageBox);
			_isShown = false;
		}

		private void OnTapjoyVideoStateChanged(bool videoEnabled)
		{
			if (videoEnabled)
			{
				SRSoundManager.smInstance.PauseSoundSystem(0.0f);
			}
			else
			{
				SRSoundManager.smInstance.ResumeSoundSystem(1.0f);
			}
		}
	}
}
