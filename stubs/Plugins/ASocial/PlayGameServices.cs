// Stand-in for the Google Play Games sign-in plug-in (Zenmetor.Plugins.ASocial.PlayGameServices): stays signed out and shows nothing.
namespace Zenmetor.Plugins.ASocial
{
	public static class PlayGameServices
	{
		public static bool IsSignedIn { get { return false; } }

		/// <summary>No sign-in service is reachable: the player stays signed out.</summary>
		public static void SignIn()
		{
		}

		/// <summary>Signed out, so there is nothing to show.</summary>
		public static void ShowAchievements()
		{
		}

		/// <summary>Signed out, so there is nothing to show.</summary>
		public static void ShowLeaderboards()
		{
		}
	}
}
