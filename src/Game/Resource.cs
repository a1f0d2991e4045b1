namespace Game
{
//ENERGY - if you get out of energy - you can not continue racing
//A struct which defines how much energy balance needed to purchase some item
public struct Resource
{
    public int pveEnergy;
    public int pvpEnergy;

    /// <summary>
    /// True if either energy is below zero. Zero counts as not negative.
    /// </summary>
    public bool IsNegative()
    {
        return pveEnergy < 0 || pvpEnergy < 0;
    }

    public override string ToString()
    {
        return "pveEnergy: " + pveEnergy + "; pvpEnergy: " + pvpEnergy;
    }

    /// <summary>
    /// Component-wise. Balance {3, 1} minus cost {2, 2} gives {1, -1}, so IsNegative is true
    /// because pvp energy is short.
    /// </summary>
    public static Resource operator -(Resource r1, Resource r2)
    {
        var r = new Resource();
        r.pveEnergy = r1.pveEnergy - r2.pveEnergy;
        r.pvpEnergy = r1.pvpEnergy - r2.pvpEnergy;
        return r;
    }  

    /// <summary>
    /// Component-wise sum. Large values wrap, since the arithmetic is unchecked.
    /// </summary>
    public static Resource operator +(Resource r1, Resource r2)
    {
        var r = new Resource();
        r.pveEnergy = r1.pveEnergy + r2.pveEnergy;
        r.pvpEnergy = r1.pvpEnergy + r2.pvpEnergy;
        return r;
    }  
}

}
