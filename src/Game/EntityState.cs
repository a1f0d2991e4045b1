namespace Game
{
// Represents dynamic state of playing entity.
// Most of other entity forms aggregates some object of this type. 
public abstract class EntityState
{
	/// <summary>
	/// Only subclasses may create it.
	/// </summary>
	protected EntityState()
	{}
}
}
