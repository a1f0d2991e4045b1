// Stand-in for the Nanigans tracker's start-up (Zenmetor.Nanigans): keeps the app id it is given, connects nowhere.
namespace Zenmetor
{
	public static class Nanigans
	{
		public static bool Initialized { get; private set; }

		public static string AppId { get; private set; }

		public static void Init(string appId)
		{
			AppId = appId;
			Initialized = true;
		}
	}
}
