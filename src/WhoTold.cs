/// <summary>
/// Which side's character speaks: left or right.
/// </summary>
public enum WhoTold
{
    LeftPersonage,
    RightPersonage,
};
