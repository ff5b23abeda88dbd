// Game component: the pool of traffic cars; spawns them at free spawn points near the player and takes them back.
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Keeps up to maxCars traffic cars (instances of carPrefabs). Every spawnInterval seconds, while
/// fewer cars drive, a car is taken from the pool (or made) and placed at a free spawn point of
/// MGRoadManager.spawnZones between minSpawnDistance and maxSpawnDistance from the player's
/// vehicle; its VehicleAIControlHigh is then activated. SetItem takes a car back.
/// </summary>
public class MGAIPoolManager : MonoBehaviour
{
	public GameObject[] carPrefabs;
	public int maxCars = 10;
	public float spawnInterval = 3f;
	public float minSpawnDistance = 40f;
	public float maxSpawnDistance = 250f;

	private List<GameObject> pool = new List<GameObject>();
	private List<GameObject> allCars = new List<GameObject>();
	private float timer = 0f;

	private static MGAIPoolManager instance = null;

	public static MGAIPoolManager GetInstance()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<MGAIPoolManager>();
		}
		return instance;
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Takes a car back into the pool: it is switched off until spawned again.
	/// </summary>
	public void SetItem(GameObject car)
	{
		if (car == null)
		{
			return;
		}
		VehicleAIControlHigh ai = car.GetComponent<VehicleAIControlHigh>();
		if (ai != null && ai.IsActive)
		{
			ai.SetActive(false);
		}
		car.SetActive(false);
		if (!pool.Contains(car))
		{
			pool.Add(car);
		}
		if (!allCars.Contains(car))
		{
			allCars.Add(car);
		}
	}

	private void Update()
	{
		timer += Time.deltaTime;
		if (timer < spawnInterval)
		{
			return;
		}
		timer = 0f;
		allCars.RemoveAll(c => c == null);
		pool.RemoveAll(c => c == null);
		if (allCars.Count - pool.Count >= maxCars)
		{
			return;
		}
		TrySpawn();
	}

	private void TrySpawn()
	{
		MGRoadManager roads = MGRoadManager.GetInstance();
		if (roads == null || roads.spawnZones == null || GameController.getInstance() == null || GameController.getInstance().currentVehicle == null)
		{
			return;
		}
		Vector3 player = GameController.getInstance().currentVehicle.transform.position;
		List<MgAiSpawnZone.SpawnPoint> candidates = new List<MgAiSpawnZone.SpawnPoint>();
		for (int i = 0; i < roads.spawnZones.Length; i++)
		{
			if (roads.spawnZones[i] == null)
			{
				continue;
			}
			List<MgAiSpawnZone.SpawnPoint> free = roads.spawnZones[i].GetFreePoints();
			for (int j = 0; j < free.Count; j++)
			{
				float d = Vector3.Distance(free[j].position, player);
				if (d >= minSpawnDistance && d <= maxSpawnDistance)
				{
					candidates.Add(free[j]);
				}
			}
		}
		if (candidates.Count == 0)
		{
			return;
		}
		MgAiSpawnZone.SpawnPoint sp = candidates[Random.Range(0, candidates.Count)];

		GameObject car = GetItem();
		if (car == null)
		{
			return;
		}
		car.transform.position = sp.position;
		MGRoadManager.NavigationPoint lanePoint = null;
		car.SetActive(true);
		lanePoint = roads.GetNearestPoint(car.transform, null, true, true);
		if (lanePoint != null)
		{
			car.transform.rotation = Quaternion.LookRotation(lanePoint.direction);
		}
		VehicleAIControlHigh ai = car.GetComponent<VehicleAIControlHigh>();
		if (ai != null)
		{
			ai.SetActive(true);
		}
	}

	/// <summary>
	/// A pooled car, or a new one while fewer than maxCars exist; null otherwise.
	/// </summary>
	private GameObject GetItem()
	{
		if (pool.Count > 0)
		{
			GameObject car = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
			return car;
		}
		if (carPrefabs == null || carPrefabs.Length == 0 || allCars.Count >= maxCars)
		{
			return null;
		}
		GameObject prefab = carPrefabs[Random.Range(0, carPrefabs.Length)];
		if (prefab == null)
		{
			return null;
		}
		GameObject created = Instantiate(prefab, transform.position, Quaternion.identity) as GameObject;
		allCars.Add(created);
		return created;
	}
}
