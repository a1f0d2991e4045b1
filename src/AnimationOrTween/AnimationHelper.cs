using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// What to do when the 'enable' condition gets triggered.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
	}

	/// <summary>
	/// What to do when the 'disable' condition gets triggered.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Negative, zero and positive values line up with Direction, so one sign tells the
		/// direction.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// Direction to animate the tweens towards.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Toggle is zero, with reverse and forward on either side as -1 and 1.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// When the animation should play.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// The True and False variants fire on only one edge of the hover, press, activate or
		/// select state.
		/// </summary>
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}
}
