// The assets of the map's sites, as the project's asset files would hold them: the districts, the
// PlotObjects ("ScriptableObjects/Plots/"), the construction tasks ("ConstructionTasks/Building/"),
// the Shed's bricks delivery ("ConstructionTasks/Delivery/"), the building projects
// ("ScriptableObjects/BuildingProjects/"), the quest project
// ("ScriptableObjects/AdditionalQuests/"), the project list and the site prefab
// ("ConstructionPrefabs/SiteShed"). Later projects join here: their tasks, phases and a prefab.
using System.Collections.Generic;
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
	static ConstructionTask s_MarkOutTask, s_DigTask, s_WallsTask, s_FinishTask;
	static ConstructionDeliveryTask s_BricksTask;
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

		// Excavators are a type the player does not own yet.
		var excavator = ScriptableObject.CreateInstance<VehicleType>();
		excavator.name = excavator.categoryName = "Excavator";
		excavator.iconAtlasName = "Vehicles";
		excavator.iconName = "Excavator";

		s_MarkOutTask = MakeTask<ConstructionTask>(TasksPath, "SiteMarkOut", "Mark out the site", "Bring a vehicle to the site and mark out the ground.", s_PickupObject.vehicleType);
		s_DigTask = MakeTask<ConstructionTask>(TasksPath, "SiteDig", "Dig the foundation", "Dig the foundation pit.", excavator);
		s_WallsTask = MakeTask<ConstructionTask>(TasksPath, "SiteWalls", "Raise the walls", "Put up the walls.", null);
		s_FinishTask = MakeTask<ConstructionTask>(TasksPath, "SiteFinish", "Clear the site", "Move every vehicle off the site.", null);
		// The Shed's bricks come from the Depot; how many, the project says (deliveryProducts).
		s_BricksTask = MakeTask<ConstructionDeliveryTask>(DeliveryTasksPath, "SiteBricks", "Deliver the bricks", "Bring the bricks for the walls to the site.", null);
		s_BricksTask.products = new[] { s_Bricks };
		s_BricksTask.productSource = s_DepotStore;

		var ground = MakePhase("ShedGround", "Ground works", 2000f, s_MarkOutTask);
		var frame = MakePhase("SiteFrame", "Walls and finish", 3000f, s_WallsTask, s_FinishTask);
		var dig = MakePhase("GarageDig", "Foundation pit", 4000f, s_DigTask);
		var shedWalls = MakePhase("ShedWalls", "Bricks, walls and finish", 3000f, s_BricksTask, s_WallsTask, s_FinishTask);

		s_ShedProject = MakeProject<BuildingProject>(ProjectsPath, "Shed", "A small brick shed.", 0, ground, shedWalls);
		s_ShedProject.deliveryProducts.Add(new Mission.RequiredProducts { id = BricksName, prod = s_Bricks, amount = 3 });
		s_GarageProject = MakeProject<BuildingProject>(ProjectsPath, "Garage", "A garage on a dug foundation.", 0, dig, frame);
		s_DepotProject = MakeProject<BuildingProject>(ProjectsPath, "Depot", "A storage depot for the city.", 0, ground, frame);
		s_TowerProject = MakeProject<BuildingProject>(ProjectsPath, "Tower", "A water tower.", 5, ground, frame);
		s_YardQuest = MakeProject<QuestProject>(QuestsPath, "YardCleanup", "Tidy the builders' yard in time.", 0, MakePhase("YardWork", "Yard works", 1000f, s_MarkOutTask, s_FinishTask));

		s_SiteProjects = ScriptableObject.CreateInstance<BuildingProjectsList>();
		s_SiteProjects.name = "BuildingProjectsList";
		s_SiteProjects.list.AddRange(new[] { s_ShedProject, s_GarageProject });

		s_SitePrefab = null;
		Resources.Register("ConstructionPrefabs/" + SitePrefabName, Prefab(ref s_SitePrefab, BuildSitePrefab));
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
	/// its save data, and per task a MonoTask holding a plain BuildingTask; the bricks task holds the
	/// ProductDeliveryTask with its drop zone, the last clears the site.
	/// </summary>
	static GameObject BuildSitePrefab()
	{
		var root = new GameObject(SitePrefabName);
		root.AddComponent<BuildingSaveData>();
		root.AddComponent<Building>().constructionID = -1;
		foreach (var task in new[] { s_MarkOutTask, s_DigTask, s_BricksTask, s_WallsTask, s_FinishTask })
		{
			var step = TaskStep(root, task, 0.9f, 0);
			var mono = step.GetComponent<MonoTask>();
			var work = new GameObject("Task");
			work.transform.SetParent(step.transform, false);
			if (task == s_FinishTask)
			{
				// The finish waits until no vehicle is left in its trigger.
				var area = work.AddComponent<BoxCollider>();
				area.isTrigger = true;
				area.size = new Vector3(30f, 10f, 30f);
				mono.task = work.AddComponent<FinishConstruction>();
			}
			else if (task == s_BricksTask)
			{
				work.transform.localPosition = new Vector3(12f, 0f, 0f);
				work.AddComponent<BoxCollider>().size = new Vector3(8f, 2f, 6f);
				mono.task = work.AddComponent<ProductDeliveryTask>();
			}
			else
				mono.task = work.AddComponent<BuildingTask>();
		}
		return root;
	}
}
