/// <summary>
/// Exclusion subtype with no members; only its type distinguishes it.
/// </summary>
public class Game_FTBODisable : Game.Exclusion
{
}
