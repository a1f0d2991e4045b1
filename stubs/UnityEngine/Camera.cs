// Stand-in for Unity's Camera: keeps its settings and computes its matrices and screen points; renders nothing.

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		float aspectValue = float.NaN;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }
		public Rect pixelRect { get; set; } = new Rect(0f, 0f, Screen.width, Screen.height);

		/// <summary>Unity 4's names for fieldOfView, nearClipPlane and farClipPlane.</summary>
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
		public float far { get { return farClipPlane; } set { farClipPlane = value; } }

		/// <summary>Width over height: the screen's unless set.</summary>
		public float aspect
		{
			get { return float.IsNaN(aspectValue) ? (float)Screen.width / Screen.height : aspectValue; }
			set { aspectValue = value; }
		}

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		/// <summary>The camera rendering now: none, as nothing renders.</summary>
		public static Camera current { get { return null; } }

		public float GetScreenWidth() { return Screen.width; }
		public float GetScreenHeight() { return Screen.height; }

		Matrix4x4? projectionOverride;

		public Matrix4x4 projectionMatrix
		{
			set { projectionOverride = value; }
			get
			{
				if (projectionOverride.HasValue) return projectionOverride.Value;
				Matrix4x4 p = Matrix4x4.zero;
				float n = nearClipPlane, f = farClipPlane;
				if (orthographic)
				{
					p[0, 0] = 1f / (orthographicSize * aspect);
					p[1, 1] = 1f / orthographicSize;
					p[2, 2] = -2f / (f - n);
					p[2, 3] = -(f + n) / (f - n);
					p[3, 3] = 1f;
				}
				else
				{
					float cot = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
					p[0, 0] = cot / aspect;
					p[1, 1] = cot;
					p[2, 2] = (f + n) / (n - f);
					p[2, 3] = 2f * f * n / (n - f);
					p[3, 2] = -1f;
				}
				return p;
			}
		}

		/// <summary>World to camera space, which looks down -z as in Unity.</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 flip = Matrix4x4.identity;
				flip[2, 2] = -1f;
				return flip * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector3 ndc = projectionMatrix.MultiplyPoint(view);
			Rect r = pixelRect;
			return new Vector3(r.x + (ndc.x + 1f) * 0.5f * r.width, r.y + (ndc.y + 1f) * 0.5f * r.height, -view.z);
		}

		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			aspectValue = other.aspectValue;
			depth = other.depth;
			cullingMask = other.cullingMask;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			targetTexture = other.targetTexture;
			pixelRect = other.pixelRect;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		public void Render() { }

		public void RenderWithShader(Shader shader, string replacementTag) { }

		public void SetReplacementShader(Shader shader, string replacementTag) { }
	}
}
