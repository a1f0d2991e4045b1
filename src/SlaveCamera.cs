using UnityEngine;

/// <summary>
/// Hidden camera that draws into its own texture for a SlavedOffscreenCamera, following one master
/// camera's settings.
/// </summary>
public class SlaveCamera
{
	public Camera camera { get; private set; }
	public RenderTexture texture { get; private set; }
	public Transform transform { get { return camera.transform; } }

	public SlaveCamera(string name, int textureSize)
	{
		GameObject go = new GameObject(name);
		go.hideFlags = HideFlags.HideAndDontSave;
		camera = go.AddComponent<Camera>();
		camera.enabled = false;
		texture = new RenderTexture(textureSize, textureSize, 16);
		texture.name = name;
		texture.hideFlags = HideFlags.DontSave;
		camera.targetTexture = texture;
	}

	/// <summary>
	/// Takes the master's lens and clearing, keeping its own target texture.
	/// </summary>
	public void CopyFrom(Camera master)
	{
		camera.clearFlags = master.clearFlags;
		camera.backgroundColor = master.backgroundColor;
		camera.fieldOfView = master.fieldOfView;
		camera.nearClipPlane = master.nearClipPlane;
		camera.farClipPlane = master.farClipPlane;
		camera.orthographic = master.orthographic;
		camera.orthographicSize = master.orthographicSize;
		camera.targetTexture = texture;
	}

	public void Destroy()
	{
		if (null != camera)
			Object.DestroyImmediate(camera.gameObject);
		if (null != texture)
			Object.DestroyImmediate(texture);
		camera = null;
		texture = null;
	}
}
