// The game scene's earthworks: the Excavator and the DumpTruck parked west of the base, and the
// DirtFactory (a hopper that buys Dirt) farther south-west.
using UnityEngine;

public static partial class Scenes
{
	static void BuildEarth()
	{
		Place(s_ExcavatorPrefab, ExcavatorName, s_BasePosition + new Vector3(-32f, 0.5f, 2f));
		Place(s_DumpTruckPrefab, DumpTruckName, s_BasePosition + new Vector3(-38f, 0.5f, 10f));

		var factory = new GameObject("DirtFactory");
		factory.transform.position = s_BasePosition + new Vector3(-60f, 0f, -60f);
		var hopper = factory.AddComponent<BoxCollider>();
		hopper.size = new Vector3(10f, 1f, 10f);
		var dirtFactory = factory.AddComponent<DirtFactory>();
		dirtFactory.product.Add(s_Dirt);
		dirtFactory.exchangeRate = 1f;
	}
}
