/*
 * Exclusion subtype with no members; only its type distinguishes it.
 */
namespace Game
{
public class Race_IgnoreTouchDown : Exclusion
{
}

}
