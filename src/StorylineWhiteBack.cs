/*
 * Builds a flat quad, WIDTH by HEIGHT and centered on the object, in the editor as well as at
 * runtime, and draws it with a private copy of BackWhiteMaterial.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StorylineWhiteBack : MonoBehaviour {
    private const float TEXTURESIZE = 8f;

    public Material BackWhiteMaterial;
    public float WIDTH = (1136f * 2f + 8f);
    public float HEIGHT = 870f;

    private MeshRenderer _mRenderer;
    private MeshFilter _mFilter;

    private void Awake() {
        _mRenderer = gameObject.GetComponent<MeshRenderer>();
        if (null == _mRenderer)
            _mRenderer = gameObject.AddComponent<MeshRenderer>();

        _mRenderer.castShadows = false;
        _mRenderer.receiveShadows = false;
        // Instantiating gives this object its own material, so the shader values set below do not
        // change the asset; sharedMaterial now refers to that copy.
        _mRenderer.material = Instantiate(BackWhiteMaterial) as Material;

        // With HEIGHT 870 the texture scale is 108.75.
        _mRenderer.sharedMaterial.SetFloat("_TexScale", HEIGHT / TEXTURESIZE);
        _mRenderer.sharedMaterial.SetFloat("_LightX", 0.89f);
        _mRenderer.sharedMaterial.SetFloat("LightY", 0.35f);

        _mFilter = gameObject.GetComponent<MeshFilter>();
        if (null == _mFilter)
            _mFilter = gameObject.AddComponent<MeshFilter>();

        CreateMesh();
    }

    private void CreateMesh() {
        Vector3[] vertices = new Vector3[4];
        vertices[0] = new Vector3(-WIDTH*0.5f, -HEIGHT*0.5f, 0);
        vertices[1] = new Vector3(WIDTH*0.5f, -HEIGHT*0.5f, 0);
        vertices[2] = new Vector3(WIDTH*0.5f, HEIGHT*0.5f, 0);
        vertices[3] = new Vector3(-WIDTH*0.5f, HEIGHT*0.5f, 0);

        Vector2[] uvs = new Vector2[4];
        uvs[0] = new Vector2(0, 0);
        // u runs to WIDTH / HEIGHT while v runs to 1, so the texture is not stretched
        // horizontally. The default 2280 by 870 gives about 2.62.
        uvs[1] = new Vector2(WIDTH / HEIGHT, 0);
        uvs[2] = new Vector2(WIDTH / HEIGHT, 1);
        uvs[3] = new Vector2(0, 1);

        int[] tris = new int[6]
       {
          0, 2, 1,
          0, 3, 2
       };

        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = tris;

        _mFilter.mesh = mesh;
    }
}
