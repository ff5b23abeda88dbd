// The clearing's assets, as the project's asset files would hold them: the Loader ("Vehicles/Loader",
// its prefab with the shovel's RollingTool), the tasks Bulldoze and Rolling, the project "Clearing"
// in the lots' list with its site prefab (a slab, BulldozingGround, over a plain BuildingGround that
// RollingGround flattens), and the multi-part contract "Terraces": its SpecialBuildingProject and a
// prefab per part, each a Building whose dig task is a BuildingGroundProxyReceiver.
using UnityEngine;

public static partial class Scenes
{
	public const string LoaderName = "Loader";
	public const string ClearingPrefabName = "Clearing";
	static readonly string[] s_TerracePartNames = { "TerraceA", "TerraceB" };

	static VehicleObject s_LoaderObject;
	static ConstructionTask s_BulldozeTask, s_RollingTask;
	static BuildingProject s_ClearingProject, s_TerracesProject;
	static BuildingProject[] s_TerracePartProjects;
	static SpecialBuildingProject s_TerracesSpecial;
	static PlotObject s_TerracesPlot;
	static GameObject s_LoaderPrefab, s_ClearingPrefab;
	static GameObject[] s_TerracePartPrefabs;

	static void RegisterClearingAssets()
	{
		s_LoaderObject = MakeVehicleObject(LoaderName, "Loader", "A wheel loader that rolls debris flat and scoops it up.", "Roller", 25000);
		s_LoaderPrefab = null;
		Resources.Register(VehiclePrefabsPath + LoaderName, Prefab(ref s_LoaderPrefab, BuildLoader));

		s_BulldozeTask = MakeTask<ConstructionTask>(TasksPath, "Bulldoze", "Bulldoze", "Break up the old slab with the excavator's jackhammer.", s_ExcavatorObject.vehicleType);
		s_RollingTask = MakeTask<ConstructionTask>(TasksPath, "Rolling", "Rolling", "Roll the debris flat with the loader.", s_LoaderObject.vehicleType);
		s_ClearingProject = MakeProject<BuildingProject>(ProjectsPath, ClearingPrefabName, "Break up an old slab and roll the debris away.", 0,
			MakePhase("Breaking", "Breaking", 1500f, s_BulldozeTask),
			MakePhase("Levelling", "Levelling", 1000f, s_RollingTask));
		s_ClearingProject.prefabName = ClearingPrefabName;
		s_SiteProjects.list.Add(s_ClearingProject);
		s_ClearingPrefab = null;
		Resources.Register("ConstructionPrefabs/" + ClearingPrefabName, Prefab(ref s_ClearingPrefab, BuildClearingPrefab));

		// The contract: the Digging task in each part, each part its own project and site prefab.
		s_TerracesPlot = MakePlot("Terraces", "Terraces", 0, "1800");
		s_TerracePartProjects = new BuildingProject[s_TerracePartNames.Length];
		s_TerracePartPrefabs = new GameObject[s_TerracePartNames.Length];
		for (int i = 0; i < s_TerracePartNames.Length; i++)
		{
			string name = s_TerracePartNames[i];
			s_TerracePartProjects[i] = MakeProject<BuildingProject>(ProjectsPath + "SpecialBuildings/", name, "One terrace of the contract.", 0, MakePhase(name + "Dig", "Terrace pit", 2000f, s_DiggingTask));
			int part = i;
			Resources.Register("ConstructionPrefabs/" + name, Prefab(ref s_TerracePartPrefabs[i], () => BuildTerracePart(part)));
		}
		s_TerracesProject = MakeProject<BuildingProject>(ProjectsPath + "SpecialBuildings/", "Terraces", "Two terraces dug from one shared ground.", 0, MakePhase("TerracesDig", "Terrace pits", 4000f, s_DiggingTask));
		s_TerracesSpecial = ScriptableObject.CreateInstance<SpecialBuildingProject>();
		s_TerracesSpecial.name = "Terraces";
		s_TerracesSpecial.buildingProject = s_TerracesProject;
		s_TerracesSpecial.prefabsNames = s_TerracePartNames;
	}

	/// <summary>
	/// The Loader: front, chassis and the shovel's frame, the shovel (rotated so its −up points
	/// forward) with its RollingTool, Rigidbody, fill mesh and dropper, and the pistons' Animator.
	/// </summary>
	static GameObject BuildLoader()
	{
		var loader = BuildVehicle<Loader>(LoaderName, s_LoaderObject, Vehicle.VehicleType.None, out GameObject root);
		loader.steeringLimitAngles = 35f;
		loader.rotationSpeed = 20f;
		loader.frameHitMask = 1 << LayerMask.NameToLayer("Ground");
		loader.chasis = Point(root.transform, "Chasis", Vector3.zero, Vector3.one);
		loader.chasisRoot = Point(root.transform, "ChasisRoot", new Vector3(0f, 0f, 1f), Vector3.one);
		loader.front = Point(root.transform, "Front", new Vector3(0f, 0f, 1f), Vector3.one);
		loader.loaderToShovel = Point(loader.front, "Frame", new Vector3(0f, 1f, 1f), Vector3.one);
		loader.pistonsAnimator = loader.loaderToShovel.gameObject.AddComponent<Animator>();

		var shovel = new GameObject("Shovel");
		shovel.transform.SetParent(loader.loaderToShovel, false);
		shovel.transform.localPosition = new Vector3(0f, -0.7f, 1.5f);
		shovel.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		loader.shovel = shovel.transform;
		shovel.AddComponent<Rigidbody>().isKinematic = true;
		var tool = shovel.AddComponent<RollingTool>();
		tool.isLoader = true;
		tool.capacity = 2000f;
		tool.dropFactor = 1f;
		tool.quantityPerDrop = 10f;
		tool.minDropXAngle = 30f;
		// In the shovel's space: 3 m across, 1.2 m along the drive, 1.2 m up and down.
		tool.bounds = new Bounds(Vector3.zero, new Vector3(3f, 1.2f, 1.2f));
		var fill = new GameObject("Fill");
		fill.transform.SetParent(shovel.transform, false);
		tool.groundMesh = fill.AddComponent<MeshMixer>();
		tool.groundMesh.meshFilter = fill.AddComponent<MeshFilter>();
		var dropper = new GameObject("Dropper");
		dropper.transform.SetParent(shovel.transform, false);
		tool.dropper = dropper.AddComponent<DirtDropper>();
		return root;
	}

	/// <summary>
	/// The clearing's site: Building with its save data; Ground, the plain BuildingGround the debris
	/// piles on (layer "Ground", where the loader's ray looks); Bulldoze/Slab, the BulldozingGround
	/// 0.3 m high (layer "Building"); Rolling/Debris, the RollingGround over Ground.
	/// </summary>
	static GameObject BuildClearingPrefab()
	{
		var root = new GameObject(ClearingPrefabName);
		root.AddComponent<BuildingSaveData>();
		var building = root.AddComponent<Building>();
		building.constructionID = -1;
		building.size = 5f;

		var ground = ClearingGround<BuildingGround>(root.transform, "Ground", "Ground", 1.5f, 1.5f, 0.25f, 0f);
		ground.maxHoleDepth = 1f;

		var slab = ClearingGround<BulldozingGround>(TaskStep(root, s_BulldozeTask, 0.9f, 20).transform, "Slab", "Building", 1f, 1f, 0.25f, 0.3f);
		slab.otherGround = ground;

		var debris = new GameObject("Debris");
		debris.transform.SetParent(TaskStep(root, s_RollingTask, 0.9f, 20).transform, false);
		debris.AddComponent<RollingGround>().ground = ground;
		return root;
	}

	/// <summary>
	/// A deformable ground: a grid in local x/y (half sizes, step) at height z, turned −90° on x so
	/// z is up, 0.05 m above the scene's ground, in fragments (PartingGround) with its own GroundData.
	/// </summary>
	static T ClearingGround<T>(Transform parent, string name, string layer, float halfX, float halfY, float step, float height) where T : PartingGround
	{
		var go = new GameObject(name);
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(0f, 0.05f, 0f);
		go.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		go.AddComponent<MeshFilter>().sharedMesh = ClearingGrid(name, halfX, halfY, step, height);
		go.AddComponent<MeshRenderer>();
		var ground = go.AddComponent<T>();
		ground.groundData = ScriptableObject.CreateInstance<GroundData>();
		ground.groundData.isOverridable = true;
		ground.usePartingSystem = true;
		ground.howManyParts = 2;
		return ground;
	}

	static Mesh ClearingGrid(string name, float halfX, float halfY, float step, float height)
	{
		int nx = Mathf.RoundToInt(2f * halfX / step) + 1, ny = Mathf.RoundToInt(2f * halfY / step) + 1;
		var verts = new Vector3[nx * ny];
		for (int y = 0; y < ny; y++)
			for (int x = 0; x < nx; x++)
				verts[y * nx + x] = new Vector3(-halfX + x * step, -halfY + y * step, height);
		var tris = new int[(nx - 1) * (ny - 1) * 6];
		int t = 0;
		for (int y = 0; y < ny - 1; y++)
			for (int x = 0; x < nx - 1; x++)
			{
				int i = y * nx + x;
				tris[t++] = i; tris[t++] = i + nx; tris[t++] = i + 1;
				tris[t++] = i + 1; tris[t++] = i + nx; tris[t++] = i + nx + 1;
			}
		return new Mesh { name = name, vertices = verts, triangles = tris };
	}

	/// <summary>
	/// A terrace of the contract: Building (its own project) with its save data and the dig task
	/// Digging/Receiver, a BuildingGroundProxyReceiver over a 4 x 2 x 4 m box (Area) that looks
	/// down for the shared ground on layer "Building". The prefab's position is its place on the site.
	/// </summary>
	static GameObject BuildTerracePart(int part)
	{
		var root = new GameObject(s_TerracePartNames[part]);
		root.transform.position = new Vector3(part == 0 ? -1.5f : 1.5f, 0f, 0f);
		root.AddComponent<BuildingSaveData>();
		var building = root.AddComponent<Building>();
		building.constructionID = -1;
		building.size = 2f;
		building.project = s_TerracePartProjects[part];
		var receiver = new GameObject("Receiver");
		receiver.transform.SetParent(TaskStep(root, s_DiggingTask, 0.45f, 20).transform, false);
		receiver.AddComponent<BuildingGroundProxyReceiver>().targetLayer = 1 << LayerMask.NameToLayer("Building");
		var area = new GameObject("Area");
		area.transform.SetParent(receiver.transform, false);
		area.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Area", vertices = new[] { new Vector3(-2f, -1f, -2f), new Vector3(2f, 1f, 2f) } };
		return root;
	}
}
