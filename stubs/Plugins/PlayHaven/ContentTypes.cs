// Stand-in for the PlayHaven content types that src/PlayHaven/Handlers.cs names (Error, Reward, Purchase); the game reads none of their members.
namespace PlayHaven
{
	/// <summary>An error a content request ends with. The stand-in raises none.</summary>
	public class Error
	{
	}

	/// <summary>A reward a content unit grants. The stand-in grants none.</summary>
	public class Reward
	{
	}

	/// <summary>A purchase a content unit offers. The stand-in offers none.</summary>
	public class Purchase
	{
	}
}
