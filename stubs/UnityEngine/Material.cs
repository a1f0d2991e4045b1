// Stand-in for Unity's Material and Shader: a material keeps its shader and the properties it is given; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

		/// <summary>The shader of that name; no shader files exist, so one is made for each name asked for.</summary>
		public static Shader Find(string name)
		{
			if (!byName.TryGetValue(name, out Shader s) || s == null)
			{
				s = new Shader { name = name };
				byName[name] = s;
			}
			return s;
		}

		public static void EnableKeyword(string keyword) { }
		public static void DisableKeyword(string keyword) { }
		public static void SetGlobalFloat(string propertyName, float value) { }
		public static void SetGlobalColor(string propertyName, Color value) { }
		public static void SetGlobalTexture(string propertyName, Texture value) { }
		public static void SetGlobalMatrix(string propertyName, Matrix4x4 value) { }
	}

	public class Material : Object
	{
		// Replaced, never changed in place, so that a copy made by Instantiate keeps its own values.
		Dictionary<string, object> properties = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }

		public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_Offset", Vector2.zero); } set { Set("_MainTex_Offset", value); } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_Scale", Vector2.one); } set { Set("_MainTex_Scale", value); } }

		public void SetFloat(string propertyName, float value) { Set(propertyName, value); }
		public void SetMatrix(string propertyName, Matrix4x4 value) { Set(propertyName, value); }
		public void SetColor(string propertyName, Color value) { Set(propertyName, value); }
		public void SetTexture(string propertyName, Texture value) { Set(propertyName, value); }

		T Get<T>(string propertyName, T missing) { return properties.TryGetValue(propertyName, out object v) && v is T t ? t : missing; }

		void Set(string propertyName, object value)
		{
			Dictionary<string, object> copy = new Dictionary<string, object>(properties);
			copy[propertyName] = value;
			properties = copy;
		}
	}
}
