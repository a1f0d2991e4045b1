/*
 * The two energy resources; GetResourceRefillCost takes one to price its refill.
 */
namespace Game
{
	public enum ResourceType
	{
		PVEEnergy,
		PVPEnergy
	}
}
