using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of effects that draw the scene again from a second, hidden camera into a texture (mirror
/// reflections): one slave camera per master camera that sees the object, made on first use.
/// </summary>
public abstract class SlavedOffscreenCamera : MonoBehaviour
{
	public int textureSize = 256;
	public float clipPlaneOffset = 0.07f;

	private readonly Dictionary<Camera, SlaveCamera> _slaves = new Dictionary<Camera, SlaveCamera>();

	protected Transform CachedTransform { get; private set; }

	protected virtual void Awake()
	{
		CachedTransform = transform;
	}

	/// <summary>
	/// The slave camera for master, made if needed and set up like it.
	/// </summary>
	protected void UpdateCameraModes(Camera master, out SlaveCamera slave)
	{
		if (!_slaves.TryGetValue(master, out slave) || null == slave.camera)
		{
			slave = new SlaveCamera(GetType().Name + " " + name + " for " + master.name, textureSize);
			_slaves[master] = slave;
		}
		slave.CopyFrom(master);
	}

	/// <summary>
	/// Gives master's slave an oblique projection whose near plane is the plane (through plane's
	/// position, facing its up), so nothing behind the plane is drawn.
	/// </summary>
	protected void ObliqueNearClip(Camera master, Transform plane, float offset)
	{
		SlaveCamera slave;
		if (!_slaves.TryGetValue(master, out slave) || null == slave.camera)
			return;
		Camera cam = slave.camera;

		Vector3 normal = plane.up;
		Vector3 pos = plane.position + normal * (clipPlaneOffset + offset);
		Matrix4x4 m = cam.worldToCameraMatrix;
		Vector3 cpos = m.MultiplyPoint(pos);
		Vector3 cnormal = m.MultiplyVector(normal).normalized;
		Vector4 clipPlane = new Vector4(cnormal.x, cnormal.y, cnormal.z, -Vector3.Dot(cpos, cnormal));

		Matrix4x4 projection = master.projectionMatrix;
		Vector4 q = new Vector4(
			Sgn(clipPlane.x) + projection[0, 2] / projection[0, 0],
			Sgn(clipPlane.y) + projection[1, 2] / projection[1, 1],
			-1.0f,
			(1.0f + projection[2, 2]) / projection[2, 3]);
		float dot = clipPlane.x * q.x + clipPlane.y * q.y + clipPlane.z * q.z + clipPlane.w * q.w;
		float scale = 2.0f / dot;
		projection[2, 0] = clipPlane.x * scale;
		projection[2, 1] = clipPlane.y * scale;
		projection[2, 2] = clipPlane.z * scale + 1.0f;
		projection[2, 3] = clipPlane.w * scale;
		cam.projectionMatrix = projection;
	}

	private static float Sgn(float a)
	{
		if (a > 0.0f) return 1.0f;
		if (a < 0.0f) return -1.0f;
		return 0.0f;
	}

	protected virtual void OnDisable()
	{
		foreach (SlaveCamera slave in _slaves.Values)
			slave.Destroy();
		_slaves.Clear();
	}
}
