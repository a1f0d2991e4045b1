using System.Collections.Generic;

/// <summary>
/// List of live objects that register and deregister themselves (each one at most once), read by
/// index by whoever walks them every frame.
/// </summary>
public class ObjectRegistry<T> where T : class
{
	private readonly List<T> _objects = new List<T>();

	public int Size { get { return _objects.Count; } }

	public T this[int index] { get { return _objects[index]; } }

	public void Add(T obj)
	{
		if (null != obj && !_objects.Contains(obj))
			_objects.Add(obj);
	}

	public void Remove(T obj)
	{
		_objects.Remove(obj);
	}
}
