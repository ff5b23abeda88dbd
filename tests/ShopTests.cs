/*
 * Exercises the shop and the Depot: paying for items, spawning bought stock onto the Depot's
 * product spots, counting pieces on the Depot lot as in-store stock, and keeping a bought vehicle
 * and stock through save and re-entry. PickUp imitates a paid purchase in two steps, warehouse
 * first and then the bought notice. Pieces and Warehouse read the results, the first from the
 * scene near the Depot and the second from the profile's product list.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
	/// <summary>
	/// Bricks is reloaded from Resources on every access by the product name.
	/// </summary>
	static Product Bricks { get { return Resources.Load<Product>("Products/" + Scenes.BricksName); } }
	static Profile Current { get { return Game.Controller.currentProfile; } }
	/// <summary>
	/// Only pieces within 50 units of the Depot borders are counted, so materials elsewhere on the
	/// map do not change the counts.
	/// </summary>
	static DragableProduct[] Pieces() { return Object.FindObjectsOfType<DragableProduct>().Where(AtDepot).ToArray(); }
	/// <summary>Not one of the house's loose materials by the Riverside lot.</summary>
	static bool AtDepot(DragableProduct p) { return Vector3.Distance(p.transform.position, GameObject.Find("Depot/Borders").transform.position) < 50f; }
	/// <summary>
	/// Find returns the first warehouse entry for the product, or null when the warehouse holds
	/// none of it.
	/// </summary>
	static ProductData Warehouse(Product product) { return Current.products.Find(p => p.location == ProductData.ProductLocation.WAREHOUSE && p.product == product); }

	/// <summary>A paid pickup as the store files it: warehouse stock, then the bought notice the Depot spawns it on.</summary>
	static void PickUp(Product product, int amount)
	{
		Game.Controller.AddProductToWarehouse(product, amount);
		EventsManager.GetInstance().ProductBoughtNotification(product);
	}

	[Fact]
	public void BuyItemRefusesAboveTheCoinsAndRaisesCoinChangeWhenItTakesCoins()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Payers");
			var receipt = new GameObject("Receipt").AddComponent<PurchaseReceipt>();
			int changes = 0;
			// Counts the coin-change events; the handler is removed in finally so it cannot
			// outlive the test.
			MGPaymentSystem.CoinChange count = () => changes++;
			MGPaymentSystem.OnCoinChange += count;
			try
			{
				MGPaymentSystem.GetInstance().BuyItem(Resources.Load<Product>("Products/" + Scenes.SteelBeamsName), 1, receipt.gameObject, ref Current.profileData.coins);
				// Steel beams cost more than the coins held: the receipt says failed, the coins
				// are untouched and no event fires.
				Assert.Equal(("failed", Scenes.StartCoins, 0), (receipt.answer, Current.profileData.coins, changes));

				MGPaymentSystem.GetInstance().BuyItem(Bricks, 3, receipt.gameObject, ref Current.profileData.coins);
				// Three bricks take 300, so 100 apiece; the receipt says paid and exactly one
				// coin-change event fires.
				Assert.Equal(("paid", Scenes.StartCoins - 300, 1), (receipt.answer, Current.profileData.coins, changes));
			}
			finally { MGPaymentSystem.OnCoinChange -= count; }
		}
	}

	[Fact]
	public void AFreedDepotSpotTakesTheLeftoverAfterItsDelay()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Haulers");
			PickUp(Bricks, 3);
			// One brick is touched to spot 1, moved off and let go, so that spot is free.
			game.Run("frames 1", "touch Depot/ProductSpot1 Bricks(Clone)", "move Bricks(Clone) 4366 57 2470", "part Depot/ProductSpot1 Bricks(Clone)", "wait 4");
			Assert.Equal(2, Pieces().Length);
			game.Run("wait 1.5");
			// The count goes from 2 at 4 s to 3 at 5.5 s, and the warehouse is empty, so the
			// remaining brick moved from the warehouse into the freed spot within that delay.
			Assert.Equal(3, Pieces().Length);
			Assert.Null(Warehouse(Bricks));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void PiecesOnTheDepotLotAreStockOnTheLotUntilTheyLeave()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Sellers");
			PickUp(Bricks, 2);
			// Both bricks touch the borders, then the second one leaves them, so only the first is
			// still inside.
			game.Run("frames 1", "touch Depot/Borders Bricks(Clone)", "touch Depot/Borders Bricks(Clone)[2]", "part Depot/Borders Bricks(Clone)[2]");
			var rental = GameObject.Find("Depot/RentalForklift").GetComponent<Vehicle>();
			// Copies the scene's product state into the profile's product list before that list is
			// read.
			Game.Controller.UpdateProfilesProductData();
			Assert.Equal(new[] { true, false }, Game.Controller.productsList.Where(AtDepot).Select(p => p.isInStoreBorders));
			// Only the brick inside the borders is kept as on-map stock marked inStore, and the
			// rental forklift is available while it lies there.
			Assert.Single(Current.products, p => p.location == ProductData.ProductLocation.ON_MAP && p.inStore);
			Assert.True(rental.isAvailable);

			// Once the last brick leaves the borders, no product is marked inStore and the rental
			// forklift is no longer available.
			game.Run("part Depot/Borders Bricks(Clone)");
			Game.Controller.UpdateProfilesProductData();
			Assert.DoesNotContain(Current.products, p => p.inStore);
			Assert.False(rental.isAvailable);
		}
	}

	[Fact]
	public void ABoughtVehicleAndStockSurviveSaveAndReentry()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Owners");
			var van = Resources.Load<VehicleObject>("Vehicles/" + Scenes.VanName);
			var spot = Game.Controller.mainBase.GetVehicleSpawnPoint();
			var parked = spot.position;
			// The spawn point for the new van is VehicleSpawnPoint3, and its position is kept to
			// compare after re-entry.
			Assert.Equal("VehicleSpawnPoint3", spot.name);
			Game.Controller.AddNewVehicle(Object.Instantiate(van.GetPrefab(), parked, spot.rotation).GetComponent<Vehicle>());
			PickUp(Bricks, 3);
			game.Run("frames 1");
			// After one frame, the newly added van is the vehicle being driven.
			Assert.Same(van, Game.Controller.currentVehicle.vehicleObject);

			game.Run("click Canvas/PauseButton", "click Canvas/Pause/Content/SaveAndExit", "wait 1.5");
			// Re-entry uses a 3 s wait instead of two frames before the scene is checked.
			game.Run("click \"Canvas/Profiles/Content/List/Profile Owners\"", "wait 3");

			var vehicle = Game.Controller.vehiclesList.Single(v => v.vehicleObject == van);
			Assert.Equal(parked, vehicle.transform.position);
			Assert.True(Game.Controller.HasVehicle(van));
			Assert.Equal(2, Pieces().Length);
			// Of the three bricks bought, two lie on the Depot again and one is still listed in
			// the warehouse.
			Assert.Equal(1, Warehouse(Bricks).amount);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
