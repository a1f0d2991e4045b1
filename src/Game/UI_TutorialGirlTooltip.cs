/*
 * Exclusion subtype with screen, text and onClosed; Done() removes this instance from
 * Env.play.exclusions.
 */
using System;
using System.Collections.Generic;

namespace Game
{
public class UI_TutorialGirlTooltip : Exclusion
{
	public UIScreen screen;
	public string textLocalized;
	public System.Action onClosed;

	public void Done()
	{
		Env.play.exclusions.Remove(this);
	}
}

}
