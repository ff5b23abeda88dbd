// The shop's assets, as the project's asset files would hold them: the products ("Products/NAME")
// with their prefabs on the "Product" layer, the stores (Depot, MyStock) and their list, the
// dealer's vehicles ("Vehicles/NAME", prefabs at "Vehicles/VehiclePrefabs/Vehicles/NAME") and their
// list, and the VehicleObject of the Depot's rental forklift.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	public const string BricksName = "Bricks";
	public const string SteelBeamsName = "SteelBeams";
	public const string RoofTilesName = "RoofTiles";
	public const string PlanksName = "Planks";
	public const string PipesName = "Pipes";
	public const string VanName = "Van";
	public const string CraneTruckName = "CraneTruck";
	/// <summary>
	/// Products are registered under this prefix plus their asset name, for example
	/// "Products/Bricks".
	/// </summary>
	const string ProductsPath = "Products/";

	static Product s_Bricks, s_SteelBeams, s_RoofTiles, s_Planks, s_Pipes;
	static ProductsStore s_DepotStore, s_MyStock;
	static StoresList s_Stores;
	static VehicleObject s_VanObject, s_CraneTruckObject, s_RentalForkliftObject;
	static VehiclesList s_Vehicles;
	static GameObject s_BricksPrefab, s_SteelBeamsPrefab, s_VanPrefab, s_CraneTruckPrefab;
	static GameObject s_RoofTilesPrefab, s_PlanksPrefab, s_PipesPrefab, s_BricksModel, s_RoofTilesModel;

	/// <summary>The store tabs (UIStore.storesList): the Depot, then the player's own stock.</summary>
	public static StoresList Stores()
	{
		// s_Stores is assigned only in RegisterShopAssets and stays null until that has run.
		RegisterGameAssets();
		return s_Stores;
	}

	/// <summary>Every vehicle, and the two the dealer sells (UIDealer.vehiclesList).</summary>
	public static VehiclesList Vehicles()
	{
		RegisterGameAssets();
		return s_Vehicles;
	}

	static void RegisterShopAssets()
	{
		// Clearing the caches makes Prefab rebuild each prefab on every registration. The build
		// lambdas capture the newly created Product, so a prefab kept from an earlier run would
		// still hold a DragableProduct pointing at the old Product.
		s_BricksPrefab = s_SteelBeamsPrefab = s_VanPrefab = s_CraneTruckPrefab = null;
		// Bricks cost 100 coins, delivery costs 10, and the box is 1.2 x 1 x 1.2. Steel beams cost
		// 30000 with a delivery price of 500.
		s_Bricks = MakeProduct(BricksName, "Bricks", "A pallet of bricks.", 100, 10, new Vector3(1.2f, 1f, 1.2f), ref s_BricksPrefab);
		s_SteelBeams = MakeProduct(SteelBeamsName, "Steel beams", "A bundle of steel beams.", 30000, 500, new Vector3(1f, 0.6f, 6f), ref s_SteelBeamsPrefab);
		// The house's materials; bricks and roof tiles have a ghost model (Product.model) where they are set down.
		s_RoofTilesPrefab = s_PlanksPrefab = s_PipesPrefab = s_BricksModel = s_RoofTilesModel = null;
		s_RoofTiles = MakeProduct(RoofTilesName, "Roof tiles", "A pallet of roof tiles.", 150, 10, new Vector3(1.2f, 1f, 1.2f), ref s_RoofTilesPrefab);
		s_Planks = MakeProduct(PlanksName, "Planks", "A stack of planks.", 80, 10, new Vector3(1f, 0.5f, 4f), ref s_PlanksPrefab);
		s_Pipes = MakeProduct(PipesName, "Pipes", "A bundle of pipes.", 60, 10, new Vector3(1f, 0.5f, 4f), ref s_PipesPrefab);
		// Only bricks and roof tiles get a model, and it is built after the product so it can be
		// attached to it.
		s_Bricks.model = Prefab(ref s_BricksModel, () => BuildProductModel(BricksName));
		s_RoofTiles.model = Prefab(ref s_RoofTilesModel, () => BuildProductModel(RoofTilesName));

		// The Depot lists only bricks and steel beams, with a store delivery price of 50. Roof
		// tiles, planks and pipes are registered under Products/ but are not in either store's
		// list.
		s_DepotStore = MakeStore("Depot", "Depot", "Building materials, picked up here or delivered to a site.", 50, false, s_Bricks, s_SteelBeams);
		// Player stock starts with an empty product list and a delivery price of 0.
		s_MyStock = MakeStore("MyStock", "My stock", "What you own: sell it back for half the price.", 0, true);
		s_Stores = ScriptableObject.CreateInstance<StoresList>();
		s_Stores.name = "StoresList";
		s_Stores.allStores = new List<ProductsStore> { s_DepotStore, s_MyStock };

		s_VanObject = MakeVehicleObject(VanName, "Van", "A roomy van for tools and small loads.", "Delivery Truck", 9000);
		s_VanObject.specs.Add(new VehicleObject.SpecsData { specName = "Speed", specValue = "110 km/h" });
		s_VanObject.specs.Add(new VehicleObject.SpecsData { specName = "Load", specValue = "1.5 t" });
		s_CraneTruckObject = MakeVehicleObject(CraneTruckName, "Crane truck", "A truck with a crane that lifts pallets and beams.", "Transport", 35000);
		s_CraneTruckObject.specs.Add(new VehicleObject.SpecsData { specName = "Speed", specValue = "80 km/h" });
		s_CraneTruckObject.specs.Add(new VehicleObject.SpecsData { specName = "Lift", specValue = "8 t" });
		// Both dealer vehicles get a prefab built with a Pickup component and VehicleType.None,
		// registered under VehiclePrefabsPath plus the vehicle name.
		Resources.Register(VehiclePrefabsPath + VanName, Prefab(ref s_VanPrefab, () => BuildVehiclePrefab<Pickup>(VanName, s_VanObject, Vehicle.VehicleType.None)));
		Resources.Register(VehiclePrefabsPath + CraneTruckName, Prefab(ref s_CraneTruckPrefab, () => BuildVehiclePrefab<Pickup>(CraneTruckName, s_CraneTruckObject, Vehicle.VehicleType.None)));
		// The rental forklift costs 0, gets no prefab here and is added to neither list.
		s_RentalForkliftObject = MakeVehicleObject("RentalForklift", "Store forklift", "The Depot's own forklift, for loading what you bought.", "Handling", 0);

		s_Vehicles = ScriptableObject.CreateInstance<VehiclesList>();
		s_Vehicles.name = "VehiclesList";
		// allVehicles also includes the pickup and forklift objects, which are assigned outside
		// this method.
		s_Vehicles.allVehicles.AddRange(new[] { s_PickupObject, s_ForkliftObject, s_VanObject, s_CraneTruckObject });
		s_Vehicles.dealerVehicles.AddRange(new[] { s_VanObject, s_CraneTruckObject });
	}

	/// <summary>
	/// Every product is sold by the pallet in single units for coins, weighs 500 per unit, and uses
	/// its asset name as its icon inside the "Products" atlas. The result is whatever
	/// Resources.Register returns for the "Products/" key.
	/// </summary>
	static Product MakeProduct(string assetName, string productName, string description, int price, int deliveryPrice, Vector3 size, ref GameObject prefab)
	{
		var product = ScriptableObject.CreateInstance<Product>();
		product.name = assetName;
		product.productName = productName;
		product.productDesc = description;
		product.productIcon = product.iconName = assetName;
		product.iconAtlasName = "Products";
		product.inappType = Inapp.Type.COINS;
		product.coinPrice = price;
		product.deliveryPrice = deliveryPrice;
		product.storeSellUnit = 1;
		product.unit = "pallet";
		product.productWeightPerUnit = 500f;
		// The lambda runs only when the cache is empty, so the prefab's DragableProduct refers to
		// the product created in this call.
		product.prefab = Prefab(ref prefab, () => BuildProductPrefab(assetName, product, size));
		return Resources.Register(ProductsPath + assetName, product);
	}

	/// <summary>A piece as its prefab holds it: body and box on the "Product" layer, the DragableProduct and the hook body a connector takes (toConnect).</summary>
	static GameObject BuildProductPrefab(string name, Product product, Vector3 size)
	{
		int layer = LayerMask.NameToLayer("Product");
		var root = new GameObject(name);
		root.layer = layer;
		// The body's mass of 500 matches the product's productWeightPerUnit.
		root.AddComponent<Rigidbody>().mass = 500f;
		var box = root.AddComponent<BoxCollider>();
		// Centring the box at half its height puts its bottom at the root's origin. Bricks, with a
		// height of 1, get a centre of 0.5 and span from 0 to 1. Steel beams, with a height of
		// 0.6, get a centre of 0.3.
		box.center = new Vector3(0f, size.y / 2f, 0f);
		box.size = size;
		var hook = new GameObject("Hook");
		hook.layer = layer;
		hook.transform.SetParent(root.transform, false);
		// The hook sits on top of the box, at height size.y.
		hook.transform.localPosition = new Vector3(0f, size.y, 0f);
		var hookBody = hook.AddComponent<Rigidbody>();
		var piece = root.AddComponent<DragableProduct>();
		piece.product = product;
		// The packing footprint uses width and depth: 1.2 x 1.2 for bricks and 1 x 6 for steel
		// beams.
		piece.packingSize = new Vector2(size.x, size.z);
		// The hook field is private and serialized: the inspector sets it.
		typeof(DragableObject).GetField("toConnect", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(piece, hookBody);
		return root;
	}

	/// <summary>A product's model alone, without scripts: a mesh and its renderer.</summary>
	static GameObject BuildProductModel(string name)
	{
		var model = new GameObject(name + "Model");
		var mesh = new GameObject("Mesh");
		mesh.transform.SetParent(model.transform, false);
		// The mesh is empty apart from its name, and the renderer has no material set here.
		mesh.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
		mesh.AddComponent<MeshRenderer>();
		return model;
	}

	static ProductsStore MakeStore(string assetName, string storeName, string description, int deliveryPrice, bool userProducts, params Product[] products)
	{
		var store = ScriptableObject.CreateInstance<ProductsStore>();
		store.name = assetName;
		store.storeName = storeName;
		store.descriptionText = description;
		store.storeIconAtlas = "Stores";
		store.storeIcon = assetName;
		store.deliveryPrice = deliveryPrice;
		store.userProducts = userProducts;
		// The params array is copied into a new list, so with no products the store gets an empty
		// list rather than null. Unlike products, stores are not registered with Resources.
		store.products = new List<Product>(products);
		return store;
	}
}
