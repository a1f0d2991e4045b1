/*
 * Draws a strip mesh whose final look comes from its material's shader properties: length, width
 * range, colors, speed and wave length. Awake makes sure a renderer and mesh filter exist, gives
 * this object its own material copy, builds a 100-segment unit strip and pushes the initial
 * properties. Each setter updates both the field and the material. Setters then call
 * RecalculateBounds so the mesh bounds follow Length and the maximum width instead of the unit
 * geometry.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GreenLine : MonoBehaviour
{
    private const int SEGS_COUNT = 100;

    public Material material;
    public float Speed = 20000.0f;
    public float WaveLength = 255.0f;
    public float Length;
    public Color StartColor;
    public Color EndColor;
    private Material _sharedMaterial;
    private bool _isGameplayOnPause;
    private float _minWidth;
    private float _maxWidth;
    private MeshFilter _mfilter;

    void Awake()
    {
        MeshRenderer mrend = gameObject.GetComponent<MeshRenderer>();
        if (null == mrend)
            mrend = gameObject.AddComponent<MeshRenderer>();

        mrend.castShadows = false;
        mrend.receiveShadows = false;
        // The instantiated copy lets the SetFloat and SetColor calls below change only this line.
        mrend.material = Instantiate(material) as Material;
        _sharedMaterial = mrend.sharedMaterial;

        _mfilter = gameObject.GetComponent<MeshFilter>();
        if (null == _mfilter)
            _mfilter = gameObject.AddComponent<MeshFilter>();

        _mfilter.mesh = CreateMesh(SEGS_COUNT);
        RecalculateBounds();

        SetMinMaxWidth(50.0f, 100.0f);

        _sharedMaterial.SetFloat("_Speed", Speed);
        _sharedMaterial.SetFloat("_WaveLength", WaveLength);
        _sharedMaterial.SetColor("_StartColor", StartColor);
        _sharedMaterial.SetColor("_EndColor", EndColor);
        _sharedMaterial.SetFloat("_Length", Length);
    }

    public void OnPause()
    {
        _isGameplayOnPause = true;
    }

    public void OnResume()
    {
        _isGameplayOnPause = false;
    }

    /// <summary>
    /// Builds a strip spanning x 0..1 and y -0.5..0.5, with a bottom and a top vertex at each of
    /// segCount+1 columns. The u coordinate equals x, and v is 0 at the bottom and 1 at the top.
    /// For 100 segments that is 202 vertices and 600 triangle indices.
    /// </summary>
    Mesh CreateMesh(int segCount)
    {
        Mesh mesh = new Mesh();

        float segInc = 1.0f / segCount;

        // vertices
        Vector3[] vertices = new Vector3[segCount * 2 + 2];
        Vector2[] uvs = new Vector2[segCount * 2 + 2];
        for (int i = 0; i <= segCount; ++i)
        {
            float x = segInc * i;
            vertices[i * 2 + 0] = new Vector3(x, -0.5f, 0.0f);
            vertices[i * 2 + 1] = new Vector3(x, 0.5f, 0.0f);
            uvs[i * 2 + 0] = new Vector2(x, 0);
            uvs[i * 2 + 1] = new Vector2(x, 1);
        }

        // triangles
        int[] triangles = new int[segCount * 6];
        for (int i = 0; i < segCount; ++i)
        {
            int ti = i * 6;
            int j = i * 2;

            // Each segment forms two triangles from bottom-left j, top-left j+1, bottom-right j+2
            // and top-right j+3.
            triangles[ti + 0] = j;
            triangles[ti + 1] = j + 2;
            triangles[ti + 2] = j + 1;
            triangles[ti + 3] = j + 1;
            triangles[ti + 4] = j + 2;
            triangles[ti + 5] = j + 3;
        }


        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;

        return mesh;
    }

    public void SetMinMaxWidth(float minWidth, float maxWidth)
    {
        _minWidth = minWidth;
        _maxWidth = maxWidth;
        _sharedMaterial.SetFloat("_MinHeight", minWidth);
        _sharedMaterial.SetFloat("_MaxHeight", maxWidth);
        
        // update bounds
        RecalculateBounds();
    }

    public void SetColors(Color startColor, Color endColor)
    {
        // With the HUD hidden, both colors become fully transparent black, so the line disappears
        // without being disabled.
        if (!HUDManagerBase.IsHUDVisible)
        {
            endColor = new Color(0,0,0,0);
            startColor = endColor;
        }

        // While paused, both colors, alpha included, are scaled to 30%. Pausing takes effect only
        // at the next SetColors call.
        StartColor = startColor * (_isGameplayOnPause ? 0.3f : 1.0f);
        EndColor = endColor * (_isGameplayOnPause ? 0.3f : 1.0f);
        _sharedMaterial.SetColor("_StartColor", StartColor);
        _sharedMaterial.SetColor("_EndColor", EndColor);

        // update bounds
        RecalculateBounds();
    }

    public void SetLength(float length)
    {
        Length = length;
        _sharedMaterial.SetFloat("_Length", Length);

        // update bounds
        RecalculateBounds();
    }

    private void RecalculateBounds()
    {
        // The bounds are centred at half the length on x and sized Length by the maximum width by
        // 1. For example, Length 1000 and max width 100 give centre (500, 0, 0) and size 1000 x
        // 100 x 1.
        _mfilter.sharedMesh.bounds = new Bounds(new Vector3(Length * 0.5f, 0, 0), new Vector3(Length, _maxWidth, 1));
    }



}
