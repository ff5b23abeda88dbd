// The game scene's assets, built in code as the editor would have saved them: the two starting vehicles'
// VehicleObject assets and prefabs (at the Resources paths the code loads them from), the vehicle
// map icon, the MgEventsList with every named event, and the achievement catalogue.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The vehicles' asset names: "Vehicles/NAME" is the VehicleObject, "Vehicles/VehiclePrefabs/Vehicles/NAME" its prefab.</summary>
	public const string PickupName = "Pickup";
	public const string ForkliftName = "Forklift";

	/// <summary>
	/// Prefix for VehicleObject assets: MakeVehicleObject and the check in RegisterGameAssets join
	/// it with a vehicle name, giving for example "Vehicles/Pickup".
	/// </summary>
	const string VehicleObjectsPath = "Vehicles/";
	/// <summary>
	/// Prefix for vehicle prefabs: "Vehicles/VehiclePrefabs/Vehicles/Forklift" is the forklift's
	/// prefab path.
	/// </summary>
	const string VehiclePrefabsPath = "Vehicles/VehiclePrefabs/Vehicles/";

	/// <summary>
	/// Filled by RegisterGameAssets. FirstVehicleObject and Achievements call it before reading
	/// these fields, so the fields are never read unbuilt.
	/// </summary>
	static VehicleObject s_PickupObject, s_ForkliftObject;
	/// <summary>
	/// RegisterGameAssets resets the prefab fields and the map icon to null on each rebuild, then
	/// hands them to Prefab by ref with their builders.
	/// </summary>
	static GameObject s_PickupPrefab, s_ForkliftPrefab, s_VehicleMapIcon;
	/// <summary>
	/// BuildGame in the game scene gives this list to the MgEventSystem, and gives the achievement
	/// catalogue to the AchievementsManager.
	/// </summary>
	static MgEventsList s_GameEvents;
	static AchievementsList s_Achievements;

	/// <summary>
	/// Registers the game's assets once per run: call it before any profile is read (profiles
	/// reload their vehicles from "Vehicles/NAME"). After Engine.Reset they are built again.
	/// </summary>
	public static void RegisterGameAssets()
	{
		// The early return needs all four conditions: a cached Pickup object, Resources still
		// returning that same instance for "Vehicles/Pickup", and both prefab fields live (Unity's
		// bool test is false for null or destroyed objects). If any one fails, everything below is
		// rebuilt, including every other asset group's registrations.
		if (s_PickupObject != null && Resources.Load<VehicleObject>(VehicleObjectsPath + PickupName) == s_PickupObject && s_PickupPrefab && s_ForkliftPrefab)
			return;

		// The Pickup is the starting vehicle. It costs 15000 coins and is in the "Transport"
		// category.
		s_PickupObject = MakeVehicleObject(PickupName, "Pickup", "A light pickup truck that carries small cargo.", "Transport", 15000);
		s_ForkliftObject = MakeVehicleObject(ForkliftName, "Forklift", "A forklift that lifts pallets onto trucks.", "Handling", 12000);
		// Cleared along with the prefab fields, so the new vehicle prefabs get a marker built for
		// them instead of a stale one.
		s_VehicleMapIcon = null;
		s_PickupPrefab = null;
		s_ForkliftPrefab = null;
		// The lambda reads s_PickupObject when it runs, so it must come after the object is made
		// above. Otherwise the prefab's Vehicle would point at a missing or earlier object.
		Resources.Register(VehiclePrefabsPath + PickupName, Prefab(ref s_PickupPrefab, () => BuildVehiclePrefab<Pickup>(PickupName, s_PickupObject, Vehicle.VehicleType.None)));
		Resources.Register(VehiclePrefabsPath + ForkliftName, Prefab(ref s_ForkliftPrefab, () => BuildForklift(ForkliftName, s_ForkliftObject)));

		s_GameEvents = BuildGameEvents();
		s_Achievements = BuildAchievements();
		RegisterShopAssets();
		RegisterSiteAssets();
		RegisterHouseAssets();
		RegisterCargoAssets();
		RegisterEarthAssets();
		RegisterSiteProjects();
		RegisterConcreteAssets();
		RegisterClearingAssets();
		RegisterCraneAssets();
		RegisterTrafficAssets();
	}

	/// <summary>The VehicleObject the player starts in (EnvironmentConfiguration.firstVehicle).</summary>
	public static VehicleObject FirstVehicleObject()
	{
		// Repeat calls stay cheap, because RegisterGameAssets returns early while the registered
		// Pickup still matches.
		RegisterGameAssets();
		return s_PickupObject;
	}

	/// <summary>The achievement catalogue (AchievementsManager.achievementsList, UIProfilePanel.achievementsList).</summary>
	public static AchievementsList Achievements()
	{
		RegisterGameAssets();
		return s_Achievements;
	}

	// ---- vehicles ----
	static VehicleObject MakeVehicleObject(string assetName, string vehicleName, string description, string category, int price)
	{
		var vo = ScriptableObject.CreateInstance<VehicleObject>();
		vo.name = assetName;
		vo.vehicleName = vehicleName;
		vo.vehicleDescription = description;
		// The short description reuses the full description text.
		vo.vehicleShortDescription = description;
		vo.iconAtlasName = "Vehicles";
		// The asset name doubles as the icon name, prefab name and model path, so prefabName
		// "Pickup" matches the prefab registered under VehiclePrefabsPath + "Pickup".
		vo.iconName = assetName;
		vo.prefabName = assetName;
		vo.modelPath = assetName;
		vo.coinPrice = price;
		vo.inappType = Inapp.Type.COINS;
		vo.specs = new List<VehicleObject.SpecsData>();
		vo.orbitSettings = new CameraOrbitSettings();
		// Each call creates its own VehicleType. Two vehicles that share a category name still get
		// distinct VehicleType instances, and tasks that require a vehicle type hold one specific
		// instance.
		var type = ScriptableObject.CreateInstance<VehicleType>();
		type.name = category;
		type.categoryName = category;
		type.iconAtlasName = "Vehicles";
		type.iconName = category;
		vo.vehicleType = type;
		// The object is registered under "Vehicles/" + assetName, and the value Register returns
		// is what the caller stores.
		return Resources.Register(VehicleObjectsPath + assetName, vo);
	}

	/// <summary>A vehicle as its prefab holds it: body, collider, EVP controller with four wheels, input, pause, camera point and the game's Vehicle script.</summary>
	static T BuildVehicle<T>(string name, VehicleObject vehicleObject, Vehicle.VehicleType type, out GameObject root) where T : Vehicle
	{
		root = new GameObject(name);
		// The tag marks the player's vehicles, as opposed to other objects in the scene.
		root.tag = "OurVehicle";
		var body = root.AddComponent<Rigidbody>();
		body.mass = 1500f;
		var box = root.AddComponent<BoxCollider>();
		box.center = new Vector3(0f, 1f, 0f);
		// Centred 1 m up with a height of 1.6 m, the box spans 0.2 m to 1.8 m above the root. It
		// is 4.5 m long, so its front face sits at z 2.25.
		box.size = new Vector3(2f, 1.6f, 4.5f);
		var controller = root.AddComponent<EVP.VehicleController>();
		var input = root.AddComponent<EVP.VehicleStandardInput>();
		// The standard input component drives this vehicle's own controller.
		input.target = controller;
		root.AddComponent<EVP.RigidbodyPause>();

		var wheelsRoot = new GameObject("Wheels");
		wheelsRoot.transform.SetParent(root.transform, false);
		string[] wheelNames = { "FrontLeft", "FrontRight", "RearLeft", "RearRight" };
		// The positions are listed in the same order as wheelNames. Each centre is 0.4 m up, equal
		// to the collider radius set below, so every wheel touches the root's local y 0.
		Vector3[] wheelPositions = { new Vector3(-0.9f, 0.4f, 1.4f), new Vector3(0.9f, 0.4f, 1.4f), new Vector3(-0.9f, 0.4f, -1.4f), new Vector3(0.9f, 0.4f, -1.4f) };
		// The array is sized from the names, so each name fills the Wheel entry at its own index.
		controller.wheels = new EVP.VehicleController.Wheel[wheelNames.Length];
		for (int i = 0; i < wheelNames.Length; i++)
		{
			var wheel = new GameObject(wheelNames[i]);
			wheel.transform.SetParent(wheelsRoot.transform, false);
			wheel.transform.localPosition = wheelPositions[i];
			var collider = wheel.AddComponent<WheelCollider>();
			collider.radius = 0.4f;
			controller.wheels[i] = new EVP.VehicleController.Wheel { wheelCollider = collider };
		}

		var cameraPointObject = new GameObject("CameraPoint");
		cameraPointObject.transform.SetParent(root.transform, false);
		// The camera point sits 3 m up and 7 m behind, since the front wheels are at +z.
		cameraPointObject.transform.localPosition = new Vector3(0f, 3f, -7f);
		var cameraPoint = cameraPointObject.AddComponent<CameraPoint>();
		cameraPoint.modes = new List<Vehicle.VehicleState> { Vehicle.VehicleState.None };
		cameraPoint.cameraLookAtPoint = false;

		// The Vehicle script is added last so that the body, controller and input it references
		// already exist.
		var vehicle = root.AddComponent<T>();
		vehicle.vehicleObject = vehicleObject;
		vehicle.type = type;
		vehicle._rigidbody = body;
		vehicle.controller = controller;
		vehicle.input = input;
		vehicle.cameraPoints = new List<CameraPoint> { cameraPoint };
		vehicle.workCameras = new List<CameraPoint>();
		// The light arrays are empty rather than null.
		vehicle.frontLight = new LensFlare[0];
		vehicle.brakeLight = new LensFlare[0];
		vehicle.revLight = new LensFlare[0];
		// These are the box's local centre and size, (0, 1, 0) and (2, 1.6, 4.5), reused as the
		// collision check volume.
		vehicle.collisionCheckBounds = new Bounds(box.center, box.size);
		// mapIcon holds the marker object from VehicleMapIcon, not a scene instance of it.
		vehicle.mapIcon = VehicleMapIcon().transform;
		vehicle.iconMesh = new Mesh();
		vehicle.iconMesh.name = name + "Icon";
		vehicle.workingSpeed = 3f;
		return vehicle;
	}

	static GameObject BuildVehiclePrefab<T>(string name, VehicleObject vehicleObject, Vehicle.VehicleType type) where T : Vehicle
	{
		// The Vehicle component is discarded here, and the root GameObject serves as the prefab.
		BuildVehicle<T>(name, vehicleObject, type, out GameObject root);
		return root;
	}

	static GameObject BuildForklift(string name, VehicleObject vehicleObject)
	{
		// The forklift is the shared vehicle base plus an arm, a fork and a fork check box.
		var forklift = BuildVehicle<Forklift>(name, vehicleObject, Vehicle.VehicleType.None, out GameObject root);
		var arm = new GameObject("Arm");
		arm.transform.SetParent(root.transform, false);
		// The arm sits 2.3 m forward, just past the body box's front face at 2.25 m, and 0.5 m up.
		arm.transform.localPosition = new Vector3(0f, 0.5f, 2.3f);
		var fork = new GameObject("Fork");
		fork.transform.SetParent(arm.transform, false);
		var checkBox = new GameObject("ForkCheckBox");
		checkBox.transform.SetParent(fork.transform, false);
		// The check box is flat and wide: 1.2 m square and 0.2 m thick, under the fork.
		checkBox.transform.localScale = new Vector3(1.2f, 0.2f, 1.2f);
		forklift.rotatingArm = arm.transform;
		forklift.fork = fork.transform;
		forklift.checkBoxTransform = checkBox.transform;
		// The fork's transform is passed to AddForkTrigger only after rotatingArm, fork and
		// checkBoxTransform are all set.
		AddForkTrigger(forklift, fork.transform);
		forklift.lowerLimit = -5f;
		forklift.upperLimit = 10f;
		return root;
	}

	/// <summary>The map marker each vehicle instantiates in Start (Vehicle.mapIcon).</summary>
	static GameObject VehicleMapIcon()
	{
		// The builder runs with s_VehicleMapIcon passed by ref; RegisterGameAssets clears that
		// field on every rebuild.
		return Prefab(ref s_VehicleMapIcon, () =>
		{
			var icon = new GameObject("VehicleMapIcon");
			icon.AddComponent<Animator>();
			var point = icon.AddComponent<MapIconPoint>();
			point.type = MapIconPoint.MapIconType.VEHICLE;
			var rotator = new GameObject("Rotator");
			rotator.transform.SetParent(icon.transform, false);
			// The icon, the current-target marker and the current-task marker are all children of
			// the rotator, so turning the rotator turns all three.
			point.rotator = rotator.transform;
			var mesh = new GameObject("Icon");
			mesh.transform.SetParent(rotator.transform, false);
			mesh.AddComponent<MeshFilter>();
			point.icon = mesh.AddComponent<MeshRenderer>();
			var target = new GameObject("CurrentTarget");
			target.transform.SetParent(rotator.transform, false);
			target.AddComponent<MeshFilter>();
			target.AddComponent<MeshRenderer>();
			point.currentTarget = target;
			var task = new GameObject("CurrentTask");
			task.transform.SetParent(rotator.transform, false);
			task.AddComponent<MeshFilter>();
			task.AddComponent<MeshRenderer>();
			// The field name is used as it stands.
			point.curretnTask = task;
			return icon;
		});
	}

	// ---- events ----
	static MgEventsList BuildGameEvents()
	{
		var events = new List<MgEvent>();
		// The local function captures events. It creates one asset per name, of the given MgEvent
		// subtype, and appends them in call order.
		void Add<T>(params string[] names) where T : MgEvent
		{
			foreach (var n in names)
			{
				var e = ScriptableObject.CreateInstance<T>();
				e.name = n;
				((UnityEngine.Object)e).name = n;
				events.Add(e);
			}
		}
		// Across all Add calls each name appears once, giving 25 events in the order they are
		// added.
		Add<MgEventStringFloat>("SteeringEvent");
		Add<MgEventString>("VehicleUiCategory");
		Add<MgEventVehicle>("ChangedVehicle");
		Add<MgEventVehicleFloat>("ChangedCargoQuantity");
		Add<MgEventVehicleObject>("CargoVehicleIsFull");
		Add<MgEventPlot>("ProjectInitialized", "ProjectFinished");
		Add<MgEventQuestArea>("QuestFinished");
		Add<MgEventIntBoolTask>("DeliveryTaskFinished");
		Add<MgEventIntFloatTask>("DeliveryTaskProgress");
		Add<MgEventIntFloat>("DugAmountChange", "DirtDeliveredFrom");
		Add<MgEventFloat>("DirtDelivered", "ForwardInput", "ForwardLeftInput", "ForwardRightInput", "SteerInput");
		Add<MgEventBool>("StoreAmountChanged");
		Add<MgEventStoreObject>("StoreSelectItem");
		Add<MgEventProductIntObject>("StoreProductBought");
		Add<MgEventBuildingProject>("LotProjectsSelectItem");
		Add<MgEventVoid>("LotProjectSelected", "GameLoaded", "MoveVehicleOutOfTheWay", "DelaerVehicleBought");
		var list = ScriptableObject.CreateInstance<MgEventsList>();
		list.name = "MgEventsList";
		// The array is a snapshot of the list at this point.
		list.events = events.ToArray();
		return list;
	}

	// ---- achievements ----
	static AchievementsList BuildAchievements()
	{
		var list = ScriptableObject.CreateInstance<AchievementsList>();
		list.name = "AchievementsList";
		void Add(string id, int goal, string title, string description)
		{
			// Every achievement uses its id as its icon name in the "Achievements" atlas.
			list.achievements.Add(new SingleAchievement { id = id, goal = goal, iconAtlas = "Achievements", iconName = id, achievementName = title, achievementDescription = description });
		}
		// The goal is 3600, the number of seconds in the hour the description names.
		Add("play_time", 3600, "Hard worker", "Play for an hour.");
		Add("earn_money", 100000, "First fortune", "Earn 100000 coins.");
		Add("digging", 1000, "Digger", "Dig 1000 units of dirt.");
		Add("plot", 1, "Landowner", "Finish a building on a plot.");
		Add("excavator_distance", 10, "On tracks", "Drive an excavator 10 km.");
		Add("store_buy", 10, "Regular customer", "Pick up 10 orders at a store.");
		Add("allplots", 1, "Builder of the town", "Finish every project on the plots.");
		Add("buy_crane", 1, "Heavy lifting", "Buy a site crane.");
		Add("special_building", 1, "Special order", "Finish a special building.");
		Add("pipes", 5, "Plumber", "Finish 5 pipe projects.");
		Add("church", 1, "Bells ring", "Build the church.");
		return list;
	}
}
