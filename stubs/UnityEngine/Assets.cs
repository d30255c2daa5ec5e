//stand-in for the Unity engine: textures, materials, meshes, the plain components and the application
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32, RGB24, RGBA32 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WiiPlayer, WindowsEditor, IPhonePlayer, PS3, XBOX360, Android, LinuxPlayer }

	public class Texture : Object
	{
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Cubemap : Texture
	{
		public Cubemap(int width, TextureFormat format, bool mipmap)
		{
			this.width = width;
			height = width;
		}
	}

	public partial class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// Format and mipmap are ignored and pixels are always kept as Color values with no mip
		/// levels, unlike Unity, which stores the given format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Resize(width, height);
		}

		public bool Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
			return true;
		}

		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat)
			{
				x = ((x % width) + width) % width;
				y = ((y % height) + height) % height;
			}
			return Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1);
		}

		public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
		public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
		public Color[] GetPixels(int miplevel = 0) { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors, int miplevel = 0) { pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// Does nothing in this stub, since pixels are read straight from the array; in Unity,
		/// Apply uploads changed pixels to the graphics card.
		/// </summary>
		public void Apply(bool updateMipmaps = true) { }

		//rows run bottom to top, as in Unity; the image format's own rows run top to bottom
		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult img;
			try
			{
				img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			Resize(img.Width, img.Height);
			for (int i = 0; i < pixels.Length; i++)
			{
				int s = ((height - 1 - i / width) * width + i % width) * 4;
				pixels[i] = new Color(img.Data[s] / 255f, img.Data[s + 1] / 255f, img.Data[s + 2] / 255f, img.Data[s + 3] / 255f);
			}
			return true;
		}

		public byte[] EncodeToPNG()
		{
			byte[] data = new byte[pixels.Length * 4];
			for (int i = 0; i < pixels.Length; i++)
			{
				Color c = pixels[(height - 1 - i / width) * width + i % width];
				float[] v = { c.r, c.g, c.b, c.a };
				for (int k = 0; k < 4; k++)
				{
					data[i * 4 + k] = (byte)Math.Round(Math.Clamp(v[k], 0, 1) * 255);
				}
			}
			MemoryStream png = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray();
		}
	}

	public class Shader : Object
	{
		static Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		/// <summary>
		/// Any name yields a shader in this stub, while Unity returns null for a shader it cannot
		/// find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!found.ContainsKey(name))
			{
				found[name] = new Shader { name = name };
			}
			return found[name];
		}
	}

	public partial class Material : Object
	{
		public Shader shader;
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source) : this(source.shader)
		{
			name = source.name;
			CopyPropertiesFromMaterial(source);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		/// <summary>
		/// True in this stub only for properties already set, whereas Unity asks the material's
		/// shader.
		/// </summary>
		public bool HasProperty(string prop) { return textures.ContainsKey(prop) || colors.ContainsKey(prop); }
		public void SetTexture(string prop, Texture tex) { textures[prop] = tex; }
		public Texture GetTexture(string prop) { return textures.ContainsKey(prop) ? textures[prop] : null; }
		public void SetColor(string prop, Color c) { colors[prop] = c; }
		public Color GetColor(string prop) { return colors.ContainsKey(prop) ? colors[prop] : Color.white; }

		public void CopyPropertiesFromMaterial(Material source)
		{
			textures = new Dictionary<string, Texture>(source.textures);
			colors = new Dictionary<string, Color>(source.colors);
		}
	}

	public partial class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;

		public int vertexCount { get { return vertices.Length; } }

		public void RecalculateBounds()
		{
			Vector3 lo = vertices.Length > 0 ? vertices[0] : Vector3.zero, hi = lo;
			foreach (Vector3 v in vertices)
			{
				lo = Vector3.Min(lo, v);
				hi = Vector3.Max(hi, v);
			}
			bounds = new Bounds((lo + hi) / 2, hi - lo);
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				Vector3 a = vertices[triangles[i]], f = Vector3.Cross(vertices[triangles[i + 1]] - a, vertices[triangles[i + 2]] - a);
				for (int k = 0; k < 3; k++)
				{
					n[triangles[i + k]] += f;
				}
			}
			normals = n.Select(v => v.normalized).ToArray();
		}
	}

	public partial class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		bool instanced;

		//on first use the shared materials are copied for this renderer alone
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					instanced = true;
					sharedMaterials = sharedMaterials.Select(m => new Material(m) { name = m.name + " (Instance)" }).ToArray();
				}
				return sharedMaterials;
			}
			set { sharedMaterials = value; }
		}

		public Material sharedMaterial { get { return sharedMaterials.FirstOrDefault(); } set { sharedMaterials = new[] { value }; } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public class Rigidbody : Component
	{
		public bool useGravity = true;
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class Camera : Behaviour
	{
		//the first camera tagged MainCamera
		public static Camera main
		{
			get { return GameObject.all.Where(g => g.Live && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}
	}

	public static class Resources
	{
		//the images in <dataPath>/Resources/<folder>, each named after its file
		public static Object[] LoadAll(string folder, Type type)
		{
			List<Object> found = new List<Object>();
			string dir = Path.Combine(Application.dataPath, "Resources", folder);
			if (type == typeof(Texture2D) && Directory.Exists(dir))
			{
				foreach (string f in Directory.GetFiles(dir).Where(f => f.EndsWith(".png") || f.EndsWith(".jpg")).OrderBy(f => f))
				{
					Texture2D t = new Texture2D(2, 2);
					if (t.LoadImage(File.ReadAllBytes(f)))
					{
						t.name = Path.GetFileNameWithoutExtension(f);
						found.Add(t);
					}
				}
			}
			return found.ToArray();
		}

		//every GameObject, prefab assets too
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return GameObject.all.Where(type.IsInstanceOfType).ToArray();
		}

		public static void UnloadUnusedAssets()
		{
		}
	}

	public static class Application
	{
		public static string dataPath { get; internal set; }
		/// <summary>
		/// Always LinuxPlayer in this stub, whatever the host.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1024 by 768 in this stub, whereas Unity reports the real window size.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}
}
