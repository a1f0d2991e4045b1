using UnityEngine;

/// <summary>
/// Sits on the camera whose picture is post-processed; DumpScreenshot hands back what the camera
/// drew last, as a new texture that the caller destroys.
/// </summary>
[RequireComponent(typeof(Camera))]
public class PostProcessManager : MonoBehaviour
{
	public Texture2D DumpScreenshot()
	{
		int width = Screen.width;
		int height = Screen.height;
		Texture2D shot = new Texture2D(width, height, TextureFormat.RGB24, false);
		shot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		shot.Apply();
		return shot;
	}
}
