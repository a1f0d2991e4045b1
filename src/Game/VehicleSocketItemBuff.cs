/*
 * A time-limited buff tied to a vehicle, a vehicle socket item and a socket; both ids resolve
 * through the reference lookup.
 */
namespace Game
{
public class VehicleSocketItemBuff : TimeDurable
{
public string vehicle;
public string vehicleSocketItem;
	public Socket socket;

public VehicleRef Vehicle(IReference reference)
{
	return reference.Get<VehicleRef>(vehicle);
}

public VehicleSocketItemRef VehicleSocketItem(IReference reference)
{
	return reference.Get<VehicleSocketItemRef>(vehicleSocketItem);
}
}
}
