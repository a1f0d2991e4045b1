// Stand-in for the Android Java tools plug-in (namespace AJavaTools: build properties, store link, device accounts, app version) on a machine that is not an Android device.
namespace AJavaTools
{
	/// <summary>The Android build's properties. This build has none, so every lookup gets its default.</summary>
	public static class Properties
	{
		public static string GetProperty(string name, string defaultValue)
		{
			return defaultValue;
		}

		/// <summary>False: this is not a Google Play build.</summary>
		public static bool IsBuildGoogle()
		{
			return false;
		}

		/// <summary>False: this is not a T store build.</summary>
		public static bool IsBuildTStore()
		{
			return false;
		}
	}

	public static class Internet
	{
		/// <summary>Empty: with no store build there is no store page for the game.</summary>
		public static string GetGameURL()
		{
			return string.Empty;
		}
	}

	public static class DeviceInfo
	{
		/// <summary>Empty: no accounts are registered on this machine.</summary>
		public static string GetAccountEmails()
		{
			return string.Empty;
		}
	}

	public static class GameInfo
	{
		/// <summary>The version the host gives the application (UnityEngine.Application.version).</summary>
		public static string GetVersionName()
		{
			return UnityEngine.Application.version;
		}
	}
}
