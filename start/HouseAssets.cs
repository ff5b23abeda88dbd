// The small house's assets, as the project's asset files would hold them: its tasks (the materials
// delivery, wooden walls, brick walls, roof), phases, the project "SmallHouse" in the lots' project
// list, its site prefab ("ConstructionPrefabs/SmallHouse"), and the Flatbed that carries bricks
// and roof tiles to the ghosts ("Vehicles/Flatbed", its prefab beside the Pickup's).
using UnityEngine;

public static partial class Scenes
{
	public const string FlatbedName = "Flatbed";
	public const string HousePrefabName = "SmallHouse";

	static ConstructionDeliveryTask s_HouseMaterialsTask;
	static ConstructionTask s_WoodenWallsTask, s_BrickWallsTask, s_RoofTask;
	static BuildingProject s_HouseProject;
	static VehicleObject s_FlatbedObject;
	static GameObject s_HousePrefab, s_FlatbedPrefab;
	static Shader s_CutoutShader;

	static void RegisterHouseAssets()
	{
		s_FlatbedObject = MakeVehicleObject(FlatbedName, "Flatbed", "A flatbed truck with a crane that sets pallets on a site.", "Flatbed", 20000);
		s_FlatbedPrefab = null;
		Resources.Register(VehiclePrefabsPath + FlatbedName, Prefab(ref s_FlatbedPrefab, BuildFlatbed));

		s_HouseMaterialsTask = MakeTask<ConstructionDeliveryTask>(DeliveryTasksPath, "DeliverMaterials", "Deliver materials", "Bring the bricks, roof tiles and planks to the site.", null);
		s_HouseMaterialsTask.products = new[] { s_Bricks, s_RoofTiles, s_Planks };
		s_WoodenWallsTask = MakeTask<ConstructionTask>(TasksPath, "WoodenWalls", "Wooden walls", "Put up the wooden frame from the delivered planks.", null);
		s_BrickWallsTask = MakeTask<ConstructionTask>(TasksPath, "BuildWalls", "Build walls", "Set a pallet of bricks at each wall from the flatbed.", s_FlatbedObject.vehicleType);
		s_RoofTask = MakeTask<ConstructionTask>(TasksPath, "Roof", "Roof", "Set the roof tiles on the roof from the flatbed.", s_FlatbedObject.vehicleType);

		s_HouseProject = MakeProject<BuildingProject>(ProjectsPath, HousePrefabName, "A small brick house with a tiled roof.", 0,
			MakePhase("Materials", "Materials", 1000f, s_HouseMaterialsTask),
			MakePhase("Walls", "Walls", 2000f, s_WoodenWallsTask, s_BrickWallsTask),
			MakePhase("Roof", "Roof", 1500f, s_RoofTask));
		s_HouseProject.prefabName = HousePrefabName;
		s_HouseProject.deliveryProducts.Add(new Mission.RequiredProducts { id = BricksName, prod = s_Bricks, amount = 2 });
		s_HouseProject.deliveryProducts.Add(new Mission.RequiredProducts { id = RoofTilesName, prod = s_RoofTiles, amount = 1 });
		s_HouseProject.deliveryProducts.Add(new Mission.RequiredProducts { id = PlanksName, prod = s_Planks, amount = 2 });
		s_SiteProjects.list.Add(s_HouseProject);

		s_CutoutShader = new Shader { name = "Cutout" };
		s_HousePrefab = null;
		Resources.Register("ConstructionPrefabs/" + HousePrefabName, Prefab(ref s_HousePrefab, BuildHousePrefab));
	}

	/// <summary>A Flatbed as its prefab holds it: the vehicle, its panels' Animator and the bed's CargoContainer (Cargo).</summary>
	static GameObject BuildFlatbed()
	{
		var flatbed = BuildVehicle<Flatbed>(FlatbedName, s_FlatbedObject, Vehicle.VehicleType.None, out GameObject root);
		flatbed.isTransportVehicle = true;
		flatbed.panelsAnimator = root.AddComponent<Animator>();
		var bed = new GameObject("Cargo");
		bed.transform.SetParent(root.transform, false);
		bed.transform.localPosition = new Vector3(0f, 1.5f, -1f);
		var trigger = bed.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.size = new Vector3(2.2f, 2f, 4.2f);
		var cargo = bed.AddComponent<CargoContainer>();
		cargo.cargoTrigger = trigger;
		cargo.jointsContainer = bed;
		cargo.vehicle = flatbed;
		cargo.productsMask = 1 << LayerMask.NameToLayer("Product");
		cargo.packingOrigin = Point(bed.transform, "PackingOrigin", new Vector3(-1f, -0.5f, -2f), Vector3.one);
		cargo.packingSpace = new Vector2(2f, 4f);
		flatbed.cargoContainer = cargo;
		return root;
	}

	/// <summary>
	/// The small house's site: Building (constructionID -1) with its save data, and per task a
	/// MonoTask over its work: DeliverMaterials/DeliveryArea, WoodenWalls/Frame (its FramePart, set on
	/// FrameTarget by the crane), BuildWalls/Walls
	/// (a ghost at each wall) and Roof/Roof (one ghost).
	/// </summary>
	static GameObject BuildHousePrefab()
	{
		var root = new GameObject(HousePrefabName);
		root.AddComponent<BuildingSaveData>();
		root.AddComponent<Building>().constructionID = -1;

		DeliveryArea(root, s_HouseMaterialsTask);

		var frame = HouseStep(root, s_WoodenWallsTask, "Frame", 20);
		var start = frame.AddComponent<BoxCollider>();
		start.isTrigger = true;
		start.size = new Vector3(12f, 6f, 12f);
		var end = frame.AddComponent<BoxCollider>();
		end.isTrigger = true;
		end.size = new Vector3(16f, 6f, 16f);
		var wooden = frame.AddComponent<BuildingWoodenWalls>();
		wooden.startTrigger = start;
		wooden.endTrigger = new[] { end };
		wooden.requiredProducts = new[] { new BuildingWoodenWalls.RequiredProducts { product = s_Planks, amount = 2 } };
		var frameMesh = WallMesh("Frame", 8);
		wooden.targets.Add(WallTarget(frame.transform, "FrameTarget", Vector3.zero, frameMesh));
		WallPart(frame.transform, "FramePart", new Vector3(-8f, 0f, 6f), frameMesh, 0);
		wooden.snappableObjects = frame.GetComponentsInChildren<SnappableObject>(true);
		wooden.finishedObject = HouseMesh(frame.transform, "FinishedFrame", Vector3.zero);
		wooden.finishedObject.SetActive(false);

		BrickWalls(root, s_BrickWallsTask);

		var roofObject = HouseStep(root, s_RoofTask, "Roof", 30);
		var roof = roofObject.AddComponent<RoofBuilding>();
		roof.requiredProducts = new[] { new RoofBuilding.RequiredProducts { product = s_RoofTiles, amount = 1 } };
		roof.completeRoof = new[] { HouseMesh(roofObject.transform, "CompleteRoof", new Vector3(0f, 4f, 0f)) };
		HouseGhost(roofObject.transform, "Ghost", new Vector3(0f, 4f, 0f));
		return root;
	}

	/// <summary>A delivery task's step: DeliveryArea, the 8 x 2 x 6 m trigger 10 m east of the site's centre.</summary>
	static void DeliveryArea(GameObject root, ConstructionTask task)
	{
		var delivery = HouseStep(root, task, "DeliveryArea", 10);
		delivery.transform.localPosition = new Vector3(10f, 0f, 0f);
		var area = delivery.AddComponent<BoxCollider>();
		area.isTrigger = true;
		area.center = new Vector3(0f, 1f, 0f);
		area.size = new Vector3(8f, 2f, 6f);
		delivery.AddComponent<ProductDeliveryTask>();
	}

	/// <summary>A brick walls task's step: Walls (two walls rising as 2 Bricks come, a ghost 6 m in front of each).</summary>
	static void BrickWalls(GameObject root, ConstructionTask task)
	{
		var wallsObject = HouseStep(root, task, "Walls", 30);
		var walls = wallsObject.AddComponent<BuildingBrickWalls>();
		walls.bricksSO = s_Bricks;
		walls.requiredBricksAmount = 2f;
		walls.singleMat = false;
		walls.bricksMaterial = new Material(s_CutoutShader) { name = "Bricks" };
		walls.lintelMaterial = new Material(s_CutoutShader) { name = "Lintel" };
		walls.walls = new[] { HouseWall(wallsObject.transform, "Wall1", new Vector3(-4f, 0f, 0f)), HouseWall(wallsObject.transform, "Wall2", new Vector3(4f, 0f, 0f)) };
		walls.completeWalls = HouseMesh(wallsObject.transform, "CompleteWalls", Vector3.zero);
		walls.completeWalls.SetActive(false);
		HouseGhost(wallsObject.transform, "Ghost1", new Vector3(-4f, 0f, -6f));
		HouseGhost(wallsObject.transform, "Ghost2", new Vector3(4f, 0f, -6f));
	}

	/// <summary>A task's MonoTask object under the site (named as the task) and its work object.</summary>
	static GameObject HouseStep(GameObject root, ConstructionTask task, string workName, int exp)
	{
		var step = TaskStep(root, task, 1f, exp);
		var work = new GameObject(workName);
		work.transform.SetParent(step.transform, false);
		return work;
	}

	static GameObject HouseMesh(Transform parent, string name, Vector3 position)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
		go.AddComponent<MeshRenderer>();
		return go;
	}

	/// <summary>A wall with its own cutout material (BuildingBrickWalls raises it by its "_Cutoff").</summary>
	static GameObject HouseWall(Transform parent, string name, Vector3 position)
	{
		var wall = HouseMesh(parent, name, position);
		wall.GetComponent<MeshRenderer>().material = new Material(s_CutoutShader) { name = "Bricks" };
		return wall;
	}

	/// <summary>Where a carried product is set down: BuildingBricksTrigger shows the product's ghost model here.</summary>
	static void HouseGhost(Transform parent, string name, Vector3 position)
	{
		var ghost = new GameObject(name);
		ghost.transform.SetParent(parent, false);
		ghost.transform.localPosition = position;
		ghost.AddComponent<BuildingBricksTrigger>();
	}
}
