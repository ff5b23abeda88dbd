// The game scene's cargo: a Pallet and two Crates lying by the base, and the SemiTractor with the
// FlatTrailer behind it, west of the base.
using UnityEngine;

public static partial class Scenes
{
	static void BuildCargo()
	{
		Object.Instantiate(s_Pallet.prefab, s_BasePosition + new Vector3(10f, 0f, 35f), Quaternion.identity).name = "Pallet";
		Object.Instantiate(s_Crate.prefab, s_BasePosition + new Vector3(14f, 0f, 33f), Quaternion.identity).name = "Crate1";
		Object.Instantiate(s_Crate.prefab, s_BasePosition + new Vector3(10f, 0f, 31f), Quaternion.identity).name = "Crate2";
		Place(s_SemiTractorPrefab, SemiTractorName, s_BasePosition + new Vector3(-65f, 0.5f, -25f));
		Place(s_FlatTrailerPrefab, FlatTrailerName, s_BasePosition + new Vector3(-65f, 0.5f, -30.4f));
	}
}
