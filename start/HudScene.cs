// The "GameHUD" scene that HudLoader loads next to the game scene: the top bar and the panels.
using UnityEngine;

public static partial class Scenes
{
	static void BuildHud()
	{
	}
}
