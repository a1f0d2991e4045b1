// Stand-in for the maker's Facebook plug-in (Zenmetor.Facebook): no Facebook app is set up in this build.
namespace Zenmetor
{
	public static class Facebook
	{
		/// <summary>Empty: this build has no Facebook app id.</summary>
		public static string GetAppID()
		{
			return string.Empty;
		}
	}
}
