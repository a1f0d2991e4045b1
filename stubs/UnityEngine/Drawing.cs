// Stand-in for Unity's immediate drawing (Gizmos, GL, Graphics) and GUIStyle: the calls are taken and draw nothing.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class GL
	{
		public static void Viewport(Rect pixelRect) { }

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }

		/// <summary>The projection as the graphics device wants it; there is no device, so the matrix is handed back as it is.</summary>
		public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) { return proj; }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }

		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public class GUIStyle
	{
	}
}
