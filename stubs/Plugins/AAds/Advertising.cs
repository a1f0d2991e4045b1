// Stand-in for the ads plug-in's offer screens (Zenmetor.Plugins.AAds.Advertising): none is supported, none is shown.
namespace Zenmetor.Plugins.AAds
{
	public static class Advertising
	{
		public static bool GetMoreGamesSupported { get { return false; } }

		/// <summary>Would open the "more games" screen; nothing is shown.</summary>
		public static void LaunchGetMoreGames()
		{
		}

		/// <summary>Would open the free-credits offer wall; nothing is shown.</summary>
		public static void LaunchGetFreeCredits()
		{
		}
	}
}
