/*
 * Classifies a jump as SIMPLE or STEP_UP; UNDEFINED is the zero default.
 */
namespace Game
{
	public enum JumpType
	{
		UNDEFINED,
		SIMPLE,
		STEP_UP
	}
}
