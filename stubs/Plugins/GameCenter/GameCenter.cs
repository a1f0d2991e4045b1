// Stand-in for the Game Center sign-in and achievements service: stays signed out, shows and sends nothing.
namespace Zenmetor.Plugins
{
	public class GameCenter
	{
		public bool isAuthenticated { get { return false; } }

		/// <summary>Signed out, so there is nothing to show.</summary>
		public void ShowAchievements()
		{
		}

		/// <summary>Signed out, so there is nowhere to send them.</summary>
		public void SendAchievementsImmediately()
		{
		}
	}
}
