// Stand-in for Unity's UnityEngine.Object: names, instance ids, destruction (after which `== null` is true),
// Instantiate (a deep copy of a GameObject's hierarchy and its components) and the object queries.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceId = 1;
		readonly int instanceId = nextInstanceId++;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return instanceId; }

		/// <summary>
		/// The type is named without its namespace in this stub, where Unity's ToString gives, for
		/// example, "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return o != null; }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }

		public override int GetHashCode() { return instanceId; }

		internal virtual void DestroyNow() { destroyed = true; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float delay)
		{
			if (obj == null) return;
			FrameLoop.ScheduleDestroy(obj, Time.time + delay);
		}

		public static void DestroyImmediate(Object obj) { if (obj != null) obj.DestroyNow(); }

		/// <summary>
		/// The flag is ignored in this stub, while Unity refuses to destroy an asset unless it is
		/// true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keptOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) return Cloner.Clone(go, null);
			if (original is Component c)
			{
				GameObject clone = Cloner.Clone(c.gameObject, null);
				return clone.GetComponent(c.GetType());
			}
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.CloneAsset(original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object clone = Instantiate(original);
			Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return clone;
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			T clone = Instantiate(original);
			Transform t = (clone as GameObject)?.transform ?? (clone as Component)?.transform;
			if (t != null) t.SetParent(parent, false);
			return clone;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.All)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) found.Add(c);
				}
			}
			// As in Unity, the array is of the asked type, so that "as T[]" gives it.
			Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, found.Count) : new Object[found.Count];
			found.CopyTo(result);
			return result;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}

		internal Object CloneShallow() { return (Object)MemberwiseClone(); }

		internal void ResetIdentity()
		{
			typeof(Object).GetField("instanceId", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, nextInstanceId++);
			destroyed = false;
		}
	}

	/// <summary>Copies a GameObject hierarchy: every object and component is copied, and fields that point into
	/// the copied hierarchy are pointed at the copies, as Unity's Instantiate does.</summary>
	static class Cloner
	{
		internal static GameObject Clone(GameObject original, Transform parent)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(original, map);
			foreach (Object copy in map.Values)
			{
				if (copy is Component c && !(c is Transform)) Remap(c, map);
			}
			root.name = original.name + "(Clone)";
			if (parent != null) root.transform.SetParent(parent, false);
			root.keptOnLoad = false;
			GameObject.Register(root);
			foreach (Object copy in map.Values)
			{
				if (copy is Behaviour b && b.gameObject.activeInHierarchy) b.Awaken();
			}
			return root;
		}

		static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(original.name, false);
			map[original] = copy;
			copy.layer = original.layer;
			copy.tag = original.tag;
			copy.activeSelfValue = original.activeSelf;
			Transform t = copy.transform;
			map[original.transform] = t;
			t.localPosition = original.transform.localPosition;
			t.localRotation = original.transform.localRotation;
			t.localScale = original.transform.localScale;
			foreach (Component c in original.components)
			{
				if (c is Transform) continue;
				// The shallow copy keeps every field, including private and unserialized ones, and
				// shares arrays and lists with the original. Unity's Instantiate copies only
				// serialized fields, and it copies their arrays and lists.
				Component cc = (Component)c.CloneShallow();
				cc.ResetIdentity();
				cc.Attach(copy);
				if (cc is MonoBehaviour mb) mb.ResetRuntimeState();
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in original.transform.children.ToArray())
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.SetParent(t, false);
			}
			return copy;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			// Only single Object fields and Object arrays are pointed at the copies here. A List
			// of Objects keeps pointing at the originals, where Unity also remaps serialized
			// lists.
			for (Type type = c.GetType(); type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(c);
					if (value is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
					else if (value is Array arr && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
					{
						Array copy = (Array)arr.Clone();
						for (int i = 0; i < copy.Length; i++)
						{
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
						}
						f.SetValue(c, copy);
					}
				}
			}
		}

		internal static Object CloneAsset(Object original)
		{
			Object copy = original.CloneShallow();
			copy.ResetIdentity();
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}

	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
}
