namespace Game
{
// This type of durable tends to end when 'countToBeFinished' reached.
public abstract class CountDurable : Durable
{
/// <summary>
/// Finishes when countCurrent reaches countToBeFinished.
/// </summary>
public int countCurrent;
public int countToBeFinished;
}
}
