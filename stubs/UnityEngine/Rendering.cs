// Stand-in for Unity's rendering types (UnityEngine, UnityEngine.UI): nothing is drawn; the objects keep their settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		internal bool m_enabled = true;
		internal Material m_material;
		internal Material[] m_materials;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public bool isVisible { get { return m_enabled && gameObject != null && gameObject.activeInHierarchy; } }
		public int lightmapIndex { get; set; } = -1;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public bool receiveShadows { get; set; }
		/// <summary>
		/// The bounds are a box at the transform's position sized by its lossy scale, not the world
		/// box around the mesh that Unity computes.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

		// like Unity, asking for .material gives this renderer its own copy
		public Material material
		{
			get
			{
				// Once a material has been assigned, this returns that same object rather than a
				// per-renderer copy as Unity does; a fresh material is made only when none is set.
				if (m_material == null) m_material = new Material((Shader)null) { name = name + " (Instance)" };
				return m_material;
			}
			set { m_material = value; }
		}

		public Material sharedMaterial
		{
			get { return m_material; }
			set { m_material = value; }
		}

		public Material[] materials
		{
			get { if (m_materials == null) m_materials = new[] { material }; return m_materials; }
			set { m_materials = value; if (value != null && value.Length > 0) m_material = value[0]; }
		}

		public Material[] sharedMaterials
		{
			get { return materials; }
			set { materials = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public bool autodestruct { get; set; }
		public void Clear() { }
	}

	public sealed class LineRenderer : Renderer
	{
		public int positionCount { get; set; }
		public void SetPosition(int index, Vector3 position) { }
		public void SetWidth(float start, float end) { }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get; set; }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
		/// <summary>
		/// Does nothing, so bounds keep whatever was assigned; Unity computes them from the
		/// vertices.
		/// </summary>
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "Material";
			color = Color.white;
		}

		public Material(Material source)
		{
			if (source != null)
			{
				shader = source.shader;
				name = source.name;
				renderQueue = source.renderQueue;
				foreach (KeyValuePair<string, object> p in source.m_props) m_props[p.Key] = p.Value;
			}
		}

		/// <summary>
		/// The shader source text is ignored here, while Unity builds a shader from it.
		/// </summary>
		public Material(string contents)
		{
			name = "Material";
			color = Color.white;
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public string[] shaderKeywords { get; set; } = new string[0];

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { object v; return m_props.TryGetValue("_MainTex_ST", out v) ? (Vector2)v : Vector2.one; }
			set { m_props["_MainTex_ST"] = value; }
		}

		public bool HasProperty(string propertyName) { return m_props.ContainsKey(propertyName); }
		public void SetColor(string name, Color value) { m_props[name] = value; }
		public Color GetColor(string name) { object v; return m_props.TryGetValue(name, out v) && v is Color c ? c : Color.white; }
		public void SetFloat(string name, float value) { m_props[name] = value; }
		public float GetFloat(string name) { object v; return m_props.TryGetValue(name, out v) && v is float f ? f : 0f; }
		public void SetInt(string name, int value) { m_props[name] = (float)value; }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetVector(string name, Vector4 value) { m_props[name] = value; }
		public Vector4 GetVector(string name) { object v; return m_props.TryGetValue(name, out v) && v is Vector4 f ? f : Vector4.zero; }
		public void SetTexture(string name, Texture value) { m_props[name] = value; }
		public Texture GetTexture(string name) { object v; return m_props.TryGetValue(name, out v) ? v as Texture : null; }
		public void SetTextureOffset(string name, Vector2 value) { m_props[name + "_Offset"] = value; }
		public Vector2 GetTextureOffset(string name) { object v; return m_props.TryGetValue(name + "_Offset", out v) && v is Vector2 o ? o : Vector2.zero; }
		public void SetTextureScale(string name, Vector2 value) { m_props[name + "_Scale"] = value; }
		/// <summary>
		/// Keywords are not recorded, so shaderKeywords does not change, unlike Unity.
		/// </summary>
		public void EnableKeyword(string keyword) { }
		public void DisableKeyword(string keyword) { }
		public void CopyPropertiesFromMaterial(Material mat) { if (mat != null) foreach (KeyValuePair<string, object> p in mat.m_props) m_props[p.Key] = p.Value; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		public static Shader Find(string name)
		{
			if (name == null) return null;
			lock (s_shaders)
			{
				Shader s;
				// Any name yields a shader here, even one that doesn't exist, where Unity returns
				// null.
				if (!s_shaders.TryGetValue(name, out s) || !s)
				{
					s = new Shader();
					s.name = name;
					s_shaders[name] = s;
				}
				return s;
			}
		}

		public static int PropertyToID(string name) { return Animator.StringToHash(name); }
		public bool isSupported { get { return true; } }
		public int maximumLOD { get; set; }
	}

	public class Texture : Object
	{
		internal int m_width = 2;
		internal int m_height = 2;

		public virtual int width { get { return m_width; } set { m_width = value; } }
		public virtual int height { get { return m_height; } set { m_height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		Color[] m_pixels;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		public TextureFormat format { get { return TextureFormat.RGBA32; } }

		/// <summary>
		/// Each call gives a new 4x4 texture whose pixels read as Color.clear, while Unity returns
		/// one shared white texture.
		/// </summary>
		public static Texture2D whiteTexture { get { return new Texture2D(4, 4) { name = "white" }; } }
		public static Texture2D blackTexture { get { return new Texture2D(4, 4) { name = "black" }; } }

		// no image decoding: the texture keeps its size and reports success
		public bool LoadImage(byte[] data) { return data != null; }
		public bool LoadImage(byte[] data, bool markNonReadable) { return data != null; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool Resize(int width, int height) { m_width = width; m_height = height; m_pixels = null; return true; }
		/// <summary>
		/// Returns an empty array, not encoded image bytes as in Unity.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
		public byte[] EncodeToJPG() { return new byte[0]; }

		public Color GetPixel(int x, int y)
		{
			if (m_pixels == null || x < 0 || y < 0 || x >= m_width || y >= m_height) return Color.clear;
			return m_pixels[y * m_width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			if (m_pixels == null) m_pixels = new Color[m_width * m_height];
			m_pixels[y * m_width + x] = color;
		}

		public Color[] GetPixels() { return m_pixels != null ? (Color[])m_pixels.Clone() : new Color[m_width * m_height]; }
		public void SetPixels(Color[] colors) { m_pixels = colors != null ? (Color[])colors.Clone() : null; }
	}

	public sealed class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; }
		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
	}

	public sealed class Sprite : Object
	{
		public Rect rect { get; set; }
		public Texture2D texture { get; set; }
		public Vector2 pivot { get; set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			Sprite s = new Sprite();
			s.texture = texture;
			s.rect = rect;
			s.pivot = pivot;
			s.name = texture != null ? texture.name : "";
			return s;
		}
	}

	public sealed class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public Material material { get; set; }
		public bool dynamic { get { return true; } }
		public void RequestCharactersInTexture(string characters) { }
		public void RequestCharactersInTexture(string characters, int size) { }
	}

	public sealed class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
		public int cullingMask { get; set; } = -1;
	}

	public sealed class GUILayer : Behaviour { }

	public sealed class FlareLayer : Behaviour { }

	public sealed class RenderSettings : Object
	{
		public static float ambientIntensity { get; set; } = 1f;
		public static Rendering.AmbientMode ambientMode { get; set; }
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Color ambientSkyColor { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static float fogDensity { get; set; }
		public static Material skybox { get; set; }
	}

	public sealed class QualitySettings : Object
	{
		public static int vSyncCount { get; set; }
		public static int antiAliasing { get; set; }
		/// <summary>
		/// The level is always 0 and SetQualityLevel ignores its argument, unlike Unity.
		/// </summary>
		public static int GetQualityLevel() { return 0; }
		public static void SetQualityLevel(int index) { }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { }
	}

	public sealed class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawRay(Ray r) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
	}
}

namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : MonoBehaviour
	{
		Material m_Material;

		public virtual Material material
		{
			get
			{
				if (m_Material == null) m_Material = new Material((Shader)null) { name = "Default UI Material" };
				return m_Material;
			}
			set { m_Material = value; }
		}

		public Color color { get; set; } = Color.white;
	}
}
