// The game scene ("Game", the name the menu's LoadScene components carry) and the assets it loads.
using UnityEngine;

public static partial class Scenes
{
	public const string GameSceneName = "Game";

	/// <summary>Where the base stands; the vehicles park next to it, inside the world box GameController keeps saved positions in.</summary>
	static readonly Vector3 s_BasePosition = new Vector3(4346f, 57f, 2506f);

	static void BuildGame()
	{
		RegisterGameAssets();

		// The event system goes first: it keeps itself across loads, so a later copy destroys
		// itself in Awake before anything looks it up.
		var events = new GameObject("MgEventSystem");
		events.AddComponent<MgEventSystem>().eventsList = s_GameEvents;

		new GameObject("EventsManager").AddComponent<EventsManager>();
		// The map announcer and the tutorial sequencer: GameController.Init reaches both (a saved
		// site is tracked while loading) before HudLoader's "GameHUD" is there.
		var mapServices = new GameObject("MapServices");
		mapServices.AddComponent<UIMapEvents>();
		mapServices.AddComponent<TutorialManager>().tutorials = Tutorials();
		var achievements = new GameObject("AchievementsManager").AddComponent<AchievementsManager>();
		achievements.achievementsList = s_Achievements;
		achievements.staticCrane = s_StaticCraneObject;

		// The ground the vehicles stand on.
		var ground = new GameObject("Ground");
		ground.layer = LayerMask.NameToLayer("Ground");
		ground.transform.position = new Vector3(s_BasePosition.x, s_BasePosition.y - 1f, s_BasePosition.z);
		var groundBox = ground.AddComponent<BoxCollider>();
		groundBox.size = new Vector3(400f, 2f, 400f);

		// The main base: vehicle parking spots, product pads, tool pads and the spot prefabs land on.
		var baseObject = new GameObject("MainBase");
		baseObject.transform.position = s_BasePosition;
		var spawnpoints = baseObject.AddComponent<VehicleSpawnpoints>();
		spawnpoints.vehiclesSpawnPoints = new[]
		{
			Point(baseObject.transform, "VehicleSpawnPoint1", new Vector3(-8f, 1f, 0f), new Vector3(3f, 2f, 5f)),
			Point(baseObject.transform, "VehicleSpawnPoint2", new Vector3(-12f, 1f, 0f), new Vector3(3f, 2f, 5f)),
			Point(baseObject.transform, "VehicleSpawnPoint3", new Vector3(-16f, 1f, 0f), new Vector3(3f, 2f, 5f)),
		};
		var mainBase = baseObject.AddComponent<MainBase>();
		mainBase.vsp = spawnpoints;
		mainBase.productsSpawnPoints = new[]
		{
			Point(baseObject.transform, "ProductPad1", new Vector3(6f, 0.5f, 0f), new Vector3(2f, 1f, 2f)).gameObject,
			Point(baseObject.transform, "ProductPad2", new Vector3(6f, 0.5f, 3f), new Vector3(2f, 1f, 2f)).gameObject,
		};
		mainBase.toolsSpawnPoints = new[] { Point(baseObject.transform, "ToolPad1", new Vector3(6f, 0.5f, -4f), Vector3.one) };
		mainBase.prefabsSpawnPoint = Point(baseObject.transform, "PrefabsSpawnPoint", new Vector3(0f, 0.5f, 10f), Vector3.one);

		BuildSites();
		BuildShop();
		BuildHouseMaterials();
		BuildEarth();
		BuildConcrete();
		BuildClearing();
		BuildCranes();
		BuildCargo();
		BuildTraffic();

		// The main camera follows the vehicle being driven.
		var cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = s_BasePosition + new Vector3(0f, 5f, -10f);
		var camera = cameraObject.AddComponent<Camera>();
		cameraObject.AddComponent<EVP.VehicleCameraController>().thisCam = camera;

		// The player's controls (UIPanelControls) and the play-time clock.
		var player = new GameObject("Player");
		player.AddComponent<Player>();
		player.AddComponent<PlayTimeCounter>();

		// The owned vehicles, placed as prefab instances on the first two parking spots; the
		// Flatbed waits by the road's end, near the Riverside lot.
		Place(s_PickupPrefab, PickupName, s_BasePosition + new Vector3(-8f, 0.5f, 0f));
		Place(s_ForkliftPrefab, ForkliftName, s_BasePosition + new Vector3(-12f, 0.5f, 0f));
		Place(s_FlatbedPrefab, FlatbedName, s_BasePosition + new Vector3(100f, 0.5f, 145f));

		// Loads "GameHUD" and starts the session (GameController.Init) in its Start.
		new GameObject("HudLoader").AddComponent<HudLoader>();
	}

	static Transform Point(Transform parent, string name, Vector3 localPosition, Vector3 scale)
	{
		var point = new GameObject(name).transform;
		point.SetParent(parent, false);
		point.localPosition = localPosition;
		point.localScale = scale;
		return point;
	}

	static void Place(GameObject prefab, string name, Vector3 position)
	{
		var vehicle = Object.Instantiate(prefab, position, Quaternion.identity);
		vehicle.name = name;
	}
}
