/*
 * A ButtonHelper holding a MoneyCounter; Awake and Update defer to the base.
 */
using UnityEngine;

public class BuyButton : ButtonHelper
{
    public MoneyCounter moneyCounter;

    void Awake()
    {
        OnAwake();
    }

    protected override void Update()
    {
        base.Update();
    }
}
