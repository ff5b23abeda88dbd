// The game scene's map sites: the road graph the GPS and the traffic read, the map's centre, and the
// areas (lots, contracts, quests), each with its district, spawn points and map icon. New sites join
// BuildSites; their assets live in SitesAssets.cs.
using UnityEngine;

public static partial class Scenes
{
	static void BuildSites()
	{
		// Two-way roads, as a real map's: two chains of nodes from N1, each node joined to the one
		// before it. The east chain runs N1-N2-N3-N4 and on through the gates of Riverside, the Depot,
		// the Tower and Terraces; the west chain through the base's WestGate and the gates of the
		// Yard, the Harbour and Hilltop. The base and each site lie nearest their own node.
		// TrafficScene adds N5.
		var roads = new GameObject("Roads");
		roads.AddComponent<MGRoadManager>();
		roads.AddComponent<AiControlManager>();
		MGNode previous = null;
		MGNode Next(string name, float x, float z)
		{
			var node = new GameObject(name).AddComponent<MGNode>();
			node.transform.SetParent(roads.transform, false);
			node.transform.position = s_BasePosition + new Vector3(x, 0f, z);
			if (previous != null)
			{
				previous.connectedNodes.Add(node);
				node.connectedNodes.Add(previous);
			}
			return previous = node;
		}
		var n1 = Next("N1", 0f, 25f);
		Next("N2", 0f, 95f);
		Next("N3", 100f, 95f);
		Next("N4", 100f, 155f);
		Next("RiversideGate", 130f, 150f);
		Next("DepotGate", 150f, 70f);
		Next("TowerGate", 175f, -40f);
		Next("TerracesGate", -130f, -95f);
		previous = n1;
		Next("WestGate", -40f, 30f);
		Next("YardGate", -95f, 85f);
		Next("HarbourGate", -120f, 140f);
		Next("HilltopGate", -30f, 165f);

		// The old map's origin (UIMapOld).
		new GameObject("CenterOfTheMap").transform.position = s_BasePosition + new Vector3(0f, 0f, 100f);

		var plots = new GameObject("Plots").transform;
		Area<Plot>(plots, "Riverside", new Vector3(125f, 0f, 170f), s_RiversidePlot, s_CityDistrict, MapIconPoint.MapIconType.PLOT).spawnBuildingInStart = false;
		Area<Plot>(plots, "Hilltop", new Vector3(-40f, 0f, 150f), s_HilltopPlot, s_HillsDistrict, MapIconPoint.MapIconType.PLOT).spawnBuildingInStart = false;

		var sites = new GameObject("Sites").transform;
		Area<SpecialBuilding>(sites, "Depot", new Vector3(130f, 0f, 60f), s_DepotPlot, s_CityDistrict, MapIconPoint.MapIconType.CONTRACT).project = s_DepotProject;
		Area<SpecialBuilding>(sites, "Tower", new Vector3(160f, 0f, -60f), s_TowerPlot, s_CityDistrict, MapIconPoint.MapIconType.CONTRACT).project = s_TowerProject;

		var quests = new GameObject("Quests").transform;
		Area<QuestArea>(quests, "Yard", new Vector3(-90f, 0f, 60f), s_YardPlot, s_CityDistrict, MapIconPoint.MapIconType.OTHER).currentProject = s_YardQuest;
		Area<QuestArea>(quests, "Harbour", new Vector3(-140f, 0f, 160f), s_HarbourPlot, s_HillsDistrict, MapIconPoint.MapIconType.OTHER).currentProject = s_YardQuest;
	}

	/// <summary>A site: its trigger, district, Standard terrain, a vehicle spawn point and IconContainer/NewMapIcon.</summary>
	static T Area<T>(Transform parent, string name, Vector3 offset, PlotObject plotObject, District district, MapIconPoint.MapIconType iconType) where T : OnMapArea
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.position = s_BasePosition + offset;
		var trigger = go.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.size = new Vector3(30f, 10f, 30f);
		var area = go.AddComponent<T>();
		area.plotObj = plotObject;
		area.district = district;
		area.terrainType = PlotObject.ParcelType.Standard;
		area.vsp = go.AddComponent<VehicleSpawnpoints>();
		area.vsp.vehiclesSpawnPoints = new[] { Point(go.transform, "VehicleSpawnPoint1", new Vector3(-20f, 1f, 0f), new Vector3(3f, 2f, 5f)) };

		var point = MapIcon(go.transform, iconType);
		point.plot = area as Plot;
		point.specialBuilding = area as SpecialBuilding;
		if (area is QuestArea)
			point.other = go.transform;
		return area;
	}

	/// <summary>An area's map marker, IconContainer/NewMapIcon, with the renderers MapIconPoint reads.</summary>
	static MapIconPoint MapIcon(Transform area, MapIconPoint.MapIconType type)
	{
		var container = new GameObject("IconContainer");
		container.transform.SetParent(area, false);
		var icon = new GameObject("NewMapIcon");
		icon.transform.SetParent(container.transform, false);
		icon.AddComponent<Animator>();
		var point = icon.AddComponent<MapIconPoint>();
		point.type = type;
		point.rotator = new GameObject("Rotator").transform;
		point.rotator.SetParent(icon.transform, false);
		point.icon = IconMesh(point.rotator, "Icon").GetComponent<MeshRenderer>();
		point.currentTarget = IconMesh(point.rotator, "CurrentTarget");
		point.curretnTask = IconMesh(point.rotator, "CurrentTask");
		return point;
	}

	static GameObject IconMesh(Transform parent, string name)
	{
		var mesh = new GameObject(name);
		mesh.transform.SetParent(parent, false);
		mesh.AddComponent<MeshFilter>();
		mesh.AddComponent<MeshRenderer>();
		return mesh;
	}
}
