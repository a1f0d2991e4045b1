using UnityEngine;

/// <summary>
/// Recolours a material (the bike's paint) by a hue turn and saturation and value scales, given to
/// its shader as one colour matrix: RGB goes to YIQ, the IQ plane turns by the hue and scales by the
/// saturation, everything scales by the value, and the result goes back to RGB.
/// </summary>
[ExecuteInEditMode]
public class TransformHSV : MonoBehaviour
{
	public Material material;

	/// <summary>
	/// Degrees.
	/// </summary>
	public float hueOffset;
	public float saturationScale = 1.0f;
	public float valueScale = 1.0f;

	public Matrix4x4 HSVMatrix { get; private set; }

	void OnEnable()
	{
		UpdateHSVMatrix();
	}

	public void UpdateHSVMatrix()
	{
		float angle = hueOffset * Mathf.Deg2Rad;
		float vsu = valueScale * saturationScale * Mathf.Cos(angle);
		float vsw = valueScale * saturationScale * Mathf.Sin(angle);
		float v = valueScale;

		Matrix4x4 m = Matrix4x4.identity;
		m[0, 0] = 0.299f * v + 0.701f * vsu + 0.168f * vsw;
		m[0, 1] = 0.587f * v - 0.587f * vsu + 0.330f * vsw;
		m[0, 2] = 0.114f * v - 0.114f * vsu - 0.497f * vsw;
		m[1, 0] = 0.299f * v - 0.299f * vsu - 0.328f * vsw;
		m[1, 1] = 0.587f * v + 0.413f * vsu + 0.035f * vsw;
		m[1, 2] = 0.114f * v - 0.114f * vsu + 0.292f * vsw;
		m[2, 0] = 0.299f * v - 0.300f * vsu + 1.250f * vsw;
		m[2, 1] = 0.587f * v - 0.588f * vsu - 1.050f * vsw;
		m[2, 2] = 0.114f * v + 0.886f * vsu - 0.203f * vsw;
		HSVMatrix = m;

		if (null != material)
			material.SetMatrix("_HSVMatrix", m);
	}
}
