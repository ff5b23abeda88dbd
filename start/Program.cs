// The start: plays Unity's part for the game's scripts. It sets the data folder, loads the "Menu"
// scene and then reads typed commands, one per line, from standard input (see README.md).
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string data = "data";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--log") UnityEngine.Debug.Verbose = true;
		}
		Host.Start(data);
		Console.WriteLine("Menu loaded. Data folder: " + Application.persistentDataPath + ". Type 'show' to see the screen, 'quit' to stop.");
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) Console.WriteLine("> " + line.Trim());
			Console.Write(Host.Execute(line));
			if (line.Trim() == "quit" || Application.QuitRequested) break;
		}
		return 0;
	}
}
