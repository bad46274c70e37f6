// Stand-in for the UnifiedIO file library: files under Application.persistentDataPath through System.IO.
using System.IO;
using UnityEngine;

namespace UnifiedIO
{
	public static class File
	{
		public static byte[] ReadBytes(string path)
		{
			return System.IO.File.ReadAllBytes(Root.Full(path));
		}

		public static void WriteBytes(string path, byte[] bytes)
		{
			string full = Root.Full(path);
			System.IO.Directory.CreateDirectory(Path.GetDirectoryName(full));
			System.IO.File.WriteAllBytes(full, bytes);
		}

		public static void Delete(string path)
		{
			System.IO.File.Delete(Root.Full(path));
		}
	}

	public static class Directory
	{
		/// <summary>
		/// The files directly in the folder, as paths relative to the root.
		/// </summary>
		public static string[] EnumerateFiles(string path)
		{
			string full = Root.Full(path);
			if (!System.IO.Directory.Exists(full))
				return new string[0];

			string[] files = System.IO.Directory.GetFiles(full);
			for (int i = 0; i < files.Length; i++)
				files[i] = Path.GetRelativePath(Root.Path, files[i]).Replace('\\', '/');
			return files;
		}
	}

	internal static class Root
	{
		public static string Path
		{
			get { return Application.persistentDataPath; }
		}

		public static string Full(string path)
		{
			return System.IO.Path.Combine(Path, path);
		}
	}
}
