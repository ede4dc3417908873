// Stand-in for the Unity engine (UnityEngine): textures, sprites, materials, renderers and TextMesh.
// Nothing is drawn; these hold the state the scripts set and read.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Textures, sprites, materials and renderers only hold values; nothing is decoded, uploaded or
	/// drawn.
	/// </summary>
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		protected Texture() { }
		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { m_Width = width; m_Height = height; this.format = format; }

		/// <summary>Takes PNG or JPEG bytes; the size is read from a PNG header. False for anything else.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 4) return false;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return true;
			}
			// A JPEG is accepted without changing width or height, unlike Unity, which decodes it
			// and resizes the texture.
			return data[0] == 0xFF && data[1] == 0xD8;
		}

		/// <summary>
		/// Does nothing, whereas Unity uploads changed pixels to the GPU here.
		/// </summary>
		public void Apply() { }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		/// <summary>
		/// The pivot is dropped.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Gives a new shader for any name, whereas Unity returns null when no shader has that
		/// name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	/// <summary>Holds named colours and textures; color is "_Color", mainTexture "_MainTex".</summary>
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		internal Renderer instanceOwner;	// the renderer that made this copy for itself

		public Shader shader { get; set; }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color c; colors.TryGetValue(propertyName, out c); return c; }
		public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }
		public Texture GetTexture(string propertyName) { Texture t; textures.TryGetValue(propertyName, out t); return t; }
	}

	/// <summary>
	/// material/materials give this renderer's own copies, made once from the shared ones (named
	/// "... (Instance)"); sharedMaterial(s) are the assets themselves.
	/// </summary>
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}
		public Material material { get { MakeOwnCopies(); return sharedMaterial; } set { sharedMaterial = value; } }
		public Material[] materials { get { MakeOwnCopies(); return sharedMaterials; } set { sharedMaterials = value; } }

		void MakeOwnCopies()
		{
			for (int i = 0; i < m_Materials.Length; i++)
			{
				Material m = m_Materials[i];
				if (m != null && !ReferenceEquals(m.instanceOwner, this))
				{
					m_Materials[i] = new Material(m) { name = m.name + " (Instance)", instanceOwner = this };
				}
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class TextMesh : Component
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Color m_Color = Color.white;
		public string text { get { return m_Text; } set { m_Text = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
	}
}
