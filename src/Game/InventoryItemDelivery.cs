/*
 * A timed delivery of a count of one item, stored by id.
 */
namespace Game
{
public class InventoryItemDelivery : TimeDurable
{
public string itemId;
public int count;

public ItemRef Item(IReference reference)
{
	return reference.Get<ItemRef>(itemId);
}
}
}
