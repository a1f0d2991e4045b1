// Stand-in for Unity's physics (colliders, Rigidbody, CharacterJoint, Physics, Ray, RaycastHit, LayerMask): keeps values, simulates nothing;
// Raycast finds the nearest enabled collider on an active object whose world box (Collider.bounds; a box collider's own box, turned with its object) the ray crosses, such as a level's ground or a ramp.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>The collider's box in the world; a point at its position unless the collider has a shape.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.TransformPoint(center), Vector3.zero);
				Vector3 h = size * 0.5f;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
					b.Encapsulate(transform.TransformPoint(center + corner));
				}
				return b;
			}
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;

		public void AddForce(Vector3 force, ForceMode mode) { }

		public void AddRelativeTorque(float x, float y, float z, ForceMode mode) { }
	}

	public class CharacterJoint : Component
	{
	}

	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}

		public Vector3 origin { get; }
		public Vector3 direction { get; }
	}

	public struct RaycastHit
	{
		internal RaycastHit(Vector3 point, Vector3 normal, Collider collider)
		{
			this.point = point;
			this.normal = normal;
			this.collider = collider;
		}

		public Vector3 point { get; }
		public Vector3 normal { get; }
		public Collider collider { get; }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray, out hitInfo, distance, -1);
		}

		/// <summary>The nearest collider box that the ray enters within the distance, on the layers of the mask.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			float nearest = distance;
			bool found = false;
			foreach (GameObject go in GameObject.All.ToArray())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Collider c in go.GetComponents<Collider>())
				{
					float t;
					Vector3 normal;
					if (c.enabled && (c is BoxCollider box ? EnterBox(ray, box, out t, out normal) : Enter(ray, c.bounds, out t, out normal)) && t <= nearest)
					{
						nearest = t;
						hitInfo = new RaycastHit(ray.origin + ray.direction * t, normal, c);
						found = true;
					}
				}
			}
			return found;
		}

		// A box collider is turned with its object (a ramp): the slab test is made in the box's own space.
		static bool EnterBox(Ray ray, BoxCollider box, out float enter, out Vector3 normal)
		{
			Transform t = box.transform;
			Quaternion inverse = Quaternion.Inverse(t.rotation);
			Vector3 scale = t.lossyScale;
			Ray local = new Ray(inverse * (ray.origin - t.position), inverse * ray.direction);
			bool entered = Enter(local, new Bounds(Vector3.Scale(box.center, scale), Vector3.Scale(box.size, scale)), out enter, out normal);
			normal = t.rotation * normal;
			return entered;
		}

		// Slab test: the distance along the ray where it enters the box, and the face's normal.
		static bool Enter(Ray ray, Bounds box, out float enter, out Vector3 normal)
		{
			enter = 0f;
			normal = Vector3.zero;
			float exit = float.PositiveInfinity;
			for (int axis = 0; axis < 3; axis++)
			{
				float o = ray.origin[axis], d = ray.direction[axis], min = box.min[axis], max = box.max[axis];
				if (Mathf.Abs(d) < 1e-8f)
				{
					if (o < min || o > max) return false;
					continue;
				}
				float t1 = (min - o) / d, t2 = (max - o) / d;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > enter)
				{
					enter = t1;
					normal = Vector3.zero;
					normal[axis] = d > 0 ? -1f : 1f;
				}
				exit = Mathf.Min(exit, t2);
				if (enter > exit) return false;
			}
			return true;
		}
	}

	public struct LayerMask
	{
		// Unity's built-in layers; the game's own layers (set in the editor) get numbers from 8 up as they are first asked for.
		static readonly Dictionary<string, int> layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
		};

		int mask;

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int value) { return new LayerMask { mask = value }; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			if (!layers.TryGetValue(layerName, out int layer))
			{
				layer = 8 + layers.Count - 5;
				if (layer > 31) return -1;
				layers[layerName] = layer;
			}
			return layer;
		}
	}
}
