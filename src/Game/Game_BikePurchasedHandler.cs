/*
 * Exclusion subtype: onBikePurchased stays null unless assigned, and onBikeDrive defaults to a
 * no-op.
 */
using System;

namespace Game
{

public class Game_BikePurchasedHandler:Exclusion
{
	public System.Action onBikePurchased;        
    public System.Action onBikeDrive = () => {};
}

}
