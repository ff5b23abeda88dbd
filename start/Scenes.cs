// The scenes and assets of the game, built in code as the Unity editor would have saved them.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	public static void Register()
	{
		SceneManager.Register("Menu", BuildMenu);
	}

	static void BuildMenu()
	{
	}
}
