/// <summary>
/// Exclusion subtype carrying a single Game.RaceMode value in mode.
/// </summary>
public class Race_ForcePvpGamemode : Game.Exclusion
{
	public Game.RaceMode mode;
}
