// The concrete works' assets, as the project's asset files would hold them: the product Concrete,
// the ConcreteMixer and the CementPomp ("Vehicles/NAME" and their prefabs), the tasks Concrete and
// Pillars, the project "Slab" in the lots' list and its site prefab ("ConstructionPrefabs/Slab":
// a slab ConcreteGround and a PillarsGround, each with its "ConcreteFoundation" trigger).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	public const string ConcreteName = "Concrete";
	public const string MixerName = "ConcreteMixer";
	public const string PompName = "CementPomp";
	public const string SlabPrefabName = "Slab";

	static Product s_Concrete;
	static VehicleObject s_MixerObject, s_PompObject;
	static ConstructionTask s_ConcreteTask, s_PillarsTask;
	static BuildingProject s_SlabProject;
	static GameObject s_MixerPrefab, s_PompPrefab, s_SlabPrefab;

	static void RegisterConcreteAssets()
	{
		s_Concrete = ScriptableObject.CreateInstance<Product>();
		s_Concrete.name = s_Concrete.productName = ConcreteName;
		s_Concrete.productDesc = "Ready-mixed concrete, poured from a mixer.";
		s_Concrete.productIcon = s_Concrete.iconName = ConcreteName;
		s_Concrete.iconAtlasName = "Products";
		s_Concrete.inappType = Inapp.Type.COINS;
		s_Concrete.coinPrice = 2;
		s_Concrete.storeSellUnit = 1;
		s_Concrete.unit = "l";
		s_Concrete.productWeightPerUnit = 1f;
		Resources.Register(ProductsPath + ConcreteName, s_Concrete);

		s_MixerObject = MakeVehicleObject(MixerName, "Concrete mixer", "A truck that carries concrete from the plant and pours it.", "Concrete Mixer", 25000);
		s_PompObject = MakeVehicleObject(PompName, "Concrete pump", "A pump whose boom pours a connected mixer's concrete.", "Concrete pump", 30000);
		s_MixerPrefab = s_PompPrefab = null;
		Resources.Register(VehiclePrefabsPath + MixerName, Prefab(ref s_MixerPrefab, BuildConcreteMixer));
		Resources.Register(VehiclePrefabsPath + PompName, Prefab(ref s_PompPrefab, BuildCementPomp));

		s_ConcreteTask = MakeTask<ConstructionTask>(TasksPath, "Concrete", "Pour the slab", "Bring concrete from the plant and pour the slab.", s_MixerObject.vehicleType);
		s_PillarsTask = MakeTask<ConstructionTask>(TasksPath, "Pillars", "Pour the pillars", "Connect the pump to the mixer and fill each pillar.", s_PompObject.vehicleType);
		s_SlabProject = MakeProject<BuildingProject>(ProjectsPath, SlabPrefabName, "A concrete slab on pillars.", 0,
			MakePhase("SlabConcrete", "Slab", 3000f, s_ConcreteTask),
			MakePhase("SlabPillars", "Pillars", 2000f, s_PillarsTask));
		s_SlabProject.prefabName = SlabPrefabName;
		s_SiteProjects.list.Add(s_SlabProject);
		s_SlabPrefab = null;
		Resources.Register("ConstructionPrefabs/" + SlabPrefabName, Prefab(ref s_SlabPrefab, BuildSlabPrefab));
	}

	static GameObject Child(Transform parent, string name, Vector3 position)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		return go;
	}

	/// <summary>
	/// The mixer: cargo of Concrete (600 of 1000 usable), its centre-of-mass markers, the unloading
	/// particles, the drum's concrete stream (Concrete), the projector, and the chute
	/// Chute/MixerOut ("CementMixerOut" trigger) holding the Dropper (CementDropper aiming at the
	/// "Building" layer).
	/// </summary>
	static GameObject BuildConcreteMixer()
	{
		var mixer = BuildVehicle<ConcreteMixer>(MixerName, s_MixerObject, Vehicle.VehicleType.None, out GameObject root);
		mixer.availableProducts = new List<Product> { s_Concrete };
		mixer.maxCargo = 1000f;
		mixer.maxFillRatio = 0.6f;
		mixer.maxCargoWeight = 5000f;
		mixer.maxUnloadingSpeed = 200f;
		mixer.CoM = Child(root.transform, "CoM", new Vector3(0f, 0.8f, 0f)).transform;
		mixer.CoMWithFullCargo = Child(root.transform, "CoMFull", new Vector3(0f, 1.2f, -0.5f)).transform;
		mixer.unloadingParticleSystem = Child(root.transform, "Particles", new Vector3(0f, 1.5f, -4f)).AddComponent<ParticleSystem>();
		var stream = Child(root.transform, "Concrete", new Vector3(0f, 1.5f, -3f));
		stream.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "ConcreteStream" };
		mixer.concreteMesh = stream.AddComponent<MeshRenderer>();
		mixer.concreteMesh.material = new Material(new Shader { name = "WetConcrete" }) { name = "WetConcrete" };
		mixer.cementOffsetPerChute = new[] { 0f, 0.5f };
		mixer.cementExpansionSpeed = 1f;
		mixer.projector = Child(root.transform, "Projector", new Vector3(0f, 3f, -4f));
		mixer.projector.SetActive(false);

		var chute = Child(root.transform, "Chute", new Vector3(0f, 1.5f, -2.5f));
		chute.AddComponent<ChuteControl>();
		var mixerOut = Child(chute.transform, "MixerOut", new Vector3(0f, 0f, -1.5f));
		mixerOut.tag = "CementMixerOut";
		var outTrigger = mixerOut.AddComponent<BoxCollider>();
		outTrigger.isTrigger = true;
		var dropperObject = Child(mixerOut.transform, "Dropper", Vector3.zero);
		dropperObject.AddComponent<BoxCollider>().isTrigger = true;
		var dropper = dropperObject.AddComponent<CementDropper>();
		dropper.targetLayer = 1 << LayerMask.NameToLayer("Building");
		mixer.dropper = dropper;
		mixer.defaultDropperParent = mixerOut.transform;
		return root;
	}

	/// <summary>The pump: its boom (Boom, the first section the turret reads) with BoomEnd, and the Activator trigger that links a mixer's chute.</summary>
	static GameObject BuildCementPomp()
	{
		var pomp = BuildVehicle<CementPomp>(PompName, s_PompObject, Vehicle.VehicleType.None, out GameObject root);
		pomp.drivingCam = pomp.workingCam = pomp.cameraPoints[0];
		var boom = Child(root.transform, "Boom", new Vector3(0f, 3f, 0f));
		pomp.boom1 = boom.transform;
		var boomEnd = Child(boom.transform, "BoomEnd", new Vector3(0f, 2f, 8f));
		var activatorObject = Child(root.transform, "Activator", new Vector3(0f, 1f, -3f));
		activatorObject.AddComponent<BoxCollider>().isTrigger = true;
		activatorObject.AddComponent<CementPompActivator>().targetToDir = boomEnd;
		// Its front and back legs, two animation layers each ("LegsFrontX", "LegsFrontY").
		pomp.animationsList = new[] { PompLegs("LegsFront"), PompLegs("LegsBack") };
		return root;
	}

	static CementPomp.AnimationParams PompLegs(string name)
	{
		return new CementPomp.AnimationParams { animationName = name, phases = new[] { new CementPomp.AnimationPhase { animationLayer = 0 }, new CementPomp.AnimationPhase { animationLayer = 1 } } };
	}

	/// <summary>
	/// The slab site: Building (constructionID -1) with its save data; Concrete/SlabGround (an 8 x 8 m
	/// grid turned to lie flat, with its MeshCollider, the Frame and FinalMesh) and
	/// Concrete/Foundation, the "ConcreteFoundation" trigger; Pillars/PillarsGround (four 1 m
	/// pillar tops, a box per pillar under Colliders and the groups they make, Frames, Finished)
	/// and Pillars/Foundation.
	/// </summary>
	static GameObject BuildSlabPrefab()
	{
		int layer = LayerMask.NameToLayer("Building");
		var root = new GameObject(SlabPrefabName);
		root.AddComponent<BuildingSaveData>();
		root.AddComponent<Building>().constructionID = -1;

		var slab = SlabStep(root, s_ConcreteTask, 0.5f, 30);
		var slabGround = SlabGround(slab.transform, "SlabGround", ConcreteGridMesh(9, 1f), layer);
		slabGround.AddComponent<MeshCollider>().sharedMesh = slabGround.GetComponent<MeshFilter>().sharedMesh;
		var concrete = slabGround.AddComponent<ConcreteGround>();
		concrete.allVertsAvailable = true;
		concrete.maxHeapHeight = 0.2f;
		concrete.product = s_Concrete;
		concrete.frame = Child(slab.transform, "Frame", Vector3.zero);
		concrete.finalMesh = Child(slab.transform, "FinalMesh", Vector3.zero);

		var pillars = SlabStep(root, s_PillarsTask, 1f, 30);
		var pillarsObject = SlabGround(pillars.transform, "PillarsGround", PillarsMesh(), layer);
		pillarsObject.transform.localPosition = new Vector3(0f, 0.1f, 0f);
		var ground = pillarsObject.AddComponent<PillarsGround>();
		ground.product = s_Concrete;
		ground.spaceBetweenVerts = 1f;
		ground.frames = Child(pillars.transform, "Frames", Vector3.zero);
		ground.finishedObject = Child(pillars.transform, "Finished", Vector3.zero);
		ground.collidersContainer = Child(pillarsObject.transform, "Colliders", Vector3.zero).transform;
		var groups = new List<PillarsGround.Group>();
		ground.hitColliders = new BoxCollider[s_PillarCentres.Length];
		for (int i = 0; i < s_PillarCentres.Length; i++)
		{
			var box = Child(ground.collidersContainer, "Pillar" + (i + 1), s_PillarCentres[i]);
			box.layer = layer;
			ground.hitColliders[i] = box.AddComponent<BoxCollider>();
			ground.hitColliders[i].size = new Vector3(1f, 1f, 0.1f);
			groups.Add(new PillarsGround.Group { groupID = i, collider = ground.hitColliders[i], vertsList = new List<ushort> { (ushort)(4 * i), (ushort)(4 * i + 1), (ushort)(4 * i + 2), (ushort)(4 * i + 3) } });
		}
		// The groups are a private serialized list: the inspector holds them.
		typeof(PillarsGround).GetField("groups", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ground, groups);
		return root;
	}

	/// <summary>Pillar centres in the pillars' mesh plane (x, y; the grid lies turned -90 on x, so y is world -z).</summary>
	static readonly Vector3[] s_PillarCentres = { new Vector3(-3f, -3f, 0f), new Vector3(3f, -3f, 0f), new Vector3(-3f, 3f, 0f), new Vector3(3f, 3f, 0f) };

	/// <summary>A task's MonoTask (named as the task) with its "ConcreteFoundation" trigger (Foundation).</summary>
	static GameObject SlabStep(GameObject root, ConstructionTask task, float minPercent, int exp)
	{
		var step = TaskStep(root, task, minPercent, exp);
		var foundation = Child(step.transform, "Foundation", new Vector3(0f, 1f, 0f));
		foundation.tag = "ConcreteFoundation";
		var trigger = foundation.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.size = new Vector3(10f, 4f, 10f);
		return step;
	}

	/// <summary>A ground object: its mesh lying flat (local x/y the surface, z the height, turned -90 on x) just above the scene's ground.</summary>
	static GameObject SlabGround(Transform parent, string name, Mesh mesh, int layer)
	{
		var go = Child(parent, name, new Vector3(0f, 0.05f, 0f));
		go.transform.localRotation = Quaternion.Euler(-90f, 0f, 0f);
		go.layer = layer;
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>().material = new Material(new Shader { name = "Standard" }) { name = "Concrete" };
		return go;
	}

	/// <summary>An n x n grid of vertices, spacing apart, centred on the origin in x/y with z 0.</summary>
	static Mesh ConcreteGridMesh(int n, float spacing)
	{
		var verts = new Vector3[n * n];
		var tris = new List<int>();
		float half = (n - 1) * spacing / 2f;
		for (int y = 0; y < n; y++)
			for (int x = 0; x < n; x++)
			{
				verts[y * n + x] = new Vector3(x * spacing - half, y * spacing - half, 0f);
				if (x < n - 1 && y < n - 1)
					tris.AddRange(new[] { y * n + x, (y + 1) * n + x, y * n + x + 1, y * n + x + 1, (y + 1) * n + x, (y + 1) * n + x + 1 });
			}
		var mesh = new Mesh { name = "SlabGrid" };
		mesh.vertices = verts;
		mesh.triangles = tris.ToArray();
		mesh.RecalculateBounds();
		return mesh;
	}

	/// <summary>Four separate 1 m quads (four vertices, two triangles each) at the pillar centres.</summary>
	static Mesh PillarsMesh()
	{
		var verts = new List<Vector3>();
		var tris = new List<int>();
		foreach (var c in s_PillarCentres)
		{
			int i = verts.Count;
			verts.AddRange(new[] { c + new Vector3(-0.5f, -0.5f, 0f), c + new Vector3(0.5f, -0.5f, 0f), c + new Vector3(-0.5f, 0.5f, 0f), c + new Vector3(0.5f, 0.5f, 0f) });
			tris.AddRange(new[] { i, i + 2, i + 1, i + 1, i + 2, i + 3 });
		}
		var mesh = new Mesh { name = "Pillars" };
		mesh.vertices = verts.ToArray();
		mesh.triangles = tris.ToArray();
		mesh.RecalculateBounds();
		return mesh;
	}
}
