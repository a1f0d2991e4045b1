namespace Game
{
    public class SeasonPrizeRef : EntityRef
    {
        public string gradeNameId;
	    /// <summary>
	    /// Virtual so subclasses can supply their own grade text.
	    /// </summary>
	    public virtual string gradeName
	    {
	    	get { return ResolveString(gradeNameId); }
	    	private set { }
	    }

        public string itemId;
        public ItemRef item;
        public int itemsAmount;

        /// <summary>
        /// Tokens required to unlock reward, when award with locked reward triggered, player receives tokens only
        /// </summary>
        public int tokensRequired;

        /// <summary>
        /// Grant scenario:
        ///   reward    - grant reward
        ///   tokens    - grant tokens only
        ///   locked    - grant tokens if locked, grant reward if unlocked
        ///   halfTokens - half tokens if reward already claimed 
        ///              - grant tokens if token requirements met
        ///              - grant reward if token requirements not met
        /// </summary>
        public SeasonGrant grantScenario;

        /// <summary>
        /// The base method is not called; the item is required because Get is used.
        /// </summary>
        public override void CacheReference(IReference reference)
        {
            item = reference.Get<ItemRef>(itemId);
        }
    }
}
