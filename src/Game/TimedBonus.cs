/*
 * A time-limited bonus stored by id and resolved to its reference.
 */
namespace Game
{
public class TimedBonus : TimeDurable
{
public string timedBonus;

public TimedBonusRef TimeBonus(IReference reference)
{
	return reference.Get<TimedBonusRef>(timedBonus);
}
}
}
