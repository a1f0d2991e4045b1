/*
 * A timed delivery of a customization for a vehicle; the stored string ids resolve through the
 * given reference lookup.
 */
namespace Game
{
public class CustomizationDelivery : TimeDurable
{
public string vehicleId;
public string customizationId;

public VehicleRef Vehicle(IReference reference)
{
	return reference.Get<VehicleRef>(vehicleId);
}

public CustomizationRef Customization(IReference reference)
{
	return reference.Get<CustomizationRef>(customizationId);
}
}
}
