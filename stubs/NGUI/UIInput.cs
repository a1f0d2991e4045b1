// Stand-in for the NGUI UI toolkit's UIInput: an input field keeping its text and length limit.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	string textValue = "";

	public int maxChars;

	/// <summary>The field's text, cut to maxChars when a limit is set.</summary>
	public string text
	{
		get { return textValue; }
		set
		{
			textValue = value ?? "";
			if (maxChars > 0 && textValue.Length > maxChars) textValue = textValue.Substring(0, maxChars);
		}
	}
}
