namespace Game
{
	public class LevelRef : EntityRef
	{
	    public int level;
        
	    /// <summary>
	    /// XP required to reach Next LEVEL
	    /// </summary>
	    public int xpRequired;
	    public int reward_HC;
	}
}
