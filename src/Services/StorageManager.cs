using System.IO;
using UnityEngine;

namespace Services
{
	/// <summary>
	/// Reads and writes the game's files: by name in the persistent data folder, or at a full path.
	/// A missing file throws, as File does.
	/// </summary>
	public static class StorageManager
	{
		public static byte[] Read(string name)
		{
			return ReadFromLocation(Path.Combine(Application.persistentDataPath, name));
		}

		public static byte[] ReadFromLocation(string path)
		{
			return File.ReadAllBytes(path);
		}

		public static void Write(string name, byte[] content)
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, name), content);
		}
	}
}
