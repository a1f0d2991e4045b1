// Stand-in for Unity's UnityEngine.SocialPlatforms namespace, which a game file names in a using line and uses nothing from.
namespace UnityEngine.SocialPlatforms
{
	public enum UserScope { Global = 0, FriendsOnly = 1 }
}
