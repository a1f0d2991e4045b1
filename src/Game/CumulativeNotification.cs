namespace Game
{
// Needed to iterate across specific notifications in contexts with generalized types 
public abstract class CumulativeNotification : Notification
{
/// <summary>
/// Merges another notification of the same concrete type into this one.
/// </summary>
public abstract void MergeData(CumulativeNotification other); 
}
}
