/*
 * Holds the settings used to build a vehicle and its rider: the context it is shown in, the
 * vehicle model, decals and colour adjustments, and the rider's helmet, shirt and pants texture
 * ids. The copy constructor carries over all ten fields. A new field therefore has to be added
 * there as well, or copies will get the field's default instead.
 */
using Game;
using UnityEngine;


public class VehicleBuildProfile
{
    public enum Context
    {
        Shop,
        Race,
        PostRace,
        TricksPreview
    }

    public VehicleBuildProfile() { }
    public VehicleBuildProfile(VehicleBuildProfile other)
    {
        context = other.context;
        vehicleType = other.vehicleType;
        vehicleModelId = other.vehicleModelId;
        vehicleDecalsId = other.vehicleDecalsId;
        vehicleColorHueOffset = other.vehicleColorHueOffset;
        vehicleColorSaturationScale = other.vehicleColorSaturationScale;
        vehicleColorValueScale = other.vehicleColorValueScale;
        bikerHelmTextureId = other.bikerHelmTextureId;
        bikerShirtTextureId = other.bikerShirtTextureId;
        bikerPantsTextureId = other.bikerPantsTextureId;
    }

	public Context context = 0;	// Default is Context.Shop
	public VehicleType vehicleType = 0;
	public string vehicleModelId;
	public string vehicleDecalsId;
	/// <summary>
	/// Colour defaults are a hue offset of 0 and saturation and value scales of 1.
	/// </summary>
	public float vehicleColorHueOffset = 0.0f;
    public float vehicleColorSaturationScale = 1f;
    public float vehicleColorValueScale = 1f;
    public string bikerHelmTextureId;
    public string bikerShirtTextureId;
    public string bikerPantsTextureId;
}
