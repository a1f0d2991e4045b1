/*
 * A notification for a completed static event chain; the chain id forms its id and resolves the
 * chain.
 */
using System;

namespace Game
{
public class DailyEventCompleteNotification : Notification
{
public string completedChain;

public StaticEventChainRef CompletedChain(IReference reference)
{
	return reference.Get<StaticEventChainRef>(completedChain);
}

protected override String GetSpecificId()
{
	return completedChain;
}
}
}
