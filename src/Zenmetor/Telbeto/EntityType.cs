/*
 * Two kinds of entity: a player or a group.
 */
namespace zenmetor.Telbeto
{
	public enum EntityType
	{
		PLAYER,
		GROUP
	}
}
