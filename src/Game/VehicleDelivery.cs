/*
 * A timed delivery of a vehicle, stored by id and resolved on demand.
 */
namespace Game
{
public class VehicleDelivery : TimeDurable
{
public string vehicle;

public VehicleRef Vehicle(IReference reference)
{
	return reference.Get<VehicleRef>(vehicle);
}
}
}
