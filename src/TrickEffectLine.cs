/*
 * Builds a strip mesh of overlapping quads whose count follows Length, and sets four shader floats
 * on its own material instance depending on State. Awake makes sure a renderer and a mesh filter
 * exist and gives the renderer a copy of EffectMaterial. Update rebuilds the mesh only when the
 * quad count changes, and writes the shader values every frame, in edit mode as well.
 */
using UnityEngine;
using Racing;

[ExecuteInEditMode]
public class TrickEffectLine : MonoBehaviour
{
    //============Members===========
    private const int POINT_SIZE = 96;
    private const float EFFECT_HEIGHT = 120.0f;
    
    public Material EffectMaterial;
    public int Length;
    public bool State;
    
    private MeshRenderer _mRenderer;
    private MeshFilter _mFilter;
    private Material _sharedMaterial;
    private int _oldRCount = -1;
    public float _Brightness =0.6f;
    public float _Speed =-2;
    public float _WaveLen =1.28f;
    public float _Power =2.27f;
  
    //============Methods===========
    // Use this for initialization
    void Awake()
    {
        _mRenderer = gameObject.GetComponent<MeshRenderer>();
        if (null == _mRenderer)
        {
            _mRenderer = gameObject.AddComponent<MeshRenderer>();
        }
        _mRenderer.castShadows = false;
        _mRenderer.receiveShadows = false;
        // The renderer gets its own copy of the material, so _sharedMaterial refers to that copy
        // and the SetFloat calls leave the EffectMaterial asset unchanged.
        _mRenderer.material = Instantiate(EffectMaterial) as Material;
        _sharedMaterial = _mRenderer.sharedMaterial;
        _mFilter = gameObject.GetComponent<MeshFilter>();
        if (null == _mFilter)
        {
            _mFilter = gameObject.AddComponent<MeshFilter>();
        }
    }


    void RecreateLineMesh(int Length)
    {
        // Length is clamped to 0..3500, and the quad count is 4 * Length / 96 in integer math; for
        // example, 960 gives 40 quads and 3500 gives 145. Below 24, there are no quads and the
        // mesh is empty.
        Length = Mathf.Clamp(Length, 0, 3500);
        int pointsPerRectangle = 4;
        int rectsOnLen = pointsPerRectangle * Length / POINT_SIZE;

        // Skips the rebuild when the quad count is unchanged, so calling this every frame costs
        // little.
        if (_oldRCount == rectsOnLen)
            return;

        _oldRCount = rectsOnLen;

        Vector3[] verteces = new Vector3[rectsOnLen * 4];
        Vector2[] uvs = new Vector2[rectsOnLen * 4];

        float uvbord = 0.125f;
        // V runs from -0.125 to 1.125, extending 0.125 beyond the texture's edges.
        Vector2 langepoint = new Vector2(0, 0 - uvbord);
        Vector2 rangepoint = new Vector2(1, 0 - uvbord);
        Vector2 langepoint2 = new Vector2(0, 1.0f + uvbord);
        Vector2 rangepoint2 = new Vector2(1, 1.0f + uvbord);
        float rectLen = POINT_SIZE;
        // Each quad is 96 units long but starts only 24 units after the previous one, so most
        // points lie under four overlapping quads.
        float rectHeight = rectLen / pointsPerRectangle;

        // Half of the 120-unit height, so each quad spans -60 to 60 on y.
        float Height = EFFECT_HEIGHT*0.5f;

        for (int i = 0; i < rectsOnLen; ++i)
        {
            int firstV = i * 4;
            float lz = rectHeight * i;
            verteces[firstV] = new Vector3(lz, -Height, 0);
            verteces[firstV + 1] = new Vector3(lz + rectLen, -Height, 0);
            verteces[firstV + 2] = new Vector3(lz + rectLen, Height, 0);
            verteces[firstV + 3] = new Vector3(lz, Height, 0);

            uvs[firstV] = langepoint;
            uvs[firstV + 1] = rangepoint;
            uvs[firstV + 2] = rangepoint2;
            uvs[firstV + 3] = langepoint2;
        }

        int[] triangles = new int[rectsOnLen * 6];

        for (int i = 0; i < rectsOnLen; ++i)
        {
            var fi = (i * 6);
            var firstIndex = i * 4;

            // Two triangles per quad, using the corner order 0,2,1 and 0,3,2.
            triangles[fi] = firstIndex;
            triangles[fi + 1] = firstIndex + 2;
            triangles[fi + 2] = firstIndex + 1;

            triangles[fi + 3] = firstIndex;
            triangles[fi + 4] = firstIndex + 3;
            triangles[fi + 5] = firstIndex + 2;
        }

        var mesh = new Mesh();
        mesh.vertices = verteces;
        mesh.uv = uvs;
        mesh.triangles = triangles;

        mesh.RecalculateBounds();

        _mFilter.mesh = mesh;
    }


    void Start ()
    {
    }

	void Update ()
	{
        RecreateLineMesh(Length);

        // The values are fixed per State and written every frame, so changes made to the material
        // elsewhere are overwritten.
        if (State)
        {
            _sharedMaterial.SetFloat("_Brightness", 3.01f);
            _sharedMaterial.SetFloat("_Speed", -2);
            _sharedMaterial.SetFloat("_WaveLen", 2f);
            _sharedMaterial.SetFloat("_Power", 2.66f);
        }
        else
        {
            _sharedMaterial.SetFloat("_Brightness", 0.98f);
            _sharedMaterial.SetFloat("_Speed", -3);
            _sharedMaterial.SetFloat("_WaveLen", 2.11f);
            _sharedMaterial.SetFloat("_Power", 3);
        }

    }
}
