// The game scene's cranes: the mobile Crane west of the base, and where the site crane stands at each
// lot (OnMapArea.staticVehiclePosition).
using UnityEngine;

public static partial class Scenes
{
	static void BuildCranes()
	{
		Place(s_CranePrefab, CraneName, s_BasePosition + new Vector3(-65f, 0.5f, 25f));
		foreach (var lot in new[] { "Plots/Riverside", "Plots/Hilltop" })
		{
			var area = GameObject.Find(lot).GetComponent<OnMapArea>();
			area.staticVehiclePosition = Point(area.transform, "StaticVehiclePosition", new Vector3(-3f, 0.5f, -6f), Vector3.one);
		}
	}
}
