/*
 * Builds a ribbon along x whose thickness and vertex colors vary randomly with smoothing, and
 * whose alpha ramps in and out at the ends. Update rebuilds it when Length or NeedFade changes,
 * and lowers the _Intenc shader value as the line gets longer. Awake prepares the renderer, the
 * material copy and the filter, and Start calls Update so the ribbon exists before the first
 * frame. Each rebuild draws new random values, so the shape changes each time.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrickLineWaveEffect : MonoBehaviour
{
    //============Members===========
    public Material EffectMaterial;
    public bool NeedFade;
    
    private MeshRenderer _mRenderer;
    private MeshFilter _mFilter;
    
    public int Length;
    private int? _length; 

    private bool? _needFade;
    
    //============Methods===========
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
        _mRenderer.sharedMaterial.SetColor("_Color", new Color(1, 1, 1, 1));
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

        recreate = !_length.HasValue || _length.Value != Length || recreate;
        recreate = !_needFade.HasValue || _needFade.Value != NeedFade || recreate;

        if (recreate)
        {
            _length = Length;
            _needFade = NeedFade;
            CreateMesh();
            // For example, Length 0 gives 2, Length 100 gives 1.5, and 400 or more gives 0.
            float k = Mathf.Clamp01(1 - Mathf.Clamp01(Length/400f))*2f;
            _mRenderer.sharedMaterial.SetFloat ("_Intenc", k);
        }
    }

    void CreateMesh()
    {
        const float step = 5f;
        // One segment per 5 units, truncated; for example, Length 203 gives 40 segments and 41
        // vertex columns.
        int rcount = (int)(Length / step);

        Vector3[] verteces = new Vector3[(rcount + 1)*2];
        Vector2[] uvs = new Vector2[(rcount + 1) * 2];
        Color[] colors = new Color[(rcount + 1) * 2];
       
        float lastV = 50f;

        float r = Random.Range(0, 1.0f);
        float g = Random.Range(0, 1.0f);
        float b = Random.Range(0, 1.0f);
        float a = Random.Range(0, 1.0f);

        for (int i = 0; i <= rcount; ++i)
        {
            float v = Random.Range(0, 50f);
            // Half-thickness is a low-pass blend of 5% new random value and 95% previous, starting
            // from 50; for example, a first random 10 gives 48.
            lastV = v = (v*1 + lastV*19)*0.05f;
            // Each column holds a bottom vertex at -v and a top vertex at +v.
            verteces[i * 2] = new Vector3(step*i, - v, 0);
            verteces[i * 2 + 1] = new Vector3(step*i, v, 0);

            uvs[i * 2] = new Vector2(0.5f, 0);
            uvs[i * 2 + 1] = new Vector2(0.5f, 1.0f);

            float fr = Random.Range(0, 1.0f);
            float fg = Random.Range(0, 1.0f);
            float fb = Random.Range(0, 1.0f);
            float fa = Random.Range(0, 1.0f);

            // Each channel blends a new random value with the previous one at a different weight,
            // so the colors wander gradually.
            r = fr = (fr*9 + r*1)/10f;
            g = fg = (fa*1 + a*9)/10f;
            b = fb = (fb*1 + b*4)/5f;
            // Alpha rises 0.1 per column from each end, so both end columns are transparent; for
            // example, with 40 segments column 3 gets 0.3.
            fa = Mathf.Min(Mathf.Clamp01(i*0.1f), Mathf.Clamp01((rcount - i)*0.1f));
                

            Color clr = new Color(fr, fg, fb, fa);
            colors[i * 2] = clr;
            colors[i * 2 + 1] = clr;
        }

        // Two triangles per segment; zero segments give an empty index list.
        int[] triangles = new int[rcount*6];
        int ti = 0;
        for (int i = 0; i < rcount; ++i)
        {
            int rb = i*2;
            triangles[ti] = rb;  ti++;
            triangles[ti] = rb + 2; ti++;
            triangles[ti] = rb + 3; ti++;

            triangles[ti] = rb; ti++;
            triangles[ti] = rb + 1; ti++;
            triangles[ti] = rb + 3; ti++;
        }

        Mesh mesh = new Mesh();
        mesh.vertices = verteces;
        mesh.uv = uvs;
        mesh.colors = colors;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();

        _mFilter.mesh = mesh;
    }
}
