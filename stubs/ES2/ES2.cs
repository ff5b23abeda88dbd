// Stand-in for Easy Save 2's static file API: one value per file, written and read through ES2Writer/ES2Reader.
using System.IO;
using UnityEngine;

public static class ES2
{
	/// <summary>A relative path is taken under Application.persistentDataPath; a rooted path is used as it is.</summary>
	static string FullPath(string path)
	{
		return Path.Combine(Application.persistentDataPath, path);
	}

	/// <summary>Replaces the file at path with param, creating its folders.</summary>
	public static void Save<T>(T param, string path)
	{
		string full = FullPath(path);
		string dir = Path.GetDirectoryName(full);
		if (!string.IsNullOrEmpty(dir))
			Directory.CreateDirectory(dir);
		string temp = full + ".tmp";
		using (FileStream stream = File.Create(temp))
		{
			ES2Writer writer = new ES2Writer(stream);
			writer.Write<T>(param);
			writer.writer.Flush();
		}
		File.Move(temp, full, true);
	}

	/// <summary>Reads the value saved at path; throws FileNotFoundException when there is none.</summary>
	public static T Load<T>(string path)
	{
		string full = FullPath(path);
		if (!File.Exists(full))
			throw new FileNotFoundException("ES2: no data saved at " + path, full);
		using (FileStream stream = File.OpenRead(full))
		{
			return new ES2Reader(stream).Read<T>();
		}
	}

	/// <summary>True if a file (or a folder) exists at path.</summary>
	public static bool Exists(string path)
	{
		string full = FullPath(path);
		return File.Exists(full) || Directory.Exists(full);
	}

	/// <summary>Deletes the file at path, or the folder and everything in it; nothing happens if neither exists.</summary>
	public static void Delete(string path)
	{
		string full = FullPath(path);
		if (File.Exists(full))
			File.Delete(full);
		else if (Directory.Exists(full))
			Directory.Delete(full, true);
	}
}
