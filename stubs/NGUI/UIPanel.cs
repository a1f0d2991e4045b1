// Stand-in for the NGUI UI toolkit's UIPanel: keeps its alpha; batches and draws nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	float alphaValue = 1f;

	public float alpha { get { return alphaValue; } set { alphaValue = Mathf.Clamp01(value); } }

	public void UpdateDrawcalls() { }
}
