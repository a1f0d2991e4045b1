// Stand-in for Unity's LODGroup and TouchScreenKeyboard: keep what they are given; an opened keyboard is on screen until made inactive and is never done.
namespace UnityEngine
{
	public class LODGroup : Component
	{
		public bool enabled { get; set; } = true;

		public void RecalculateBounds() { }

		public void ForceLOD(int index) { }
	}

	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	public class TouchScreenKeyboard
	{
		static TouchScreenKeyboard shown;

		TouchScreenKeyboard(string text) { this.text = text; }

		/// <summary>The last keyboard opened, which the user types into.</summary>
		public static TouchScreenKeyboard Shown { get { return shown; } }

		/// <summary>True while the last keyboard opened is active.</summary>
		public static bool visible { get { return shown != null && shown.active; } }

		public string text { get; set; }
		public bool active { get; set; } = true;
		public bool done { get { return false; } }
		public bool wasCanceled { get { return false; } }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
		{
			shown = new TouchScreenKeyboard(text);
			return shown;
		}
	}
}
