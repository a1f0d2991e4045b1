/*
 * Builds a 101-unit-tall strip of five equal quads spanning Length along x, with U running from 0
 * to 1. Setting Length rebuilds the mesh right away, and until then the filter holds no mesh from
 * this script. Awake must run before Length is set, because CreateMesh writes to the mesh filter
 * that Awake assigns.
 */
using UnityEngine;

[ExecuteInEditMode]
public class TrickTailLine : MonoBehaviour
{
    //============Members===========
    private const float EFFECT_HEIGHT = 101.0f;

    public Material EffectMaterial;

    private MeshRenderer _mRenderer;
    private MeshFilter _mFilter;
   
	private float _length = 200;
    public float Length 
    {
        get { return _length; }
        set { _length = value; CreateMesh(); } 
    }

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
        _mRenderer.sharedMaterial.SetColor("_Color", new Color(0, 1, 1, 1));
        _mFilter = gameObject.GetComponent<MeshFilter>();
        if (null == _mFilter)
        {
            _mFilter = gameObject.AddComponent<MeshFilter>();
        }
    }

    void CreateMesh()
    {
        int count = 5;

        Vector3[] verteces = new Vector3[(count + 1)*2];
        Vector2[] uvs = new Vector2[(count + 1)*2];

        // For example, the default 200 gives quads 40 units long.
        float step = Length/count;

        for (int i = 0; i <= count; ++i)
        {
            var fi = step*i;
            float y = EFFECT_HEIGHT*0.5f;
            verteces[i*2] = new Vector3(fi, -y, 0);
            verteces[i*2 + 1] = new Vector3(fi, y, 0);

            // U advances by 0.2 per column, from 0 at x = 0 to 1 at x = Length.
            float qq = (float)i/(float)count;

            uvs[i*2] = new Vector2(qq, 0);
            uvs[i*2 + 1] = new Vector2(qq, 1.0f);
        }

        int[] triangles = new int[count * 6];

        for (int i = 0; i < count; ++i)
        {
            int firstIndex = i * 6;
            int firstv = i*2;
            // Each quad's vertices are bottom-left, top-left, bottom-right, top-right, split into
            // the triangles 0,1,3 and 0,3,2.
            triangles[firstIndex] = firstv;
            triangles[firstIndex + 1] = firstv + 1;
            triangles[firstIndex + 2] = firstv + 3;

            triangles[firstIndex + 3] = firstv + 0;
            triangles[firstIndex + 4] = firstv + 3;
            triangles[firstIndex + 5] = firstv + 2;
        }

        var mesh = new Mesh();
        mesh.vertices = verteces;
        mesh.uv = uvs;
        mesh.triangles = triangles;

        mesh.RecalculateBounds();

        _mFilter.mesh = mesh;
    }

}
