// The game scene's part of the clearing: the Loader by the base, and the multi-part contract
// Sites/Terraces (a BigSpecialBuildingManager) with its shared ground Sites/Terraces/Ground, the
// BuildingGroundProxy both terraces dig (hidden until the contract is taken).
using UnityEngine;

public static partial class Scenes
{
	static void BuildClearing()
	{
		Place(s_LoaderPrefab, LoaderName, s_BasePosition + new Vector3(-35f, 0.5f, -14f));

		var sites = GameObject.Find("Sites").transform;
		var terraces = Area<BigSpecialBuildingManager>(sites, "Terraces", new Vector3(-150f, 0f, -110f), s_TerracesPlot, s_CityDistrict, MapIconPoint.MapIconType.CONTRACT);
		terraces.project = s_TerracesProject;
		terraces.specialProject = s_TerracesSpecial;
		var ground = ClearingGround<BuildingGroundProxy>(terraces.transform, "Ground", "Building", 6f, 3f, 0.5f, 0f);
		ground.gameObject.tag = "DiggingGround";
		ground.maxHoleDepth = 1f;
		ground.heightToQuantityCoversion = 1f;
		ground.product = s_Dirt;
		terraces.ground = ground;
	}
}
