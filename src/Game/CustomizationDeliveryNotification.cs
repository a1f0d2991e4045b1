/*
 * A notification about one customization; the customization id both forms its id and resolves the
 * reference.
 */
using System;

namespace Game
{
public class CustomizationDeliveryNotification : Notification
{
public string customizationId;

public CustomizationRef Customization(IReference reference)
{
	return reference.Get<CustomizationRef>(customizationId);
}

protected override String GetSpecificId()
{
	return customizationId;
}
}
}
