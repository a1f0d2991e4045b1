/*
 * Exclusion subtype holding an onPurchase callback that takes an ItemRef.
 */
using System;

namespace Game
{
public class UI_HandleBikeBoostPurchase : Exclusion
{
	public System.Action<ItemRef> onPurchase;
}

}
