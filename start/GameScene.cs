// The game scene ("Game", the name the menu's LoadScene components carry) and the assets it loads.
using UnityEngine;

public static partial class Scenes
{
	public const string GameSceneName = "Game";

	static void BuildGame()
	{
	}
}
