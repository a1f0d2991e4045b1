/*
 * Draws a full circle of coloured wedges around this object's origin and slowly spins it.
 * CreateMesh builds the mesh from the four-entry colour set. Awake runs it only in the editor, and
 * at play time it runs whenever Show supplies new colours.
 */
using Game;
using UnityEngine;

[ExecuteInEditMode]
public class StorylineRainbow : MonoBehaviour {
	private const float RADIUS = 2280;

	public Material RainbowMaterial;

	private MeshRenderer _mRenderer;
	private MeshFilter _mFilter;
	private bool _inited;
	/// <summary>
	/// Wedge widths in degrees, summing to 72, so repeating the four-wedge pattern five times
	/// closes the circle.
	/// </summary>
	private float[] ANGS = new float[] { 25.5f, 20.5f, 9, 17 };

	private Color[] COLORS = new Color[] {
		new Color(25.0f/255f, 113.0f/255f, 24.0f/255f, 0.4f),
		new Color(0.0f, 0.0f, 0.0f, 1.0f),
		new Color(160.0f/255f, 255.0f/255f, 18/255f, 0.4f),
		new Color(1.0f, 1.0f, 1.0f, 0.4f)
	};

	void Awake() {
		if (!Application.isPlaying) {
			CreateMesh();
		}
	}

	private void CheckInit() {
		if (_inited) {
			return;
		}
		_inited = true;
		_mRenderer = gameObject.GetComponent<MeshRenderer>();
		if (null == _mRenderer) {
			_mRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		_mRenderer.castShadows = false;
		_mRenderer.receiveShadows = false;
		// The renderer gets its own copy of the material, so changes to it leave the shared asset
		// alone.
		_mRenderer.material = Instantiate(RainbowMaterial) as Material;

		_mFilter = gameObject.GetComponent<MeshFilter>();
		if (null == _mFilter) {
			_mFilter = gameObject.AddComponent<MeshFilter>();
		}
	}

	private void CreateMesh() {
		CheckInit();
		// Twenty triangles of three vertices each, one per wedge, with no shared vertices so each
		// wedge has the flat colour COLORS[j]; COLORS needs at least four entries.
		Vector3[] vertices = new Vector3[60];
		Color[] colors = new Color[60];
		int counter = 0;
		float angStart = 0;
		for (int i = 0; i < 5; i++) {
			for (int j = 0; j < 4; j++) {
				float angDest = angStart + ANGS[j];
				if (i == 4 && j == 3) {
					// The last wedge ends exactly at 0 degrees instead of the summed angle, so the
					// circle closes with no float gap.
					angDest = 0;
				}
				float CX = Mathf.Cos(angStart * Mathf.Deg2Rad) * RADIUS;
				float CY = Mathf.Sin(angStart * Mathf.Deg2Rad) * RADIUS;
				float XX = Mathf.Cos(angDest * Mathf.Deg2Rad) * RADIUS;
				float XY = Mathf.Sin(angDest * Mathf.Deg2Rad) * RADIUS;
				vertices[counter] = new Vector3(0, 0, 0);
				colors[counter] = COLORS[j];
				counter++;
				vertices[counter] = new Vector3(XX, XY, 0);
				colors[counter] = COLORS[j];
				counter++;
				vertices[counter] = new Vector3(CX, CY, 0);
				colors[counter] = COLORS[j];
				counter++;

				angStart = angDest;
			}
		}

		int[] indicies = new int[60];
		for (int i = 0; i < 60; i++) {
			indicies[i] = i;
		}

		var mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.triangles = indicies;

		_mFilter.mesh = mesh;
	}

	public void Show(params ColorRef[] colors) {
		COLORS = new Color[colors.Length];
		for (int i = 0; i < colors.Length; i++) {
			COLORS[i] = colors[i].RGB();
		}
		CreateMesh();
	}

	public void Show(params Color[] colors) {
		COLORS = colors;
		CreateMesh();
	}

	void Update() {
		// Rotates by -2 degrees per second about Z.
		transform.Rotate(0, 0, -Time.deltaTime * 2);
	}
}
