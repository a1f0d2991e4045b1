/*
 * Exclusion subtype pairing a socket item reference with a slot index.
 */
namespace Game
{
public class UI_OverrideSelectedBikeBoost : Exclusion
{
	public VehicleSocketItemRef itemRef;
	public int slotId;
}

}
