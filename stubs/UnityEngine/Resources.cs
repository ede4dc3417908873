// Stand-in for the Unity engine (UnityEngine): Resources.Load of files the game ships under a "Resources"
// folder beside the assembly (AppContext.BaseDirectory/Resources), and TextAsset.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>The file at path, or the one whose name without extension is path; a TextAsset, or null.</summary>
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (!File.Exists(file))
			{
				string dir = Path.GetDirectoryName(file);
				file = null;
				if (Directory.Exists(dir))
					foreach (string f in Directory.GetFiles(dir))
						if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) { file = f; break; }
				if (file == null) return null;
			}
			return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		public TextAsset() : this(new byte[0]) { }
		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }
		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
	}
}
