// The assets of the map's sites, as the project's asset files would hold them: the districts, the
// PlotObjects ("ScriptableObjects/Plots/"), the construction tasks ("ConstructionTasks/Building/"),
// the bricks deliveries ("ConstructionTasks/Delivery/"), the building projects
// ("ScriptableObjects/BuildingProjects/"), the quest project
// ("ScriptableObjects/AdditionalQuests/"), the project list and the site prefab
// ("ConstructionPrefabs/SiteShed"). Later projects join here: their tasks, phases and a prefab.
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	const string PlotsPath = "ScriptableObjects/Plots/";
	const string TasksPath = "ConstructionTasks/Building/";
	const string DeliveryTasksPath = "ConstructionTasks/Delivery/";
	const string ProjectsPath = "ScriptableObjects/BuildingProjects/";
	const string QuestsPath = "ScriptableObjects/AdditionalQuests/";
	public const string SitePrefabName = "SiteShed";

	static District s_CityDistrict, s_HillsDistrict;
	static PlotObject s_RiversidePlot, s_HilltopPlot, s_DepotPlot, s_TowerPlot, s_YardPlot, s_HarbourPlot;
	static ConstructionTask s_WallsTask, s_FinishTask;
	static ConstructionDeliveryTask s_BricksTask, s_VanBricksTask;
	static BuildingProject s_ShedProject, s_GarageProject, s_DepotProject, s_TowerProject;
	static QuestProject s_YardQuest;
	static BuildingProjectsList s_SiteProjects;
	static GameObject s_SitePrefab;

	/// <summary>The lots' projects (GameController.buildingProjectsList and the projects panel's list).</summary>
	public static BuildingProjectsList SiteProjects()
	{
		RegisterGameAssets();
		return s_SiteProjects;
	}

	static void RegisterSiteAssets()
	{
		s_CityDistrict = MakeDistrict("City", 0, 1f);
		s_HillsDistrict = MakeDistrict("Hills", 1000, 1.5f);

		s_RiversidePlot = MakePlot("Riverside", "Riverside lot", 5000, "1200");
		s_HilltopPlot = MakePlot("Hilltop", "Hilltop lot", 30000, "4000");
		s_DepotPlot = MakePlot("Depot", "Depot yard", 0, "1500");
		s_TowerPlot = MakePlot("Tower", "Tower site", 0, "2500");
		s_YardPlot = MakePlot("Yard", "Builders' yard", 0, "800");
		s_HarbourPlot = MakePlot("Harbour", "Harbour quay", 0, "1000");

		s_SiteProjects = ScriptableObject.CreateInstance<BuildingProjectsList>();
		s_SiteProjects.name = "BuildingProjectsList";
	}

	/// <summary>The sites' tasks, projects and prefab, once the vehicles and the works they reuse are registered; the Shed and the Garage head the projects list.</summary>
	static void RegisterSiteProjects()
	{
		s_WallsTask = MakeTask<ConstructionTask>(TasksPath, "SiteWalls", "Raise the walls", "Set a pallet of bricks at each wall from the flatbed.", s_FlatbedObject.vehicleType);
		s_FinishTask = MakeTask<ConstructionTask>(TasksPath, "SiteFinish", "Clear the site", "Move every vehicle off the site.", null);
		// The bricks come from the Depot; how many, the project says (deliveryProducts). The Garage's need the dealer's van.
		s_BricksTask = SiteBricks("SiteBricks", null);
		s_VanBricksTask = SiteBricks("GarageBricks", s_VanObject.vehicleType);

		var pit = MakePhase("SitePit", "Foundation pit", 2000f, s_DiggingTask);
		var shedWalls = MakePhase("ShedWalls", "Bricks, walls and finish", 3000f, s_BricksTask, s_WallsTask, s_FinishTask);

		s_ShedProject = MakeProject<BuildingProject>(ProjectsPath, "Shed", "A small brick shed.", 0, pit, shedWalls);
		s_GarageProject = MakeProject<BuildingProject>(ProjectsPath, "Garage", "A garage on a dug foundation.", 0, MakePhase("GarageDig", "Foundation pit", 4000f, s_DiggingTask),
			MakePhase("GarageWalls", "Bricks, walls and finish", 3000f, s_VanBricksTask, s_WallsTask, s_FinishTask));
		s_DepotProject = MakeProject<BuildingProject>(ProjectsPath, "Depot", "The pit of a storage depot for the city.", 0, pit, MakePhase("SiteClear", "Clearing up", 1000f, s_FinishTask));
		s_TowerProject = MakeProject<BuildingProject>(ProjectsPath, "Tower", "A water tower.", 5, pit, shedWalls);
		foreach (var project in new[] { s_ShedProject, s_GarageProject, s_TowerProject })
			project.deliveryProducts.Add(new Mission.RequiredProducts { id = BricksName, prod = s_Bricks, amount = 3 });
		s_YardQuest = MakeProject<QuestProject>(QuestsPath, "YardCleanup", "Level the builders' yard and clear it in time.", 0, MakePhase("YardWork", "Yard works", 1000f, s_DiggingTask, s_FinishTask));
		s_SiteProjects.list.InsertRange(0, new[] { s_ShedProject, s_GarageProject });

		s_SitePrefab = null;
		Resources.Register("ConstructionPrefabs/" + SitePrefabName, Prefab(ref s_SitePrefab, BuildSitePrefab));
	}

	static ConstructionDeliveryTask SiteBricks(string assetName, VehicleType vehicle)
	{
		var task = MakeTask<ConstructionDeliveryTask>(DeliveryTasksPath, assetName, "Deliver the bricks", "Bring the bricks for the walls to the site.", vehicle);
		task.products = new[] { s_Bricks };
		task.productSource = s_DepotStore;
		return task;
	}

	static District MakeDistrict(string name, int minExp, float multiplier)
	{
		var district = ScriptableObject.CreateInstance<District>();
		district.name = name;
		district.minExp = minExp;
		district.multiplier = multiplier;
		return district;
	}

	static PlotObject MakePlot(string assetName, string parcelName, int price, string size)
	{
		var plot = ScriptableObject.CreateInstance<PlotObject>();
		plot.name = assetName;
		plot.parcelName = parcelName;
		plot.parcelDescription = parcelName + ".";
		plot.parcelSize = size;
		plot.plotIcon = "lot_standard";
		plot.parcelType = PlotObject.ParcelType.Standard;
		plot.inappType = Inapp.Type.COINS;
		plot.coinPrice = price;
		// The price field is private and serialized: the inspector sets it.
		typeof(PlotObject).GetField("_price", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(plot, (float)price);
		return Resources.Register(PlotsPath + assetName, plot);
	}

	static T MakeTask<T>(string path, string assetName, string taskName, string description, VehicleType vehicle) where T : ConstructionTask
	{
		var task = ScriptableObject.CreateInstance<T>();
		task.name = assetName;
		task.taskName = taskName;
		task.taskDescription = description;
		task.activePlotTypes = PlotObject.ParcelType.Standard;
		task.skippPrice = 500f;
		if (vehicle != null)
			task.requiredVehicleTypes.Add(new ConstructionTask.RequiredVehicleType { vehicleType = vehicle });
		return Resources.Register(path + assetName, task);
	}

	static ConstructionPhase MakePhase(string name, string description, float price, params ConstructionTask[] tasks)
	{
		var phase = ScriptableObject.CreateInstance<ConstructionPhase>();
		phase.name = name;
		((Object)phase).name = name;
		phase.description = description;
		phase.price = price;
		phase.tasks.AddRange(tasks);
		return phase;
	}

	static T MakeProject<T>(string path, string assetName, string description, int requiredExp, params ConstructionPhase[] phases) where T : BuildingProject
	{
		var project = ScriptableObject.CreateInstance<T>();
		project.name = assetName;
		project.projectName = project.missionName = assetName;
		project.shortDescription = project.longDescription = description;
		project.size = BuildingProject.ProjectSize.SMALL;
		project.parcelType = PlotObject.ParcelType.Standard;
		project.price = 8000;
		project.smallIcon = project.iconName = assetName;
		project.iconAtlasName = "Projects";
		project.prefabName = SitePrefabName;
		// No finished-building models yet: the site is simply cleared when done.
		project.spawnFinishedBuilding = false;
		project.isActive = true;
		project.requiredExp = requiredExp;
		project.orbitSettings = new CameraOrbitSettings();
		project.phases = phases;
		return Resources.Register(path + assetName, project);
	}

	/// <summary>A task's MonoTask object under a site prefab, named as the task.</summary>
	static GameObject TaskStep(GameObject root, ConstructionTask task, float minRequiredPercent, int exp)
	{
		var step = new GameObject(task.name);
		step.transform.SetParent(root.transform, false);
		var mono = step.AddComponent<MonoTask>();
		mono.scriptableObject = task;
		mono.minRequiredPercent = minRequiredPercent;
		mono.exp = exp;
		return step;
	}

	/// <summary>
	/// The site every small project builds: Building (constructionID -1, so Awake numbers it) with
	/// its save data and a step per task, built as the Foundation's pit, the SmallHouse's delivery
	/// area and brick walls are; the last, SiteFinish/Task, clears the site.
	/// </summary>
	static GameObject BuildSitePrefab()
	{
		var root = new GameObject(SitePrefabName);
		root.AddComponent<BuildingSaveData>();
		root.AddComponent<Building>().constructionID = -1;
		FoundationPit(root, s_DiggingTask);
		DeliveryArea(root, s_BricksTask);
		DeliveryArea(root, s_VanBricksTask);
		BrickWalls(root, s_WallsTask);
		// The finish waits until no vehicle is left in its trigger.
		var work = new GameObject("Task");
		work.transform.SetParent(TaskStep(root, s_FinishTask, 0.9f, 0).transform, false);
		var area = work.AddComponent<BoxCollider>();
		area.isTrigger = true;
		area.size = new Vector3(30f, 10f, 30f);
		work.AddComponent<FinishConstruction>();
		return root;
	}
}
