// The game scene's shop: the Depot store by the base, its two product spots (where bought and
// warehouse stock appears), its lot (StoreBorders, with the store's rental forklift) and its map icon.
using UnityEngine;

public static partial class Scenes
{
	static void BuildShop()
	{
		var depot = new GameObject("Depot");
		depot.transform.position = s_BasePosition + new Vector3(30f, 0f, -20f);
		var place = depot.AddComponent<Place>();
		place.point = GameController.Spawnpoints.COMMON_STORE;
		place.productsStore = s_DepotStore;
		for (int i = 1; i <= 2; i++)
		{
			var spot = Point(depot.transform, "ProductSpot" + i, new Vector3(-3f + 6f * (i - 1), 0.5f, 0f), Vector3.one).gameObject;
			var area = spot.AddComponent<BoxCollider>();
			area.isTrigger = true;
			area.size = new Vector3(2f, 2f, 2f);
			spot.AddComponent<StoreSpawnPoint>().products = new[] { s_Bricks, s_SteelBeams };
		}

		// The store's own forklift: free to use while something of the player's is on the lot.
		var rental = BuildForklift("RentalForklift", s_RentalForkliftObject);
		rental.transform.SetParent(depot.transform, false);
		rental.transform.localPosition = new Vector3(0f, 0.5f, -8f);
		var rentalVehicle = rental.GetComponent<Vehicle>();
		rentalVehicle.isAvailable = false;

		var borders = new GameObject("Borders");
		borders.transform.SetParent(depot.transform, false);
		var lot = borders.AddComponent<BoxCollider>();
		lot.isTrigger = true;
		lot.size = new Vector3(20f, 6f, 20f);
		borders.AddComponent<StoreBorders>().rentalVehicle = rentalVehicle;

		MapIcon(depot.transform, MapIconPoint.MapIconType.STORE).store = place;
	}
}
