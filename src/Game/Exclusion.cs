/*
 * Abstract base with no members; only subclasses can be created, through the protected
 * constructor.
 */
namespace Game
{
public abstract class Exclusion
{
    protected Exclusion()
    {
    }
}

}
