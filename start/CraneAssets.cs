// The cranes' assets, as the project's asset files would hold them: the mobile Crane and the site
// crane StaticCrane ("Vehicles/NAME", prefabs beside the Pickup's; the dealer sells the site crane),
// the project "CraneWalls" in the lots' project list with its task and phase, its site prefab
// ("ConstructionPrefabs/CraneWalls", a BuildingWithPrefabs with two wall targets) and the prefab of
// the two wall parts it spawns at the main base.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	public const string CraneName = "Crane";
	public const string StaticCraneName = "StaticCrane";
	public const string CraneProjectName = "CraneWalls";

	static VehicleObject s_CraneObject, s_StaticCraneObject;
	static GameObject s_CranePrefab, s_StaticCranePrefab, s_CraneSitePrefab, s_WallPartsPrefab;
	static ConstructionTask s_CraneWallsTask;
	static BuildingProject s_CraneProject;
	static Mesh s_WallMeshA, s_WallMeshB;

	static void RegisterCraneAssets()
	{
		s_CraneObject = MakeVehicleObject(CraneName, "Crane", "A mobile crane that sets wall parts on a site.", "Crane", 40000);
		s_StaticCraneObject = MakeVehicleObject(StaticCraneName, "Site crane", "A crane delivered to a site, where it stands and lifts.", "Crane", 9500);
		s_CranePrefab = s_StaticCranePrefab = null;
		Resources.Register(VehiclePrefabsPath + CraneName, Prefab(ref s_CranePrefab, () => BuildCrane<Crane>(CraneName, s_CraneObject)));
		Resources.Register(VehiclePrefabsPath + StaticCraneName, Prefab(ref s_StaticCranePrefab, () => BuildCrane<StaticCrane>(StaticCraneName, s_StaticCraneObject)));
		s_Vehicles.allVehicles.AddRange(new[] { s_CraneObject, s_StaticCraneObject });
		s_Vehicles.dealerVehicles.Add(s_StaticCraneObject);

		s_WallMeshA = WallMesh("WallA", 4);
		s_WallMeshB = WallMesh("WallB", 6);
		s_CraneWallsTask = MakeTask<ConstructionTask>(TasksPath, "CraneWalls", "Set the walls", "Lift the wall parts from the base onto their places with the crane.", s_CraneObject.vehicleType);
		s_CraneProject = MakeProject<BuildingProject>(ProjectsPath, CraneProjectName, "Two precast walls set by a crane.", 0,
			MakePhase("CraneWallsPhase", "Walls", 2500f, s_CraneWallsTask));
		s_CraneProject.prefabName = CraneProjectName;
		s_SiteProjects.list.Add(s_CraneProject);
		s_WallPartsPrefab = s_CraneSitePrefab = null;
		Prefab(ref s_WallPartsPrefab, BuildWallParts);
		Resources.Register("ConstructionPrefabs/" + CraneProjectName, Prefab(ref s_CraneSitePrefab, BuildCraneSite));
	}

	/// <summary>
	/// A crane as its prefab holds it: Tower (HingeJoint) / Boom / Arm (CranesArm between its two
	/// limits, the tip's CollisionDirections) / HookAnchor (ConfigurableJoint), the Hook (body,
	/// trigger, rope LineRenderer, JointConnector, projector), two leg colliders and the Animator
	/// whose two stages, LegsOut and LegsDown, unfold the legs (a layer per leg pair).
	/// </summary>
	static GameObject BuildCrane<T>(string name, VehicleObject vehicleObject) where T : Crane
	{
		var crane = BuildVehicle<T>(name, vehicleObject, Vehicle.VehicleType.Crane, out GameObject root);
		crane.drivingCam = crane.cameraPoints[0];
		var workCam = Point(root.transform, "WorkCameraPoint", new Vector3(0f, 8f, -4f), Vector3.one).gameObject.AddComponent<CameraPoint>();
		workCam.modes = new List<Vehicle.VehicleState> { Vehicle.VehicleState.Active };
		crane.workingCam = workCam;

		var tower = Point(root.transform, "Tower", new Vector3(0f, 2f, 0f), Vector3.one);
		crane.towerRigidbody = tower.gameObject.AddComponent<Rigidbody>();
		crane.towerRigidbody.isKinematic = true;
		crane.towerJoint = tower.gameObject.AddComponent<HingeJoint>();
		crane.towerJoint.connectedBody = root.GetComponent<Rigidbody>();
		crane.boom = Point(tower, "Boom", new Vector3(0f, 1f, 0f), Vector3.one);
		var arm = Point(crane.boom, "Arm", new Vector3(0f, 0f, 3f), Vector3.one);
		crane.currentArm = arm.gameObject.AddComponent<CranesArm>();
		crane.currentArm.lowerLimit = Point(crane.boom, "ArmIn", new Vector3(0f, 0f, 3f), Vector3.one);
		crane.currentArm.upperLimit = Point(crane.boom, "ArmOut", new Vector3(0f, 0f, 8f), Vector3.one);
		var tip = Point(arm, "Tip", new Vector3(0f, 0f, 3f), Vector3.one);
		crane.forwardDetection = tip.gameObject.AddComponent<CollisionDirections>();
		crane.forwardDetection.ignoreColliders = new Collider[0];
		var anchor = Point(tip, "HookAnchor", Vector3.zero, Vector3.one);
		crane.craneHookJoint = anchor.gameObject.AddComponent<ConfigurableJoint>();
		crane.craneHookJoint.linearLimit = new SoftJointLimit { limit = 2f };

		var hook = Point(root.transform, "Hook", new Vector3(0f, 1f, 6f), Vector3.one).gameObject;
		crane.hooksRigidbody = hook.AddComponent<Rigidbody>();
		crane.hooksRigidbody.mass = 30f;
		var hookTrigger = hook.AddComponent<BoxCollider>();
		hookTrigger.isTrigger = true;
		hookTrigger.size = new Vector3(1f, 1f, 1f);
		hook.AddComponent<LineRenderer>();
		crane.connector = hook.AddComponent<JointConnector>();
		crane.proj = Point(hook.transform, "HookProjector", Vector3.zero, Vector3.one).gameObject.AddComponent<Projector>();

		crane.legColliders = new[] { CraneLeg(root.transform, "LegsFront", 1.5f), CraneLeg(root.transform, "LegsBack", -1.5f) };
		crane.animator = root.AddComponent<Animator>();
		crane.animationsList = new[] { CraneStage("LegsOut"), CraneStage("LegsDown") };
		crane.hookMovSpeed = 1f;
		crane.armXSpeed = 10f;
		crane.armZSpeed = 1f;
		crane.armUpperLimit = 0f;
		crane.armLowerLimit = 60f;
		crane.chassisSpeed = 20f;
		return root;
	}

	static BoxCollider CraneLeg(Transform root, string name, float z)
	{
		var leg = Point(root, name, new Vector3(0f, 0.5f, z), Vector3.one).gameObject.AddComponent<BoxCollider>();
		leg.size = new Vector3(4f, 0.3f, 0.3f);
		leg.center = new Vector3(0f, 0f, 1f);
		return leg;
	}

	static Crane.AnimationParams CraneStage(string name)
	{
		return new Crane.AnimationParams { animationName = name, phases = new[] { new Crane.AnimationPhase { animationLayer = 0 }, new Crane.AnimationPhase { animationLayer = 1 } } };
	}

	/// <summary>A wall's mesh: a strip of quads, so the two walls differ in name and vertex count (SnappableTarget matches parts by them).</summary>
	static Mesh WallMesh(string name, int vertices)
	{
		var v = new Vector3[vertices];
		var uv = new Vector2[vertices];
		var triangles = new List<int>();
		for (int i = 0; i < vertices; i++)
		{
			v[i] = new Vector3(i / 2 * 2f, i % 2 * 2.5f, 0f);
			uv[i] = new Vector2(i / 2, i % 2);
			if (i >= 2 && i % 2 == 1) triangles.AddRange(new[] { i - 3, i - 2, i - 1, i - 2, i, i - 1 });
		}
		return new Mesh { name = name, vertices = v, uv = uv, triangles = triangles.ToArray() };
	}

	/// <summary>The two wall parts the site spawns at the main base: Wall1 (stage 0) and Wall2 (stage 1), each with its hook body (toConnect).</summary>
	static GameObject BuildWallParts()
	{
		var root = new GameObject("CraneWallParts");
		WallPart(root.transform, "Wall1", new Vector3(0f, 0f, 0f), s_WallMeshA, 0);
		WallPart(root.transform, "Wall2", new Vector3(6f, 0f, 0f), s_WallMeshB, 1);
		return root;
	}

	static void WallPart(Transform parent, string name, Vector3 position, Mesh mesh, int queue)
	{
		var go = Point(parent, name, position, Vector3.one).gameObject;
		go.layer = LayerMask.NameToLayer("Building");
		go.AddComponent<Rigidbody>().mass = 800f;
		var box = go.AddComponent<BoxCollider>();
		box.center = new Vector3(1f, 1.25f, 0f);
		box.size = new Vector3(2f, 2.5f, 0.3f);
		var model = Point(go.transform, "Model", Vector3.zero, Vector3.one).gameObject;
		var filter = model.AddComponent<MeshFilter>();
		filter.sharedMesh = mesh;
		model.AddComponent<MeshRenderer>();
		var hook = Point(go.transform, "Hook", new Vector3(1f, 2.5f, 0f), Vector3.one).gameObject;
		var hookBody = hook.AddComponent<Rigidbody>();
		var part = go.AddComponent<SnappableObject>();
		part.queue = queue;
		part.matchReference = filter;
		// The hook field is private and serialized: the inspector sets it.
		typeof(DragableObject).GetField("toConnect", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(part, hookBody);
	}

	/// <summary>
	/// The crane project's site: Building with its save data and the step CraneWalls, whose
	/// BuildingWithPrefabs spawns the wall parts at the main base and waits for them at WallTarget1
	/// and WallTarget2.
	/// </summary>
	static GameObject BuildCraneSite()
	{
		var root = new GameObject(CraneProjectName);
		root.AddComponent<BuildingSaveData>();
		root.AddComponent<Building>().constructionID = -1;
		var work = HouseStep(root, s_CraneWallsTask, "Walls", 40);
		var walls = work.AddComponent<BuildingWithPrefabs>();
		walls.prefabs = s_WallPartsPrefab;
		walls.spawnpoint = GameController.Spawnpoints.MAIN_BASE;
		// The parts are spawned in Init, before Start, which would hide them again.
		walls.disableSnappableObjects = false;
		walls.targets.Add(WallTarget(work.transform, "WallTarget1", new Vector3(-4f, 0f, 5f), s_WallMeshA));
		walls.targets.Add(WallTarget(work.transform, "WallTarget2", new Vector3(4f, 0f, 5f), s_WallMeshB));
		walls.finishedObject = HouseMesh(work.transform, "FinishedWalls", Vector3.zero);
		walls.finishedObject.SetActive(false);
		return root;
	}

	static GameObject WallTarget(Transform parent, string name, Vector3 position, Mesh mesh)
	{
		var target = HouseMesh(parent, name, position);
		target.GetComponent<MeshFilter>().sharedMesh = mesh;
		var box = target.AddComponent<BoxCollider>();
		box.center = new Vector3(1f, 1.25f, 0f);
		box.size = new Vector3(2f, 2.5f, 0.3f);
		return target;
	}
}
