/*
 * A time-limited offer that pairs a vehicle with a customization, kept as ids that resolve through
 * the reference lookup.
 */
namespace Game
{
public class FTBOffer : TimeDurable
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
