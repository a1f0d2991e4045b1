// Stand-in for Unity's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer): keep their materials and settings, draw nothing.
namespace UnityEngine
{
	public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

	public class Renderer : Component
	{
		Material[] materials = new Material[0];

		public bool enabled { get; set; } = true;
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public bool useLightProbes { get; set; }

		public Material[] sharedMaterials
		{
			get { return (Material[])materials.Clone(); }
			set { materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material sharedMaterial
		{
			get { return materials.Length > 0 ? materials[0] : null; }
			set
			{
				if (materials.Length == 0) materials = new Material[1];
				else materials = (Material[])materials.Clone();
				materials[0] = value;
			}
		}

		/// <summary>The renderer's material; Unity would copy the shared one on first use, this hands it on as it is.</summary>
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }

		/// <summary>Where the renderer is in the world; as nothing is drawn, a point at its position.</summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform rootBone { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public Bounds localBounds { get; set; }
		public SkinQuality quality { get; set; }
	}
}
