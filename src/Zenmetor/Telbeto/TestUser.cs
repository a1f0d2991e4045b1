/*
 * Selects one of two predefined test users.
 */
namespace zenmetor.Telbeto
{
	public enum TestUser
	{
		TESTUSER_1,
		TESTUSER_2
	}
}
