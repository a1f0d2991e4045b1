/*
 * A time-limited mechanic assistance for one pvMode value, resolved from its stored id.
 */
namespace Game
{
public class MechanicTimeAssistance : TimeDurable
{
public string mechanic;
public PvMode pvMode;

public MechanicAssistanceRef Mechanic(IReference reference)
{
	return reference.Get<MechanicAssistanceRef>(mechanic);
}
}
}
