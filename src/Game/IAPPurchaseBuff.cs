/*
 * A count-based buff with no fields beyond the inherited counters.
 */
using UnityEngine;

namespace Game
{
public class IAPPurchaseBuff : CountDurable
{}
}
