/*
 * Five credential kinds for a player account, from local to nickname.
 */
namespace zenmetor.Telbeto
{
	public enum PlayerCredentialType 
	{
		LOCAL,
		EMAIL,
		TWITTER,
		FACEBOOK,
		NICKNAME
	}
}
