// Stand-in for the A/B variant lookup through the Telbeto game server (Zenmetor.ABTesting.TelbetoABTestingResolver): it reaches no server and resolves nothing.
namespace Zenmetor.ABTesting
{
	public class TelbetoABTestingResolver : IABTestingResolver
	{
		/// <summary>serverCode names the game server that would be asked; nothing is asked here.</summary>
		public TelbetoABTestingResolver(string serverCode)
		{
		}

		/// <summary>Null: no variant can be asked for without the server.</summary>
		public ABTestingResolution Resolve()
		{
			return null;
		}
	}
}
