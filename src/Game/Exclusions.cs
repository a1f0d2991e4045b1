using System;
using System.Collections.Generic;

namespace Game
{
	/// <summary>
	/// The exclusions in force: tutorial and race hooks that the game's code looks up by type, and
	/// the overrides of UI elements' states and handlers.
	/// </summary>
	public class Exclusions
	{
		List<Exclusion> exclusions = new List<Exclusion>();
		List<Exclusion> backup = new List<Exclusion>();

		public void AddExclusion(Exclusion exclusion)
		{
			exclusions.Add(exclusion);
		}

		public void Remove(Exclusion exclusion)
		{
			exclusions.Remove(exclusion);
		}

		public void RemoveExclusions<T>() where T : Exclusion
		{
			exclusions.RemoveAll(e => e is T);
		}

		public T Get<T>() where T : Exclusion
		{
			foreach (Exclusion e in exclusions)
			{
				if (e is T) return (T)e;
			}
			return null;
		}

		public bool Has<T>() where T : Exclusion
		{
			return Get<T>() != null;
		}

		/// <summary>
		/// Keeps the exclusions in force aside and starts with none.
		/// </summary>
		public void BackupAndClear()
		{
			backup = exclusions;
			exclusions = new List<Exclusion>();
		}

		public void InactivateUIElement(UIElement element)
		{
			SetUIElementState(element, UIElementState.Inactive, true);
		}

		public void InactivateUIElements(IEnumerable<UIElement> elements)
		{
			foreach (UIElement element in elements) InactivateUIElement(element);
		}

		public void ActivateUIElement(UIElement element)
		{
			SetUIElementState(element, UIElementState.Inactive, false);
		}

		public void EmphasizeUIElement(UIElement element)
		{
			SetUIElementState(element, UIElementState.Emphasized, true);
		}

		public void UnEmphasizeUIElement(UIElement element)
		{
			SetUIElementState(element, UIElementState.Emphasized, false);
		}

		/// <summary>
		/// Inactive when the element is inactivated, or when all items are deactivated and it is not
		/// one of the exceptions.
		/// </summary>
		public bool IsInactive(UIElement element)
		{
			UI_DeactivateAllItems all = Get<UI_DeactivateAllItems>();
			return HasUIElementState(element, UIElementState.Inactive) || (all != null && !all.exceptions.Contains(element));
		}

		public bool IsEmphasized(UIElement element)
		{
			return HasUIElementState(element, UIElementState.Emphasized);
		}

		public Action GetExtendedHandler(UIElement element)
		{
			foreach (Exclusion e in exclusions)
			{
				UI_ExtendUIElementHandler handler = e as UI_ExtendUIElementHandler;
				if (handler != null && handler.element == element) return handler.onPressed;
			}
			return null;
		}

		/// <summary>
		/// The screen that follows the given one: the one an override of the UI flow names (the race
		/// map on the view it names), else the usual next screen.
		/// </summary>
		public GUIScreen GetNextScreenThroughOverrided(UIScreen from, GUIScreen next)
		{
			foreach (Exclusion e in exclusions)
			{
				UI_OverrideUIFlow flow = e as UI_OverrideUIFlow;
				if (flow != null && flow.from == from)
				{
					GUIScreen screen = GUIManager.Instance.GetScreen(flow.to);
					// The race map opens on the view that the flow names.
					if (screen is RaceMapScreen) ((RaceMapScreen)screen).SetStartState(flow.to);
					return screen;
				}
			}
			return next;
		}

		void SetUIElementState(UIElement element, UIElementState state, bool on)
		{
			exclusions.RemoveAll(e => e is UI_OverrideUIElementState && ((UI_OverrideUIElementState)e).element == element && ((UI_OverrideUIElementState)e).state == state);
			if (on) exclusions.Add(new UI_OverrideUIElementState() { element = element, state = state });
		}

		bool HasUIElementState(UIElement element, UIElementState state)
		{
			return exclusions.Exists(e => e is UI_OverrideUIElementState && ((UI_OverrideUIElementState)e).element == element && ((UI_OverrideUIElementState)e).state == state);
		}
	}
}
