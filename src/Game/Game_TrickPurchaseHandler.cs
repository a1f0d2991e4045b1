/*
 * Exclusion subtype holding an onPurchased callback, null unless assigned.
 */
using System;

namespace Game
{
public class Game_TrickPurchaseHandler:Exclusion
{
	public System.Action onPurchased;
}

}
