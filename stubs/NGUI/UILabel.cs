// Stand-in for the NGUI UI toolkit's UILabel: keeps its text and colours, and sizes its text roughly; draws nothing.
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	// NGUI's inline colour tags ([RRGGBB] and [-]), which take no room.
	static readonly Regex colourTag = new Regex(@"\[(?:[0-9a-fA-F]{6}|-)\]");

	string textValue = "";

	public string text { get { return textValue; } set { textValue = value ?? ""; } }
	public Color effectColor { get; set; } = Color.black;

	/// <summary>The printed size in units of the font's line height: each character is taken as half a line wide.</summary>
	public Vector2 relativeSize
	{
		get
		{
			string[] lines = colourTag.Replace(textValue, "").Split('\n');
			int longest = 0;
			foreach (string line in lines) if (line.Length > longest) longest = line.Length;
			return new Vector2(longest * 0.5f, lines.Length);
		}
	}
}
