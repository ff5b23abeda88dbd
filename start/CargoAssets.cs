// The cargo machines' assets, as their asset files would hold them: the products Pallet (1x1) and
// Crate (2x2), the SemiTractor with its TruckConnector and the FlatTrailer with its Conector
// ("Vehicles/NAME", the prefabs beside the Pickup's), and the Forklift's ForkTrigger.
using UnityEngine;

public static partial class Scenes
{
	public const string PalletName = "Pallet";
	public const string CrateName = "Crate";
	public const string SemiTractorName = "SemiTractor";
	public const string FlatTrailerName = "FlatTrailer";

	static Product s_Pallet, s_Crate;
	static VehicleObject s_SemiTractorObject, s_FlatTrailerObject;
	static GameObject s_PalletPrefab, s_CratePrefab, s_SemiTractorPrefab, s_FlatTrailerPrefab;

	static void RegisterCargoAssets()
	{
		s_PalletPrefab = s_CratePrefab = s_SemiTractorPrefab = s_FlatTrailerPrefab = null;
		s_Pallet = MakeProduct(PalletName, "Pallet", "A loaded pallet.", 50, 10, new Vector3(1f, 0.5f, 1f), ref s_PalletPrefab);
		s_Crate = MakeProduct(CrateName, "Crate", "A big wooden crate.", 120, 10, new Vector3(2f, 1.5f, 2f), ref s_CratePrefab);

		s_SemiTractorObject = MakeVehicleObject(SemiTractorName, "Semi tractor", "A tractor unit that pulls trailers.", "Transport", 40000);
		s_FlatTrailerObject = MakeVehicleObject(FlatTrailerName, "Flat trailer", "A flat trailer for the semi tractor.", "Transport", 10000);
		Resources.Register(VehiclePrefabsPath + SemiTractorName, Prefab(ref s_SemiTractorPrefab, BuildSemiTractor));
		Resources.Register(VehiclePrefabsPath + FlatTrailerName, Prefab(ref s_FlatTrailerPrefab, BuildFlatTrailer));
	}

	/// <summary>The semi tractor: its TruckConnector (tag TrailerConector) behind the cab.</summary>
	static GameObject BuildSemiTractor()
	{
		var tractor = BuildVehicle<SemiTractor>(SemiTractorName, s_SemiTractorObject, Vehicle.VehicleType.None, out GameObject root);
		var connector = new GameObject("TruckConnector");
		connector.tag = "TrailerConector";
		connector.transform.SetParent(root.transform, false);
		connector.transform.localPosition = new Vector3(0f, 1.7f, -2.9f);
		connector.AddComponent<BoxCollider>().isTrigger = true;
		tractor.truckConnector = connector.transform;
		return root;
	}

	/// <summary>The flat trailer: its joint and foot, and the Conector (TrailerConector) at the front.</summary>
	static GameObject BuildFlatTrailer()
	{
		var trailer = BuildVehicle<Trailer>(FlatTrailerName, s_FlatTrailerObject, Vehicle.VehicleType.None, out GameObject root);
		trailer.rb = trailer._rigidbody;
		trailer.joint = root.AddComponent<ConfigurableJoint>();
		var conector = new GameObject("Conector");
		conector.transform.SetParent(root.transform, false);
		conector.transform.localPosition = new Vector3(0f, 1.7f, 2.5f);
		conector.AddComponent<BoxCollider>().isTrigger = true;
		var hitch = conector.AddComponent<TrailerConector>();
		hitch.flatbed = true;
		hitch.jointOfTrailer = trailer.joint;
		hitch.trialerFootAnimator = conector.AddComponent<Animator>();
		trailer.connector = hitch;
		return root;
	}

	/// <summary>The Forklift's ForkTrigger on its fork: a pallet there is snapped while the arm is tilted back.</summary>
	static void AddForkTrigger(Forklift forklift, Transform fork)
	{
		var triggerObject = new GameObject("ForkTrigger");
		triggerObject.transform.SetParent(fork, false);
		triggerObject.transform.localPosition = new Vector3(0f, 0f, 0.5f);
		var box = triggerObject.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(1.2f, 0.5f, 1.2f);
		var trigger = triggerObject.AddComponent<ForkTrigger>();
		trigger.parentForklift = forklift;
		trigger.newColliderParent = triggerObject.transform;
		trigger.forkColliders = new Collider[0];
		forklift.forkTrigger = trigger;
		var centre = new GameObject("CenterOfMass");
		centre.transform.SetParent(forklift.transform, false);
		centre.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		forklift.controller.centerOfMass = centre.transform;
	}
}
