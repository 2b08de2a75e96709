// Stand-in for the Unity engine (UnityEngine): Camera, renderers, meshes, materials, textures, text/font assets,
// render and lightmap settings, and the Standard Assets image effects Grayscale / MotionBlur. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> s_all = new List<Camera>();
		public Camera() { lock (s_all) s_all.Add(this); }

		public static Camera main
		{
			get
			{
				lock (s_all)
				{
					s_all.RemoveAll(c => c.m_destroyed);
					foreach (Camera c in s_all)
						if (c.m_go != null && c.m_enabled && c.m_go.CompareTag("MainCamera") && c.m_go.activeInHierarchy) return c;
				}
				return null;
			}
		}
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float depth { get; set; }
		public Color backgroundColor { get; set; } = Color.black;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public float aspect { get { return Screen.width * rect.width / Math.Max(1f, Screen.height * rect.height); } }

		float HalfHeight(float z) { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * z; }
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Transform t = transform;
			Vector3 l = Quaternion.Inverse(t.rotation) * (p - t.position);
			float h = HalfHeight(l.z);
			if (Math.Abs(h) < 1e-6f) h = 1e-6f;
			return new Vector3(l.x / (2 * h * aspect) + 0.5f, l.y / (2 * h) + 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Transform t = transform;
			float h = HalfHeight(v.z);
			return t.position + t.rotation * new Vector3((v.x - 0.5f) * 2 * h * aspect, (v.y - 0.5f) * 2 * h, v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(s.x, s.y, 0f));
			return new Ray(o, ScreenToWorldPoint(new Vector3(s.x, s.y, 1f)) - o);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			return new Vector3((s.x / Screen.width - rect.x) / rect.width, (s.y / Screen.height - rect.y) / rect.height, s.z);
		}
	}

	public class Renderer : Component
	{
		Material m_material;
		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && m_go != null && m_go.activeInHierarchy; } }
		public int lightmapIndex { get; set; } = -1;
		public Material material
		{
			get { return m_material ?? (m_material = new Material { name = name }); }
			set { m_material = value; }
		}
		/// <summary>
		/// A renderer holds only one material in this stub: the getter returns a one-element array
		/// and the setter keeps just the first element, unlike Unity, which keeps every material
		/// slot.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { m_material = value != null && value.Length > 0 ? value[0] : null; } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
	}
	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
	}
	public class LineRenderer : Renderer
	{
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		/// <summary>
		/// Positions are discarded in this stub, whereas Unity stores them on the line.
		/// </summary>
		public void SetPosition(int index, Vector3 position) { }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}
	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		/// <summary>
		/// Normals become all zero vectors in this stub, unlike Unity, which computes them from the
		/// triangles.
		/// </summary>
		public void RecalculateNormals() { normals = new Vector3[vertices.Length]; }
		public void RecalculateBounds() { }
		public void Clear() { vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; triangles = new int[0]; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader in this stub, while Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		/// <summary>
		/// Only shader, color and main texture are copied here, and floats set through SetFloat are
		/// not, whereas Unity copies every property.
		/// </summary>
		public Material(Material source) { if (source != null) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; } }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public void SetFloat(string prop, float value) { m_props[prop] = value; }
		public float GetFloat(string prop) { return m_props.TryGetValue(prop, out object v) && v is float f ? f : 0f; }
	}

	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5, DXT1 = 10 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
	public class Texture2D : Texture
	{
		Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}
		public TextureFormat format { get; private set; }
		/// <summary>
		/// SetPixel and Apply do nothing in this stub, whereas Unity stores the pixel and uploads
		/// the changes on Apply.
		/// </summary>
		public void SetPixel(int x, int y, Color c) { }
		public void Apply() { }
		// Keeps the image bytes; a PNG header gives the size.
		public bool LoadImage(byte[] data)
		{
			// Data that is not a PNG gives true when it is non-empty and leaves the size
			// unchanged, whereas Unity also decodes JPG and returns false for data it cannot read.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return data != null && data.Length > 0;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];
		public TextAsset() { }
		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
		public byte[] bytes { get { return m_bytes; } }
		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
	}

	public class Font : Object { }

	public static class RenderSettings
	{
		public static Material skybox { get; set; } = new Material { name = "Skybox" };
		public static bool fog { get; set; }
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapColor { get; set; }
	}
	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
	}
}

// Standard Assets image effects: kept as plain switchable components.
public class Grayscale : UnityEngine.Behaviour { }

namespace UnityStandardAssets.ImageEffects
{
	public class MotionBlur : UnityEngine.Behaviour
	{
		public float blurAmount = 0.8f;
	}
}
