using System;

namespace Game
{
// Tends to end when time is over.
public abstract class TimeDurable : Durable
{
/// <summary>
/// Ends at durableToBeFinished, measured from durableStarted.
/// </summary>
public DateTime durableStarted;
public DateTime durableToBeFinished;
}
}
