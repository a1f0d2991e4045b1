// Stand-in for the ads plug-in's Tapjoy points query (Zenmetor.Plugins.AAds.Tapjoy): no network, so no points arrive.
namespace Zenmetor.Plugins.AAds
{
	public static class Tapjoy
	{
		/// <summary>Asks the network for the player's points; no answer comes, so nothing is granted.</summary>
		public static void GetPoints()
		{
		}
	}
}
