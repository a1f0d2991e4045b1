// Stand-in for the NGUI UI toolkit's UIWidget: the base of the drawn widgets; keeps its colour, alpha, depth and pivot, draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color { get; set; } = Color.white;
	public int depth { get; set; }
	public Pivot pivot { get; set; } = Pivot.Center;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	/// <summary>NGUI rebuilds the widget's geometry here; nothing is drawn, so there is nothing to do.</summary>
	public virtual void Update() { }
}
