/*
 * Exclusion subtype pairing a UIElement with an onPressed callback, both null unless assigned.
 */
using System;

namespace Game
{
	
	public class UI_ExtendUIElementHandler : Exclusion
	{
		public UIElement element;
		public System.Action onPressed;        
	}
	
}
