// Stand-in for the Unity engine's Resources, AssetBundle, TextAsset, Texture, Texture2D, Material, Shader and Mesh: not Unity; assets are text files.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public interface IResourceText { void LoadResourceText(string text); }

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type type)
		{
			string key = path + "|" + type.FullName;
			Object asset;
			if (loaded.TryGetValue(key, out asset) && asset != null)
				return asset;
			string file = Path.Combine(EngineHost.ResourcesFolder, path + ".txt");
			if (!File.Exists(file))
				return null;
			// A type that is neither a Component nor assignable from TextAsset gives null here,
			// while Unity's Resources.Load also loads other asset types such as textures.
			if (typeof(Component).IsAssignableFrom(type))
				asset = AssetBundle.MakePrefab(Path.GetFileName(path), type, File.ReadAllText(file));
			else if (type.IsAssignableFrom(typeof(TextAsset)))
				asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			else
				return null;
			loaded[key] = asset;
			return asset;
		}

		public static void UnloadUnusedAssets() { loaded.Clear(); }
	}

	public class AssetBundle : Object
	{
		public Object mainAsset { get; private set; }

		internal AssetBundle(string assetName, string text)
		{
			string typeName = text.Split('\n')[0].Trim();
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(typeName);
				if (t != null && typeof(Component).IsAssignableFrom(t))
				{
					mainAsset = MakePrefab(assetName, t, text).gameObject;
					return;
				}
			}
			throw new InvalidDataException("asset bundle of unknown type: " + typeName);
		}

		// The whole text goes to the component: its first line names the type, as in a Resources file.
		internal static Component MakePrefab(string name, Type type, string text)
		{
			GameObject go = EngineHost.CreatePrefab(name);
			Component c = go.AddComponent(type);
			IResourceText r = c as IResourceText;
			if (r != null)
				r.LoadResourceText(text);
			return c;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects && mainAsset != null)
				Destroy(mainAsset);
			Destroy(this);
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; private set; }
		public string text { get { return WWW.Decode(bytes); } }
		internal TextAsset(byte[] bytes) { this.bytes = bytes; }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		// Reads the size from a PNG's IHDR or a JPEG's SOF marker; the pixels are not decoded.
		public bool LoadImage(byte[] data)
		{
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[12] == 'I' && data[15] == 'R')
			{
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
				return true;
			}
			for (int i = 2; data != null && i + 9 < data.Length && data[0] == 0xFF && data[1] == 0xD8 && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2))
			{
				byte m = data[i + 1];
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					height = BigEndian(data, i + 5, 2);
					width = BigEndian(data, i + 7, 2);
					return true;
				}
			}
			width = height = 8;
			return false;
		}

		static int BigEndian(byte[] d, int at, int count)
		{
			int v = 0;
			for (int i = 0; i < count; i++)
				v = (v << 8) | d[at + i];
			return v;
		}
	}

	public class Material : Object
	{
		/// <summary>
		/// The shader argument is dropped in this stub, whereas a Unity Material keeps it as its
		/// shader.
		/// </summary>
		public Material(Shader shader) { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader in this stub, while Unity's Shader.Find returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Mesh : Object
	{
		public Bounds bounds { get; set; }
	}
}
