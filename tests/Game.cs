// Test helper: a fresh run of the start in a temporary data folder, driven by the typed commands.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
	public readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	public Game() { Restart(); }

	/// <summary>Ends the run and starts the program again with the same data folder.</summary>
	public void Restart()
	{
		Engine.Reset();
		Host.Start(Data);
	}

	/// <summary>Creates a profile in the menu, which enters the game scene with it.</summary>
	public void EnterWithNewProfile(string name)
	{
		Run("click Canvas/Profiles/Content/List/NewProfile(Clone)", "type Canvas/NewProfile/Content/Name " + name, "click Canvas/NewProfile/Content/Create", "frames 2");
	}

	public static GameController Controller { get { return GameController.getInstance(); } }

	public string Run(params string[] commands)
	{
		string output = "";
		foreach (var c in commands) output += Host.Execute(c);
		return output;
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(Data, true); } catch (IOException) { }
	}
}
