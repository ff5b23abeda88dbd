// The game scene's materials for the small house: loose pieces lying by the Riverside lot, ready
// to be carried into the site's delivery area (Bricks1, Bricks2, RoofTiles, Planks1, Planks2, and
// Pipes, which no task wants).
using UnityEngine;

public static partial class Scenes
{
	static void BuildHouseMaterials()
	{
		var pieces = new[] { s_Bricks, s_Bricks, s_RoofTiles, s_Planks, s_Planks, s_Pipes };
		string[] names = { "Bricks1", "Bricks2", "RoofTiles", "Planks1", "Planks2", "Pipes" };
		for (int i = 0; i < pieces.Length; i++)
			Object.Instantiate(pieces[i].prefab, s_BasePosition + new Vector3(110f + 3f * i, 0f, 150f), Quaternion.identity).name = names[i];
	}
}
