/*
 * Item kinds for VGP offers: None, Bike or MBox; None is zero.
 */
namespace Game
{
	public enum VGPItemType
	{
		None,
		Bike,
		MBox
	}
}
