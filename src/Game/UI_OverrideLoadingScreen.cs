/*
 * Exclusion subtype with hint text, a tutorial step, and show and close callbacks.
 */
using System;

namespace Game
{
	public class UI_OverrideLoadingScreen :Exclusion
	{
		public string TutorialHintText;
		public TutorialStep TutorialStepID;
		public System.Action OnShow;
		public System.Action OnClose;
	}
}
