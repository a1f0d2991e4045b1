/*
 * Hint categories: the four race modes, then Any and two Any variants.
 */
namespace Game
{
	public enum HintType
	{
		Motocross,
		SpeedAndStyle,
		StepUp,
		Freestyle,
		
		Any,
		Any_Josh,
		Any_Wes
	};
}
