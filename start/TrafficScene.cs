// The game scene's traffic: a crossing at Roads/N3 (a branch to Roads/N5; MGRoadManager times its
// lights), a spawn zone with points on the roads, the pool of traffic cars, and the car prefab
// (a body, a box, UnityCarController with four wheels and VehicleAIControlHigh).
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public static partial class Scenes
{
	static GameObject s_TrafficCarPrefab;

	static void RegisterTrafficAssets()
	{
		s_TrafficCarPrefab = null;
		Prefab(ref s_TrafficCarPrefab, BuildTrafficCar);
	}

	static GameObject BuildTrafficCar()
	{
		var root = new GameObject("TrafficCar");
		root.AddComponent<Rigidbody>().mass = 1200f;
		var box = root.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 0.8f, 0f);
		box.size = new Vector3(1.8f, 1.4f, 3f);
		var car = root.AddComponent<UnityCarController>();
		string[] wheelNames = { "FrontLeft", "FrontRight", "RearLeft", "RearRight" };
		for (int i = 0; i < wheelNames.Length; i++)
		{
			var wheel = new GameObject(wheelNames[i]);
			wheel.transform.SetParent(root.transform, false);
			wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.35f, i < 2 ? 1.2f : -1.2f);
			car.m_WheelColliders[i] = wheel.AddComponent<WheelCollider>();
			car.m_WheelColliders[i].radius = 0.35f;
		}
		var ai = root.AddComponent<VehicleAIControlHigh>();
		// The road's height, which the distant (kinematic) car keeps; it brakes for anything on the Default layer.
		ai.yPosition = s_BasePosition.y;
		ai.collisionDetectionMask = 1 << LayerMask.NameToLayer("Default");
		return root;
	}

	static void BuildTraffic()
	{
		var roads = GameObject.Find("Roads").transform;
		var n3 = roads.Find("N3").GetComponent<MGNode>();
		var n5 = new GameObject("N5").AddComponent<MGNode>();
		n5.transform.SetParent(roads, false);
		n5.transform.position = s_BasePosition + new Vector3(40f, 0f, 150f);
		n3.connectedNodes.Add(n5);
		n5.connectedNodes.Add(n3);

		var zone = new GameObject("SpawnZone");
		zone.transform.SetParent(roads, false);
		zone.AddComponent<MgAiSpawnZone>();
		Vector3[] points = { new Vector3(0f, 0f, 60f), new Vector3(50f, 0f, 95f), new Vector3(100f, 0f, 125f) };
		for (int i = 0; i < points.Length; i++)
			Point(zone.transform, "SpawnPoint" + (i + 1), Vector3.zero, Vector3.one).position = s_BasePosition + points[i];

		var pool = new GameObject("Traffic").AddComponent<MGAIPoolManager>();
		pool.carPrefabs = new[] { s_TrafficCarPrefab };
		pool.maxCars = 1;
	}
}
