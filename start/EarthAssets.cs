// The earthworks' assets, as the project's asset files would hold them: the product Dirt, the tools
// "Tools/Bucket" and "Tools/Jackhammer", the Excavator (its bucket built in) and the DumpTruck with
// their prefabs, the task Digging, the project Foundation [Digging] in the lots' project list and its
// site prefab ("ConstructionPrefabs/Foundation") with the dig ground.
using UnityEngine;

public static partial class Scenes
{
	public const string ExcavatorName = "Excavator";
	public const string DumpTruckName = "DumpTruck";
	public const string FoundationName = "Foundation";
	const string ToolsPath = "Tools/";

	static Product s_Dirt;
	static ToolObject s_BucketTool, s_JackhammerTool;
	static VehicleObject s_ExcavatorObject, s_DumpTruckObject;
	static ConstructionTask s_DiggingTask;
	static BuildingProject s_FoundationProject;
	static GameObject s_ExcavatorPrefab, s_DumpTruckPrefab, s_BucketPrefab, s_JackhammerPrefab, s_FoundationPrefab;
	static RuntimeAnimatorController s_TipperController;

	static void RegisterEarthAssets()
	{
		s_Dirt = ScriptableObject.CreateInstance<Product>();
		s_Dirt.name = s_Dirt.productName = s_Dirt.productIcon = s_Dirt.iconName = "Dirt";
		s_Dirt.productDesc = "Dug earth.";
		s_Dirt.iconAtlasName = "Products";
		s_Dirt.uncountable = true;
		s_Dirt.unit = "t";
		s_Dirt.productWeightPerUnit = 100f;

		s_ExcavatorObject = MakeVehicleObject(ExcavatorName, "Excavator", "A tracked excavator that digs with a bucket or breaks slabs with a jackhammer.", "Excavator", 40000);
		s_DumpTruckObject = MakeVehicleObject(DumpTruckName, "Dump truck", "A tipper truck that carries dirt.", "Tipper", 30000);
		s_BucketTool = MakeTool("Bucket");
		s_JackhammerTool = MakeTool("Jackhammer");
		s_BucketPrefab = s_JackhammerPrefab = null;
		Resources.Register(s_BucketTool.prefabPath, Prefab(ref s_BucketPrefab, () => BuildBucket(null).gameObject));
		Resources.Register(s_JackhammerTool.prefabPath, Prefab(ref s_JackhammerPrefab, BuildJackhammer));

		s_TipperController = new RuntimeAnimatorController { name = "Tipper" };
		s_TipperController.AddState("Default", 1f);
		s_TipperController.AddState("ControlTipper", 2f);
		s_TipperController.AddTransition("Default", "ControlTipper", "TipperControl", AnimatorConditionMode.Greater, 0.1f);
		s_TipperController.AddTransition("ControlTipper", "Default", "TipperControl", AnimatorConditionMode.Less, -0.1f);
		s_ExcavatorPrefab = s_DumpTruckPrefab = null;
		Resources.Register(VehiclePrefabsPath + ExcavatorName, Prefab(ref s_ExcavatorPrefab, BuildExcavator));
		Resources.Register(VehiclePrefabsPath + DumpTruckName, Prefab(ref s_DumpTruckPrefab, BuildDumpTruck));

		s_DiggingTask = MakeTask<ConstructionTask>(TasksPath, "Digging", "Digging", "Dig the foundation pit with the excavator's bucket and truck the dirt away.", s_ExcavatorObject.vehicleType);
		s_FoundationProject = MakeProject<BuildingProject>(ProjectsPath, FoundationName, "A dug foundation pit.", 0, MakePhase("FoundationPit", "Foundation pit", 3000f, s_DiggingTask));
		s_FoundationProject.prefabName = FoundationName;
		s_SiteProjects.list.Add(s_FoundationProject);
		s_FoundationPrefab = null;
		Resources.Register("ConstructionPrefabs/" + FoundationName, Prefab(ref s_FoundationPrefab, BuildFoundationPrefab));
	}

	static ToolObject MakeTool(string name)
	{
		var tool = ScriptableObject.CreateInstance<ToolObject>();
		tool.name = name;
		tool.connectableVehicles.Add(s_ExcavatorObject);
		tool.prefabPath = ToolsPath + "Prefabs/" + name;
		return Resources.Register(ToolsPath + name, tool);
	}

	static GameObject EarthPart(Transform parent, string name, Vector3 localPosition)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = localPosition;
		return go;
	}

	static T EarthCollider<T>(GameObject go, Vector3 size, bool trigger) where T : Collider
	{
		var c = go.AddComponent<T>();
		c.isTrigger = trigger;
		if (c is BoxCollider box) box.size = size;
		if (c is MeshCollider mesh) mesh.sharedMesh = GridMesh(go.name, size.x / 2f, size.x);
		return c;
	}

	/// <summary>
	/// The bucket tool (turns 0..150 degrees) with its ExcavatorScoop, the bucket collider, and the
	/// children the scoop's scripts read: DigTrigger (ExcavatorShovelDig, dig point the bucket's
	/// origin), Enter (ExcavatorShovelEnter), FinishTrigger (ExcavatorFinishTrigger) and DropPoint.
	/// </summary>
	static ExcavatorScoop BuildBucket(Transform parent)
	{
		var bucket = new GameObject("Bucket");
		if (parent != null) bucket.transform.SetParent(parent, false);
		var tool = bucket.AddComponent<Tool>();
		tool.toolObject = s_BucketTool;
		tool.minRotation = 0f;
		tool.maxRotation = 150f;
		var collider = EarthCollider<MeshCollider>(bucket, new Vector3(1.5f, 0f, 0f), false);
		var scoop = bucket.AddComponent<ExcavatorScoop>();
		scoop.capacity = 10f;
		scoop.meshCol = collider;
		scoop.dropPoint = EarthPart(bucket.transform, "DropPoint", Vector3.zero).transform;

		var finish = EarthPart(bucket.transform, "FinishTrigger", Vector3.zero);
		EarthCollider<MeshCollider>(finish, new Vector3(2f, 0f, 0f), true);
		var finishTrigger = finish.AddComponent<ExcavatorFinishTrigger>();
		finishTrigger.bucket = scoop;
		EarthCollider<BoxCollider>(EarthPart(bucket.transform, "Enter", Vector3.zero), new Vector3(1.5f, 0.5f, 1.5f), true).gameObject.AddComponent<ExcavatorShovelEnter>().exc = scoop;
		var digObject = EarthPart(bucket.transform, "DigTrigger", Vector3.zero);
		EarthCollider<BoxCollider>(digObject, new Vector3(1.5f, 1f, 1.5f), true);
		digObject.AddComponent<ParticleSystem>();
		var dig = digObject.AddComponent<ExcavatorShovelDig>();
		dig.exc = scoop;
		dig.mc = collider;
		dig.trig = finishTrigger;
		dig.digPoint = bucket.transform;
		dig.dropPoint = scoop.dropPoint;
		dig.ps = digObject.GetComponent<ParticleSystem>();
		dig.plowParticles = EarthPart(digObject.transform, "PlowParticles", Vector3.zero).AddComponent<ParticleSystem>();
		return scoop;
	}

	/// <summary>The jackhammer tool: its drill point and collider, the work sound; it crushes what the "Building" layer holds under the drill.</summary>
	static GameObject BuildJackhammer()
	{
		var root = new GameObject("Jackhammer");
		root.AddComponent<BoxCollider>().size = new Vector3(0.6f, 2f, 0.6f);
		var hammer = root.AddComponent<Jackhammer>();
		hammer.toolObject = s_JackhammerTool;
		hammer.minRotation = 0f;
		hammer.maxRotation = 150f;
		hammer.hitLayerMask = 1 << LayerMask.NameToLayer("Building");
		var drill = EarthPart(root.transform, "Drill", new Vector3(0f, -1f, 0f));
		hammer.drillPoint = drill.transform;
		hammer.drillCollider = EarthCollider<BoxCollider>(drill, new Vector3(0.2f, 0.8f, 0.2f), true);
		hammer.workAudio = root.AddComponent<AudioSource>();
		return root;
	}

	/// <summary>
	/// The Excavator: Body (turning on its HingeJoint) / MainArm / SmallArm (ConfigurableJoints) /
	/// ToolParent / Bucket, the tool frame, the hook's JointConnector and the ToolConnector trigger
	/// tools connect through; the Bucket is its own tool, connected from the start.
	/// </summary>
	static GameObject BuildExcavator()
	{
		var excavator = BuildVehicle<Excavator>(ExcavatorName, s_ExcavatorObject, Vehicle.VehicleType.Digger, out GameObject root);
		var body = EarthPart(root.transform, "Body", new Vector3(0f, 1.5f, 0f));
		body.AddComponent<Rigidbody>();
		excavator.chasisJoint = body.AddComponent<HingeJoint>();
		var mainArm = EarthPart(body.transform, "MainArm", new Vector3(0f, 1f, 1.5f));
		mainArm.AddComponent<Rigidbody>();
		mainArm.AddComponent<ConfigurableJoint>();
		var smallArm = EarthPart(mainArm.transform, "SmallArm", new Vector3(0f, 1f, 3f));
		smallArm.AddComponent<Rigidbody>();
		smallArm.AddComponent<ConfigurableJoint>();
		var toolParent = EarthPart(smallArm.transform, "ToolParent", new Vector3(0f, -1f, 2f));
		excavator.body = body.transform;
		excavator.mainArm = mainArm.transform;
		excavator.smallArm = smallArm.transform;
		excavator.toolParent = toolParent.transform;
		excavator.connectionOffset = new Vector3(0f, 0f, 0.5f);
		excavator.shovelSpeed = 40f;
		excavator.toolFrame = EarthPart(toolParent.transform, "ToolFrame", Vector3.zero).transform;
		excavator.toolFrameTarget = EarthPart(toolParent.transform, "ToolFrameTarget", Vector3.zero).transform;

		var scoop = BuildBucket(toolParent.transform);
		scoop.transform.localPosition = excavator.connectionOffset;
		var bucket = scoop.GetComponent<Tool>();
		bucket.veh = excavator;
		bucket.connected = true;
		excavator.scoop = scoop;
		excavator.shovel = scoop.transform;
		excavator.currentTool = excavator.defaultTool = bucket;

		var hook = EarthPart(smallArm.transform, "Hook", new Vector3(0f, -2f, 1f));
		hook.AddComponent<Rigidbody>();
		hook.AddComponent<LineRenderer>();
		excavator.jointConnector = hook.AddComponent<JointConnector>();
		excavator.jointConnector.scoop = scoop;
		var connector = EarthPart(root.transform, "ToolConnector", new Vector3(0f, 1f, 3f));
		connector.tag = "ToolConnector";
		excavator.connectorTool = EarthCollider<BoxCollider>(connector, new Vector3(2f, 2f, 1f), true);
		excavator.connectorTool.enabled = false;
		return root;
	}

	/// <summary>The DumpTruck: cargo of Dirt (40), its bed's MeshMixer, the DirtDropper at the back, the unloading particles and the tipper's Animator (Default, ControlTipper on TipperControl; it moves with the physics step).</summary>
	static GameObject BuildDumpTruck()
	{
		var truck = BuildVehicle<DumpTruck>(DumpTruckName, s_DumpTruckObject, Vehicle.VehicleType.DumpTruck, out GameObject root);
		truck.availableProducts = new System.Collections.Generic.List<Product> { s_Dirt };
		truck.maxCargo = 40f;
		truck.maxCargoWeight = 20000f;
		truck.CoM = EarthPart(root.transform, "CoM", new Vector3(0f, 0.8f, 0f)).transform;
		truck.CoMWithFullCargo = EarthPart(root.transform, "CoMFull", new Vector3(0f, 1.2f, -0.5f)).transform;
		var bed = EarthPart(root.transform, "Bed", new Vector3(0f, 1.8f, -1f));
		truck.cargoMesh = bed.AddComponent<MeshMixer>();
		truck.cargoMesh.meshFilter = bed.AddComponent<MeshFilter>();
		truck.unloadingParticleSystem = bed.AddComponent<ParticleSystem>();
		truck.dirtDropper = EarthPart(root.transform, "DirtDropper", new Vector3(0f, 2f, -2.5f)).AddComponent<DirtDropper>();
		truck.anim = root.AddComponent<Animator>();
		truck.anim.runtimeAnimatorController = s_TipperController;
		truck.anim.updateMode = AnimatorUpdateMode.AnimatePhysics;
		return root;
	}

	/// <summary>
	/// The Foundation's site: Building (constructionID -1) with its save data, the Digging MonoTask
	/// over the dig ground "Ground" (BuildingGround of Dirt on a 21 x 21 grid, layer "Building",
	/// tag "DiggingGround", its own GroundData) and the HoleBounds marking the pit (5 x 5 m).
	/// </summary>
	static GameObject BuildFoundationPrefab()
	{
		var root = new GameObject(FoundationName);
		root.AddComponent<BuildingSaveData>();
		root.AddComponent<Building>().constructionID = -1;
		FoundationPit(root, s_DiggingTask);
		return root;
	}

	/// <summary>A dig task's step over the dig ground "Ground", with the HoleBounds marking the pit at the site's centre.</summary>
	static void FoundationPit(GameObject root, ConstructionTask task)
	{
		var step = TaskStep(root, task, 0.6f, 30);
		var ground = DigGround(step.transform, "Ground");
		ground.maxHoleDepth = 1f;
		ground.digOnlyInDesignatedPlaces = true;
		ground.heightToQuantityCoversion = 1f;

		var bounds = EarthPart(root.transform, "HoleBounds", Vector3.zero);
		EarthCollider<BoxCollider>(bounds, new Vector3(5f, 2f, 5f), true);
		bounds.AddComponent<HoleBounds>();
		var shape = EarthPart(bounds.transform, "Shape", Vector3.zero);
		shape.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "HoleShape", vertices = new[] { new Vector3(-2.6f, -1f, -2.6f), new Vector3(2.6f, 1f, 2.6f) } };
	}

	/// <summary>A dig ground as the code deforms it: a grid in local x/y, height in z, turned -90 degrees on x, just above the scene's ground.</summary>
	static BuildingGround DigGround(Transform parent, string name)
	{
		var go = EarthPart(parent, name, new Vector3(0f, 0.05f, 0f));
		go.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		go.layer = LayerMask.NameToLayer("Building");
		go.tag = "DiggingGround";
		go.AddComponent<MeshFilter>().sharedMesh = GridMesh(name, 10f, 1f);
		go.AddComponent<MeshRenderer>();
		var ground = go.AddComponent<BuildingGround>();
		ground.product = s_Dirt;
		ground.groundData = ScriptableObject.CreateInstance<GroundData>();
		ground.groundData.name = name + "Data";
		ground.groundData.isOverridable = true;
		return ground;
	}

	/// <summary>A square grid of (2 half / step + 1)^2 vertices in x/y at z 0, two triangles a cell.</summary>
	static Mesh GridMesh(string name, float half, float step)
	{
		int n = Mathf.Max(1, Mathf.RoundToInt(2f * half / step)) + 1;
		var verts = new Vector3[n * n];
		var tris = new int[(n - 1) * (n - 1) * 6];
		for (int y = 0, t = 0; y < n; y++)
			for (int x = 0; x < n; x++)
			{
				verts[y * n + x] = new Vector3(-half + x * step, -half + y * step, 0f);
				if (x == n - 1 || y == n - 1) continue;
				int i = y * n + x;
				tris[t++] = i; tris[t++] = i + n; tris[t++] = i + 1;
				tris[t++] = i + 1; tris[t++] = i + n; tris[t++] = i + n + 1;
			}
		return new Mesh { name = name, vertices = verts, triangles = tris };
	}
}
