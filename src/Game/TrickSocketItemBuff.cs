/*
 * A time-limited buff that pairs a trick with a trick socket item; both ids resolve through the
 * reference lookup.
 */
namespace Game
{
public class TrickSocketItemBuff : TimeDurable
{
public string trick;
	public string trickSocketItem;

public TrickRef Trick(IReference reference)
{
	return reference.Get<TrickRef>(trick);
}

public TrickSocketItemRef TrickSocketItem(IReference reference)
{
	return reference.Get<TrickSocketItemRef>(trickSocketItem);
}
}
}
