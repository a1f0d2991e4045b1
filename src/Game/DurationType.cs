/*
 * Measures a duration in minutes or in races; TimeMins is the zero default.
 */
namespace Game
{
	public enum DurationType
	{
		TimeMins = 0,
		Races = 1
	}
}
