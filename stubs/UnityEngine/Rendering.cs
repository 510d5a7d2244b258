// Stand-in for the Unity engine's rendering types (the engine is not available here): Renderer, Material,
// Shader, Texture, Texture2D, TextMesh, Camera, ParticleEmitter and Bounds. Nothing is drawn; they hold
// the values the game sets and reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		[NonSerialized] Material m_own_material;
		public Material sharedMaterial { get; set; }

		/// <summary>Reading it gives this renderer its own copy of the shared material, as the engine does.</summary>
		public Material material
		{
			get
			{
				if ((object)m_own_material == null)
					sharedMaterial = m_own_material = (object)sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
				return m_own_material;
			}
			set { sharedMaterial = m_own_material = value; }
		}

		/// <summary>
		/// There is only one material here: reading gives a one-element array and setting keeps
		/// only the first element, where Unity keeps one material per sub-mesh.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }

		/// <summary>A unit cube at the transform's position, scaled by its scale.</summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }

	public class MeshFilter : Component { }

	public class Shader : Object { }

	public class Material : Object
	{
		Dictionary<string, object> m_values = new Dictionary<string, object>();

		/// <summary>
		/// The render queue starts at 2000 whatever the shader is, whereas Unity takes a material's
		/// queue from its shader.
		/// </summary>
		public Material(Shader shader) { this.shader = shader; renderQueue = 2000; }

		public Material(Material source)
		{
			m_name = source.m_name;
			shader = source.shader;
			renderQueue = source.renderQueue;
			m_values = new Dictionary<string, object>(source.m_values);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return get("_MainTex_Offset", Vector2.zero); } set { m_values["_MainTex_Offset"] = value; } }

		public void SetColor(string propertyName, Color color) { m_values[propertyName] = color; }
		public Color GetColor(string propertyName) { return get(propertyName, Color.white); }
		public void SetTexture(string propertyName, Texture texture) { m_values[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return get<Texture>(propertyName, null); }

		T get<T>(string key, T otherwise) { object v; return m_values.TryGetValue(key, out v) && v is T ? (T)v : otherwise; }
	}

	public class Texture : Object
	{
		internal int m_width, m_height;

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
	}

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			this.format = format;
		}

		public TextureFormat format { get; private set; }
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = string.Empty;
		public float characterSize { get; set; } = 1f;
		public Color color { get; set; } = Color.white;
	}

	public class Camera : Behaviour
	{
		/// <summary>The camera of the first active object tagged "MainCamera" (given one if it has none).</summary>
		public static Camera main
		{
			get
			{
				var go = GameObject.FindWithTag("MainCamera");
				if ((object)go == null) return null;
				return go.GetComponent<Camera>() ?? go.AddComponent<Camera>();
			}
		}


		/// <summary>
		/// The screen point is ignored here: the ray always starts at the camera's position and
		/// points along its forward axis, whereas Unity casts it through the given point.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(transform.position, transform.forward); }
	}

	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		public float minEmission { get; set; }
		public float maxEmission { get; set; }
		public bool useWorldSpace { get; set; }
	}
}
