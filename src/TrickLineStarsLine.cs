/*
 * Builds a capsule-shaped mesh: a half-circle fan of radius 45 at the origin and another at x =
 * Length, joined by a rectangle. The far end's vertex colors can fade to transparent. Awake
 * prepares the renderer, the material copy and the filter. Update rebuilds only when Length or
 * NeedFade differs from its cached copy, and Start calls Update so the mesh exists before the
 * first frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrickLineStarsLine : MonoBehaviour
{
    //============Members===========
    public Material EffectMaterial;
    
    private MeshRenderer _mRenderer;
    private MeshFilter _mFilter;
    
    public int Length;
    private int? _length;
    
    public bool NeedFade;
    private bool? _needFade;
    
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
        _mRenderer.material = Instantiate(EffectMaterial) as Material;
        _mRenderer.sharedMaterial.SetColor ("_Color", new Color (0, 1, 1, 1));
        _mFilter = gameObject.GetComponent<MeshFilter>();
        if (null == _mFilter)
        {
            _mFilter = gameObject.AddComponent<MeshFilter>();
        }
    }

    void Start()
    {
        Update();
    }

    void Update()
    {
        bool recreate = false;

        // The cached copies start as null, so the first call always builds the mesh.
        recreate = !_length.HasValue || _length.Value != Length || recreate;
        recreate = !_needFade.HasValue || _needFade.Value != NeedFade || recreate;

        if (recreate)
        {
            _length = Length;
            _needFade = NeedFade;
            CreateMesh();
        }
    }

    void CreateMesh()
    {
        int count = 16;
        float r = 45;
        Vector3[] verteces = new Vector3[count * 2];
        Vector2[] uvs = new Vector2[count * 2];
        Color[] cols = new Color[count * 2];
    

        Color clrfade = NeedFade ? new Color(0,0,0,0) : Color.white  ;
        
        for (int i = 0; i < count; ++i)
        {

            // Angles start at -90 degrees and fall 12 degrees per point, so 16 points sweep from
            // the bottom through the left to the top of the circle. The far arc is shifted 180
            // degrees and covers the right side.
            float ang = 0 - 90 * Mathf.Deg2Rad - (Mathf.PI*2 / 30) * i;
            float ang1 = 0 - 90 * Mathf.Deg2Rad - (Mathf.PI*2 / 2) - (Mathf.PI*2 / 30) * i;
            float y = Mathf.Sin(ang);
            float y1 = Mathf.Sin(ang1);
            verteces[i] = new Vector3(r*Mathf.Cos(ang), r*y, 0);

            verteces[i + count] = new Vector3(r*Mathf.Cos(ang1) + Length, r*y1, 0);

            // V maps the sine from -1..1 to 0..1. U scales x by 0.002 at the near end and 0.003 at
            // the far end.
            uvs[i] = new Vector2(verteces[i].x*0.002f, y*0.5f + 0.5f);
            uvs[i + count] = new Vector2(verteces[i + count].x*0.003f, y1*0.5f + 0.5f);

            cols[i] = Color.white;
            // The near end stays white; the far end is white, or transparent black when NeedFade
            // is set.
            cols[i + count] = clrfade;
        }

        // 90 indices: 14 fan triangles per end plus 2 bridging triangles.
        int[] triangles = new int[15*6];
        int ti = 0;
        for (int i = 1; i < 15; ++i)
        {
            triangles[ti] = 0; ti++;
            triangles[ti] = i; ti++;
            triangles[ti] = i + 1; ti++;
        }
        // The far fan pivots on vertex 16, the first point of the far arc.
        for (int i = 17; i < 31; ++i)
        {
            triangles[ti] = 16; ti++;
            triangles[ti] = i; ti++;
            triangles[ti] = i + 1; ti++;
        }
        // Vertices 0 and 31 are the bottom points and 15 and 16 the top points of the two arcs, so
        // these two triangles fill the straight middle.
        triangles[ti] = 0; ti++;
        triangles[ti] = 15; ti++;
        triangles[ti] = 16; ti++;

        triangles[ti] = 0; ti++;
        triangles[ti] = 16; ti++;
        triangles[ti] = 31; ti++;

        Mesh mesh = new Mesh();
        mesh.vertices = verteces;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.colors = cols;
        mesh.RecalculateBounds();

        _mFilter.mesh = mesh;
    }
}
