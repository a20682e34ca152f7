// Stand-in for Unity's engine (UnityEngine): renderers, meshes, materials, shaders, cameras, lights and render settings as plain values, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		public bool enabled { get; set; } = true;

		// As in Unity, reading material(s) gives this renderer its own copy of a shared material once; a renderer with no
		// material gets the default one to copy.
		Material Own(int i)
		{
			Material m = mats[i];
			if (m == null || m.owner == this) return m;
			var copy = new Material(m) { name = m.name + " (Instance)", owner = this };
			Material[] next = (Material[])mats.Clone();
			next[i] = copy;
			mats = next;
			return copy;
		}
		public Material material
		{
			get { if (mats.Length == 0 || mats[0] == null) sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" }; return Own(0); }
			set { sharedMaterial = value; if (value != null) value.owner = this; }
		}
		public Material sharedMaterial
		{
			get { return mats.Length == 0 ? null : mats[0]; }
			set { Material[] next = mats.Length == 0 ? new Material[1] : (Material[])mats.Clone(); next[0] = value; mats = next; }
		}
		public Material[] materials
		{
			get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
			set { sharedMaterials = value; foreach (Material m in mats) if (m != null) m.owner = this; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class MeshFilter : Component
	{
		Mesh shared;
		public Mesh sharedMesh { get { return shared; } set { shared = value; } }
		public Mesh mesh
		{
			get
			{
				if (shared != null && shared.owner != this) shared = new Mesh(shared) { name = shared.name + " Instance", owner = this };
				return shared;
			}
			set { shared = value; if (value != null) value.owner = this; }
		}
	}

	public class Mesh : Object
	{
		internal Object owner;
		Vector3[] verts = new Vector3[0], norms = new Vector3[0];
		Vector2[] uvs = new Vector2[0];
		Color[] cols = new Color[0];
		int[] tris = new int[0];

		public Mesh() { }
		internal Mesh(Mesh m) { name = m.name; verts = m.verts; norms = m.norms; uvs = m.uvs; cols = m.cols; tris = m.tris; }

		public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
		/// <summary>
		/// Normals can only be produced by RecalculateNormals in this stub. Unity's Mesh.normals
		/// also has a setter.
		/// </summary>
		public Vector3[] normals { get { return (Vector3[])norms.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])uvs.Clone(); } set { uvs = (Vector2[])value.Clone(); } }
		public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])value.Clone(); } }
		public int[] triangles
		{
			get { return (int[])tris.Clone(); }
			set
			{
				if (value.Any(i => i < 0 || i >= verts.Length)) { Debug.LogError("Mesh.triangles is out of bounds of vertices."); return; }
				tris = (int[])value.Clone();
			}
		}

		public void Clear() { verts = new Vector3[0]; norms = new Vector3[0]; uvs = new Vector2[0]; cols = new Color[0]; tris = new int[0]; }

		public void RecalculateNormals()
		{
			var n = new Vector3[verts.Length];
			for (int i = 0; i + 2 < tris.Length; i += 3)
			{
				Vector3 a = verts[tris[i]], b = verts[tris[i + 1]], c = verts[tris[i + 2]];
				Vector3 face = Vector3.Cross(b - a, c - a);
				n[tris[i]] += face; n[tris[i + 1]] += face; n[tris[i + 2]] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			norms = n;
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
		Shader(string name) { this.name = name; }
		/// <summary>
		/// Any name gives a shader here, created on first request and reused afterwards. Unity
		/// returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!known.TryGetValue(name, out Shader s)) known[name] = s = new Shader(name);
			return s;
		}
	}

	public class Material : Object
	{
		internal Object owner;
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader { get; set; }

		internal Material() { }
		public Material(Shader shader) { this.shader = shader; name = string.Empty; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			foreach (var p in source.props) props[p.Key] = p.Value;
		}

		T Get<T>(string key, T fallback) { return props.TryGetValue(key, out object v) ? (T)v : fallback; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return Get<Texture>("_MainTex", null); } set { props["_MainTex"] = value; } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetColor(string propertyName, Color value) { props[propertyName] = value; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { props[propertyName + ":offset"] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + ":offset", Vector2.zero); }
		public void SetTextureScale(string propertyName, Vector2 scale) { props[propertyName + ":scale"] = scale; }
		public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + ":scale", Vector2.one); }
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// The near plane is fixed at Unity's default of 0.3 and cannot be changed, since there is
		/// no nearClipPlane property. The rays from ScreenPointToRay start on this plane.
		/// </summary>
		const float near = 0.3f;
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0, 0, 1, 1);
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

		// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get { return FindObjectsOfType(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}

		Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
		float aspect { get { Rect r = pixelRect; return r.height > 0 ? r.width / r.height : 1f; } }
		float halfHeightAt(float depth) { return orthographic ? orthographicSize : depth * MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = halfHeightAt(local.z), w = h * aspect;
			Rect r = pixelRect;
			float vx = h == 0 ? 0.5f : local.x / w * 0.5f + 0.5f, vy = h == 0 ? 0.5f : local.y / h * 0.5f + 0.5f;
			return new Vector3(r.x + vx * r.width, r.y + vy * r.height, local.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect r = pixelRect;
			float vx = r.width > 0 ? (position.x - r.x) / r.width * 2f - 1f : 0f, vy = r.height > 0 ? (position.y - r.y) / r.height * 2f - 1f : 0f;
			if (orthographic)
			{
				Vector3 o = new Vector3(vx * orthographicSize * aspect, vy * orthographicSize, near);
				return new Ray(transform.position + transform.rotation * o, transform.forward);
			}
			float h = halfHeightAt(1f);
			Vector3 dir = transform.rotation * new Vector3(vx * h * aspect, vy * h, 1f);
			return new Ray(transform.position + dir * near, dir);
		}
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity = 0.01f;
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static Material skybox;
	}

	/// <summary>
	/// Terrain derives from MonoBehaviour in this stub. In Unity it is a sealed Behaviour, not a
	/// script.
	/// </summary>
	public class Terrain : MonoBehaviour
	{
		public float basemapDistance = 1000f;
		public float heightmapPixelError = 5f;
	}

	// Editor drawing and immediate mesh drawing: nothing is drawn. Host API (stand-in only): Gizmos.Cubes and Graphics.Meshes
	// list what the last frame drew (or the current one, during it), as GUI.Texts does for the GUI.
	public static class Gizmos
	{
		static readonly List<KeyValuePair<Color, Bounds>> cubes = new List<KeyValuePair<Color, Bounds>>();
		static int cubesFrame = -1;
		public static Color color = Color.white;
		public static IList<KeyValuePair<Color, Bounds>> Cubes { get { return cubesFrame >= Time.frameCount - 1 ? cubes.AsReadOnly() : new List<KeyValuePair<Color, Bounds>>().AsReadOnly(); } }
		internal static void Reset() { cubes.Clear(); cubesFrame = -1; color = Color.white; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size)
		{
			if (cubesFrame != Time.frameCount) { cubes.Clear(); cubesFrame = Time.frameCount; }
			cubes.Add(new KeyValuePair<Color, Bounds>(color, new Bounds(center, size)));
		}
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class Graphics
	{
		static readonly List<Matrix4x4> meshes = new List<Matrix4x4>();
		static int meshesFrame = -1;
		public static IList<Matrix4x4> Meshes { get { return meshesFrame >= Time.frameCount - 1 ? meshes.AsReadOnly() : new List<Matrix4x4>().AsReadOnly(); } }
		internal static void Reset() { meshes.Clear(); meshesFrame = -1; }
		/// <summary>
		/// Only the matrix is recorded; the mesh, material and layer are ignored, and nothing is
		/// rendered as Unity would render it.
		/// </summary>
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
		{
			if (meshesFrame != Time.frameCount) { meshes.Clear(); meshesFrame = Time.frameCount; }
			meshes.Add(matrix);
		}
	}

	public class GUITexture : Behaviour
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		// Screen rectangle from the transform (viewport position and scale) plus the pixel inset.
		public bool HitTest(Vector3 screenPosition)
		{
			Vector3 p = transform.position, s = transform.localScale;
			float w = s.x * Screen.width + pixelInset.width, h = s.y * Screen.height + pixelInset.height;
			float x = p.x * Screen.width - s.x * Screen.width * 0.5f + pixelInset.x, y = p.y * Screen.height - s.y * Screen.height * 0.5f + pixelInset.y;
			return screenPosition.x >= x && screenPosition.x < x + w && screenPosition.y >= y && screenPosition.y < y + h;
		}
	}

	public class GUIText : Behaviour
	{
		public string text = string.Empty;
		public Vector2 pixelOffset;
	}

	public class Font : Object
	{
		/// <summary>
		/// Every non-control character is reported as present. Unity's Font.HasCharacter checks the
		/// font's own glyphs.
		/// </summary>
		public bool HasCharacter(char c) { return !char.IsControl(c); }
	}

	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
	}

	public class ParticleEmitter : Component { }
}
