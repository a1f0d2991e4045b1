using UnityEngine;

/// <summary>
/// Scene and hierarchy look-ups: a component anywhere in the scene, and a child at any depth by
/// name.
/// </summary>
public static class UnityUtils
{
	/// <summary>
	/// The first active component of type T in the scene, or null.
	/// </summary>
	public static T GetComponentInscene<T>() where T : Component
	{
		return Object.FindObjectOfType(typeof(T)) as T;
	}

	/// <summary>
	/// The first object named name under root, searched depth-first; root itself does not count.
	/// A name with slashes is taken as a path below root.
	/// </summary>
	public static GameObject FindChild(GameObject root, string name)
	{
		if (root == null)
		{
			return null;
		}

		Transform found = FindTransform(root.transform, name);
		return found != null ? found.gameObject : null;
	}

	/// <summary>
	/// The first transform named name under root, searched depth-first; root itself does not
	/// count. A name with slashes is taken as a path below root.
	/// </summary>
	public static Transform FindTransform(Transform root, string name)
	{
		if (root == null || string.IsNullOrEmpty(name))
		{
			return null;
		}

		if (name.Contains("/"))
		{
			return root.Find(name);
		}

		for (int i = 0; i < root.childCount; ++i)
		{
			Transform child = root.GetChild(i);
			if (child.name == name)
			{
				return child;
			}

			Transform deeper = FindTransform(child, name);
			if (deeper != null)
			{
				return deeper;
			}
		}

		return null;
	}
}
