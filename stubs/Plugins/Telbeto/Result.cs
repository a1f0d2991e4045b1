// Stand-in for Telbeto's Result type, which the game names only in using aliases and never calls.
namespace zenmetor.Telbeto
{
	/// <summary>Named by Services/OperationError.cs, NanigansSrv.cs and AuthenticationAttempt.cs as an alias only.</summary>
	public class Result
	{
	}
}
