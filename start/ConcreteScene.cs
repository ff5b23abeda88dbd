// The game scene's concrete works: the ConcreteMixer and the CementPomp by the base, and the
// ConcretePlant (its trigger with the ConcreteSpawnPoint that fills a mixer standing in it).
using UnityEngine;

public static partial class Scenes
{
	static void BuildConcrete()
	{
		Place(s_MixerPrefab, MixerName, s_BasePosition + new Vector3(-32f, 0.5f, 24f));
		Place(s_PompPrefab, PompName, s_BasePosition + new Vector3(-38f, 0.5f, 24f));

		var plant = new GameObject("ConcretePlant");
		plant.transform.position = s_BasePosition + new Vector3(60f, 0f, -60f);
		var trigger = plant.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.center = new Vector3(0f, 2f, 0f);
		trigger.size = new Vector3(6f, 4f, 10f);
		plant.AddComponent<ConcreteSpawnPoint>().product = s_Concrete;
	}
}
