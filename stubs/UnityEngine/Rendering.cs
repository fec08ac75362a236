// Stand-in for the Unity engine: cameras, renderers, materials, shaders, textures and audio as plain values.
// Nothing is drawn or played. Cameras are orthographic and map the 1280x720 screen onto the world.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Player.objects)
					if (g.activeInHierarchy && g.tag == "MainCamera")
						foreach (Component c in g.components)
							if (c is Camera cam && cam.enabled && !cam.destroyed) return cam;
				return null;
			}
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z); }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float aspect = (float)pixelWidth / pixelHeight;
			Vector3 offset = new Vector3((p.x / pixelWidth * 2f - 1f) * orthographicSize * aspect, (p.y / pixelHeight * 2f - 1f) * orthographicSize, p.z);
			return transform.position + transform.TransformDirection(offset);
		}
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.TransformDirection(Vector3.forward)); }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
	}
	public class MeshRenderer : Renderer { }

	public class Material : Object
	{
		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name)
		{
			if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public class Texture2D : Texture
	{
		/// <summary>A texture of the image's size (read from a PNG header; other bytes give Unity's 8x8 "missing" image).</summary>
		internal static Texture2D FromImage(byte[] data)
		{
			bool png = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
			return new Texture2D { width = png ? BigEndian(data, 16) : 8, height = png ? BigEndian(data, 20) : 8 };
		}
		static int BigEndian(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
	}

	public class AudioClip : Object
	{
		/// <summary>Seconds; a blank clip lasts none.</summary>
		public float length { get { return 0f; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public void Play() { }
	}
}
