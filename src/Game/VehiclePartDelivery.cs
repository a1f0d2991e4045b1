/*
 * A timed delivery of one part for a vehicle; PlayRules scans the ongoing ones to swap in parts
 * being delivered.
 */
namespace Game
{
public class VehiclePartDelivery : TimeDurable
{
public string vehicle;
public string vehiclePart;

public VehicleRef Vehicle(IReference reference)
{
	return reference.Get<VehicleRef>(vehicle);
}

public VehiclePartRef VehiclePart(IReference reference)
{
	return reference.Get<VehiclePartRef>(vehiclePart);
}
}
}
