/*
 * Two states a UI element can be set to: Emphasized or Inactive.
 */
namespace Game
{
	public enum UIElementState
	{
		Emphasized,
		Inactive
	}
	
}
