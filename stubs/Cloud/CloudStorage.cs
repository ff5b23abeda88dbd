// Stand-in for the platform cloud (iCloud) that keeps copies of the profiles for a later restore: a
// folder named "cloud" in the data folder, written and read through Easy Save 2.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class CloudStorage
{
	public static string Folder { get { return Path.Combine(Application.persistentDataPath, "cloud"); } }

	public static void Save<T>(T data, string key) { ES2.Save(data, Path.Combine(Folder, key)); }
	public static T Load<T>(string key) { return ES2.Load<T>(Path.Combine(Folder, key)); }
	public static bool Exists(string key) { return ES2.Exists(Path.Combine(Folder, key)); }

	/// <summary>The keys stored with that extension, without it.</summary>
	public static List<string> Keys(string extension)
	{
		var keys = new List<string>();
		if (Directory.Exists(Folder))
			foreach (string file in Directory.GetFiles(Folder, "*" + extension))
				keys.Add(Path.GetFileNameWithoutExtension(file));
		return keys;
	}
}
