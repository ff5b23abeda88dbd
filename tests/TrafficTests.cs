/*
 * Checks road traffic in a running game. Cars appear on the road graph under Roads, drive along it
 * and appear only inside a distance band around the player's vehicle. They can be pooled and
 * reused, are pooled when a building starts, and stop at red lights. Tests change pool size, spawn
 * points and light timing on the managers, then advance time with game.Run waits and inspect the
 * cars found in the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;

/// <summary>The traffic: cars from the pool on the road graph, the spawn window, the lights and the sites that pool them.</summary>
public class TrafficTests
{
	static VehicleAIControlHigh[] Cars { get { return Object.FindObjectsOfType<VehicleAIControlHigh>(); } }
	static MGAIPoolManager Pool { get { return MGAIPoolManager.GetInstance(); } }
	static Vector3 Node(string name) { return GameObject.Find("Roads/" + name).transform.position; }

	/// <summary>How far p lies from the nearest road (a link between two of Roads' nodes), on the ground plane.</summary>
	static float OffRoad(Vector3 p)
	{
		// Starts at MaxValue so the first link replaces it; with no links the value comes back
		// unchanged.
		float best = float.MaxValue;
		foreach (var from in GameObject.Find("Roads").GetComponentsInChildren<MGNode>())
			foreach (var to in from.connectedNodes)
			{
				Vector3 a = from.transform.position, b = to.transform.position;
				// t projects p onto the link and is clamped to 0..1 so the nearest point stays
				// between the nodes; for a = (0,0,0), b = (10,0,0), p = (4,0,3), t is 0.4 and the
				// distance is 3.
				float t = Mathf.Clamp01(Vector3.Dot(p - a, b - a) / (b - a).sqrMagnitude);
				Vector3 d = a + (b - a) * t - p;
				// Zeroing y measures on the ground plane, so height above the nodes adds nothing.
				d.y = 0f;
				best = Mathf.Min(best, d.magnitude);
			}
		return best;
	}

	[Fact]
	public void ACarAppearsOnTheRoadAndDrivesAlongIt()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Commuters");
			game.Run("wait 4");
			// The shown text marks a traffic car, and Cars.Single then requires exactly one.
			Assert.Contains("[traffic car at ", game.Run("show TrafficCar(Clone)"));
			Vector3 start = Cars.Single().transform.position;

			game.Run("wait 10");
			var car = Cars.Single();
			// Over 10 seconds the car must move more than 5 units yet stay within 5 of a road
			// link, and a NaN rotation fails the test.
			Assert.True(Vector3.Distance(start, car.transform.position) > 5f, start + " -> " + car.transform.position);
			Assert.True(OffRoad(car.transform.position) < 5f, car.transform.position.ToString());
			Assert.False(float.IsNaN(car.transform.rotation.w));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void CarsAppearOnlyAtPointsBetween40And250MetresFromThePlayer()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Watchers");
			Vector3 player = Game.Controller.currentVehicle.transform.position;
			var zone = GameObject.Find("Roads/SpawnZone").GetComponent<MgAiSpawnZone>();
			// Spawn points at 39 and 251 units lie just outside 40..250, so 7 seconds must pass
			// with no car.
			zone.spawnPoints = new List<MgAiSpawnZone.SpawnPoint>
			{
				new MgAiSpawnZone.SpawnPoint { position = player + new Vector3(0f, 0f, 39f) },
				new MgAiSpawnZone.SpawnPoint { position = player + new Vector3(0f, 0f, 251f) },
			};
			game.Run("wait 7");
			Assert.Empty(Cars);

			var inside = new MgAiSpawnZone.SpawnPoint { position = player + new Vector3(8f, 0f, 100f) };
			zone.spawnPoints.Add(inside);
			// Polls one frame at a time, up to 80 frames, until the point 100 units out spawns a
			// car, which must lie within 2 units of it.
			for (int i = 0; i < 80 && Cars.Length == 0; i++) game.Run("frames 1");
			Assert.True(Vector3.Distance(inside.position, Cars.Single().transform.position) < 2f);
		}
	}

	[Fact]
	public void APooledCarIsTheOneSpawnedNext()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Recyclers");
			Pool.maxCars = 2;
			game.Run("wait 4");
			var car = Cars.Single();

			// SetItem returns the car to the pool, removing it from the scene and from the AI
			// vehicle list; 3 seconds later the same instance is back and active.
			Pool.SetItem(car.gameObject);
			Assert.Empty(Cars);
			Assert.Empty(AiControlManager.GetInstance().GetAIVehicle());
			game.Run("wait 3");
			Assert.Same(car, Cars.Single());
			Assert.True(car.IsActive);
		}
	}

	[Fact]
	public void StartingABuildingPoolsEveryCarAndNoneComesBackNearIt()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Roadblock");
			Pool.maxCars = 3;
			game.Run("wait 10");
			// Ten seconds fill the pool's limit of 3 cars.
			Assert.Equal(3, Cars.Length);

			game.Run("click Canvas/MapButton", "click Canvas/Map/Content/List/LotItem(Clone)/Buy",
				"click Canvas/Map/Content/List/LotItem(Clone)/ChooseProject", "click Canvas/Projects/Content/Build");
			// Starting the build pools every car at once, and 10 more seconds bring none back.
			Assert.Empty(Cars);
			Assert.Empty(AiControlManager.GetInstance().GetAIVehicle());
			Assert.NotNull(GameObject.Find("Plots/Riverside").GetComponent<Plot>().building);

			game.Run("wait 10");
			Assert.Empty(Cars);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ACarWaitsBeforeTheCrossingAtRedAndGoesOnGreen()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Patient");
			var roads = MGRoadManager.GetInstance();
			// One approach keeps its green: a car coming another way meets red.
			roads.greenTime = 1000f;
			VehicleAIControlHigh car = null;
			// Waits up to 90 seconds for some car to report a red light.
			for (int i = 0; i < 90 && (car == null || !car.isLightRed); i++)
			{
				game.Run("wait 1");
				car = Cars.FirstOrDefault();
			}
			Assert.True(car.isLightRed);
			game.Run("wait 1");
			Vector3 waiting = car.transform.position;
			game.Run("wait 3");
			// The stopped car must not move at all over 3 seconds and must wait 2 to 12 units
			// beyond the stop distance from node N3.
			Assert.Equal(waiting, car.transform.position);
			float toCrossing = Vector3.Distance(waiting, Node("N3"));
			Assert.InRange(toCrossing, roads.crossingStopDistance + 2f, roads.crossingStopDistance + 12f);

			// A short green lets the lights cycle, so within 8 seconds the car moves off.
			roads.greenTime = 0.5f;
			game.Run("wait 8");
			Assert.NotEqual(waiting, car.transform.position);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
