// Stand-in for the Unity engine (UnityEngine): Resources.Load reads text assets from the Resources folder beside the assembly.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly string[] Extensions = { ".json", ".txt", ".bytes", ".xml" };
		private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		// A file found there is a TextAsset; nothing found gives null.
		public static Object Load(string path)
		{
			return LoadText(path);
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
			{
				return LoadText(path);
			}
			return Placeholder(path, systemTypeInstance);
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		private static TextAsset LoadText(string path)
		{
			Object cached;
			if (_loaded.TryGetValue(path, out cached) && cached != null)
			{
				return cached as TextAsset;
			}
			string file = FindFile(path);
			if (file == null)
			{
				return null;
			}
			TextAsset asset = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			_loaded[path] = asset;
			return asset;
		}

		// Any other kind of asset has no file here: a blank one of that type, named after the path.
		private static Object Placeholder(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object cached;
			if (_loaded.TryGetValue(key, out cached) && cached != null)
			{
				return cached;
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = Path.GetFileName(path);
			_loaded[key] = asset;
			return asset;
		}

		// Paths are matched without regard to case, as on the engine's platforms.
		private static string FindFile(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			string stem = Path.GetFileName(full);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			foreach (string ext in Extensions)
			{
				if (File.Exists(full + ext))
				{
					return full + ext;
				}
			}
			foreach (string file in Directory.GetFiles(dir))
			{
				string ext = Path.GetExtension(file);
				if (Array.IndexOf(Extensions, ext.ToLowerInvariant()) >= 0 && string.Equals(Path.GetFileNameWithoutExtension(file), stem, StringComparison.OrdinalIgnoreCase))
				{
					return file;
				}
			}
			return null;
		}
	}
}
