/*
 * The four race disciplines; GetMatchingRankedPVPRace picks a ranked event per mode.
 */
namespace Game
{
	public enum RaceMode
	{
		Motocross,
		SpeedAndStyle,
		StepUp,
		Freestyle
	};
}
