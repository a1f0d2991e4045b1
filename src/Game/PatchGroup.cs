namespace Game
{
	//
	// These groups hold patch states
    //
	public enum PatchGroup
	{
		// VehicleRef
		Bike,
		
		// TrickRef
		Trick,
		
		// VehiclePartRef
		Upgrade,
		
		// CustomizationRef
		Customization,
		
		// CustomizationRef present in mask 
		// CustomizationSlot.BikeCustomization
		BikeCustomization,
		
		// as above, but for CustomizationSlot.HelmetCustomization
		HelmetCustomization,
		
		// as above, but for CustomizationSlot.JerseyCustomization
		JerseyCustomization,
		
		// as above, but for CustomizationSlot.PantsCustomization
		PantsCustomization,
		
		// as above, but for CustomizationSlot.KitCustomization
		KitsCustomization,
		
		// ItemRef
		PVPConsumableItem,
		
		// MysteryBox
		MysteryBox,
		
		// VehicleSocketItemRef
		BikeSocket,
		
		// TrickSocketItemref
		TrickSocket
	}
}
