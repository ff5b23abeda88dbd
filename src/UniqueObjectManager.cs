// The game's registry of objects made by the UniqueGameLogic demo: prefabs by name, scene objects and the copies created.
using System.Collections.Generic;
using UnityEngine;

public static class UniqueObjectManager
{
	public static List<GameObject> CreatedObjects = new List<GameObject>();
	public static GameObject[] Prefabs = new GameObject[0];
	public static GameObject[] SceneObjects = new GameObject[0];

	public static void DestroyObject(GameObject obj)
	{
		CreatedObjects.Remove(obj);
		if (obj != null)
			Object.Destroy(obj);
	}

	/// <summary>
	/// A copy of the prefab with that name, recorded in CreatedObjects; null without such a prefab.
	/// </summary>
	public static GameObject InstantiatePrefab(string name, Vector3 position, Quaternion rotation)
	{
		foreach (GameObject prefab in Prefabs)
		{
			if (prefab != null && prefab.name == name)
			{
				GameObject obj = Object.Instantiate(prefab, position, rotation) as GameObject;
				CreatedObjects.Add(obj);
				return obj;
			}
		}
		return null;
	}
}
