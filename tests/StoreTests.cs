/*
 * Checks the vehicle dealer, the materials store, selling stock and the coins store by clicking
 * and typing into the UI through game.Run, then reading coins, profile products, Depot pieces and
 * notifications. The helpers read the current profile on every call, so they stay valid after a
 * restart or re-entry. From the asserted coins, a new profile starts at 20000, Bricks cost 100 a
 * unit, stock sells back for 50 and a delivery adds 10 a pallet plus 50. Tests that check a
 * notification clear the list first, so only their own actions count.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests
{
	const string Dealer = "Canvas/Dealer/Content/Vehicles/";
	const string Store = "Canvas/Store/Content/";
	/// <summary>
	/// BricksRow names the plain ProductItem row and SteelRow the one indexed [2].
	/// </summary>
	const string BricksRow = Store + "Products/ProductItem(Clone)";
	const string SteelRow = Store + "Products/ProductItem(Clone)[2]";
	const string StockTab = Store + "Stores/StoreTab(Clone)[2]";
	const string Dialog = Store + "DeliveryPlace/";

	static int Coins { get { return Game.Controller.currentProfile.profileData.coins; } set { Game.Controller.currentProfile.profileData.coins = value; } }
	static Product Bricks { get { return Resources.Load<Product>("Products/" + Scenes.BricksName); } }
	/// <summary>
	/// Only Bricks pieces within 50 units of the Depot borders count, so pieces elsewhere in the
	/// scene are ignored.
	/// </summary>
	static DragableProduct[] Pieces() { return Object.FindObjectsOfType<DragableProduct>().Where(p => p.product == Bricks && Vector3.Distance(p.transform.position, GameObject.Find("Depot/Borders").transform.position) < 50f).ToArray(); }
	/// <summary>
	/// Returns null when the profile holds no Bricks entry at that location, which the tests use to
	/// show a stock line is used up.
	/// </summary>
	static ProductData Stock(ProductData.ProductLocation location) { return Game.Controller.currentProfile.products.FirstOrDefault(p => p.product == Bricks && p.location == location); }
	static bool Notified(MGNotifications2.NotificationTypes type) { return MGNotifications2.GetInstance().GetNotifications().Any(n => n.notificationType == type); }

	/// <summary>3 Bricks picked up at the Depot: two pieces on its spots, one left in the warehouse.</summary>
	static void PickUpThreeBricks(Game game)
	{
		// At 100 a unit this costs 300 coins.
		game.Run("click Canvas/StoreButton", "type " + BricksRow + "/Amount 3", "click " + BricksRow + "/Buy", "wait 2");
	}

	[Fact]
	public void TheDealerRefusesTheDearerVehicleAndPutsTheCheaperOneOnABaseSpotDriven()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Dealers");
			MGNotifications2.GetInstance().ClearNotifications();
			// The second card's vehicle is refused: coins stay at 20000 and no CraneTruck appears.
			game.Run("click Canvas/DealerButton", "click " + Dealer + "VehicleCard(Clone)[2]/Buy");
			Assert.Equal(20000, Coins);
			Assert.Null(GameObject.Find("CraneTruck(Clone)"));

			// Run returns the card's shown text, read after the buy.
			string card = game.Run("click " + Dealer + "VehicleCard(Clone)/Buy", "show " + Dealer + "VehicleCard(Clone)");
			// The Van costs 9000, leaving 11000, and becomes the current vehicle.
			Assert.Equal(11000, Coins);
			var van = GameObject.Find("Van(Clone)").GetComponent<Vehicle>();
			Assert.Same(van, Game.Controller.currentVehicle);
			Vector3 spot = GameObject.Find("MainBase/VehicleSpawnPoint3").transform.position;
			// Only x and z are compared, to two decimals, so the height the van settles at does
			// not matter.
			Assert.Equal(spot.x, van.transform.position.x, 2);
			Assert.Equal(spot.z, van.transform.position.z, 2);
			// After the purchase the card reads Owned and no longer offers Buy.
			Assert.Contains("Owned", card);
			Assert.DoesNotContain("Buy", card);
			Assert.True(Notified(MGNotifications2.NotificationTypes.CAR_PLUS));

			// Saving before Restart is what lets the re-entered profile keep the Van and the 11000
			// coins.
			game.Run("click Canvas/Dealer/Content/Close", "click Canvas/PauseButton", "click Canvas/Pause/Content/SaveAndExit", "wait 1");
			game.Restart();
			game.Run("click \"Canvas/Profiles/Content/List/Profile Dealers\"", "frames 2");
			Assert.Same(GameObject.Find("Van(Clone)").GetComponent<Vehicle>(), Game.Controller.currentVehicle);
			Assert.Equal(11000, Coins);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void APickupPutsAPiecePerFreeDepotSpotAndTheStoreRefusesWhatTheCoinsDoNotCover()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Shoppers");
			MGNotifications2.GetInstance().ClearNotifications();
			game.Run("click Canvas/StoreButton", "type " + BricksRow + "/Amount 500");
			// 500 is cut to 200, the most that 20000 coins buy at 100 a unit.
			Assert.Contains("input=\"200\"", game.Run("show " + BricksRow + "/Amount"));

			PickUpThreeBricks(game);
			Assert.Equal(19700, Coins);
			var pieces = Pieces();
			// Three units are bought but the Depot has two spots, so one piece goes on each spot
			// and the third stays as warehouse stock.
			Assert.Equal(2, pieces.Length);
			foreach (var spot in new[] { "Depot/ProductSpot1", "Depot/ProductSpot2" })
			{
				Vector3 at = GameObject.Find(spot).transform.position;
				// Assert.Single requires exactly one piece on each spot's x and z.
				Assert.Single(pieces, p => Mathf.Abs(p.transform.position.x - at.x) < 0.01f && Mathf.Abs(p.transform.position.z - at.z) < 0.01f);
			}
			Assert.Equal(1, Stock(ProductData.ProductLocation.WAREHOUSE).amount);
			Assert.Contains("Bricks is ready", game.Run("show Canvas/PurchaseConfirm/Ready"));
			Assert.Contains("No space at Depot", game.Run("show Canvas/PurchaseConfirm/NoSpace"));
			Assert.True(Notified(MGNotifications2.NotificationTypes.MATERIALS_WAS_BOUGHT));

			// The steel buy is refused: coins stay at 19700 and no steel entry appears in the
			// profile.
			game.Run("click " + SteelRow + "/Buy");
			Assert.Equal(19700, Coins);
			Assert.DoesNotContain(Game.Controller.currentProfile.products, p => p.product.name == Scenes.SteelBeamsName);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheAmountIsCappedToTheCoinsAndIsAtLeastOneUnit()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Counters");
			Coins = 1000;
			game.Run("click Canvas/StoreButton", "type " + BricksRow + "/Amount 50");
			// With 1000 coins the cap is 1000 / 100 = 10 units, and typing 0 is raised to 1.
			Assert.Contains("input=\"10\"", game.Run("show " + BricksRow + "/Amount"));
			game.Run("type " + BricksRow + "/Amount 0");
			Assert.Contains("input=\"1\"", game.Run("show " + BricksRow + "/Amount"));
			// Delivery: (1000 - the store's 50) / (100 + 10 a pallet).
			game.Run("click " + BricksRow + "/Options/Delivery", "type " + BricksRow + "/Amount 50");
			string row = game.Run("show " + BricksRow);
			// 950 / 110 is about 8.6, floored to 8 units, priced 8 × 110 + 50 = 930.
			Assert.Contains("input=\"8\"", row);
			Assert.Contains("Price  text=\"930\"", row);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void StockSellsForHalfOnlyInsideTheDepotLot()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Sellers");
			PickUpThreeBricks(game);
			MGNotifications2.GetInstance().ClearNotifications();
			game.Run("click " + StockTab, "click " + Store + "Products/StockItem(Clone)/Sell");
			// Selling the one warehouse unit returns 50 and removes its warehouse entry.
			Assert.Equal(19750, Coins);
			Assert.Null(Stock(ProductData.ProductLocation.WAREHOUSE));

			// touch makes a piece meet the Depot borders, which lists it in the stock tab; selling
			// it gives another 50 and leaves one piece.
			game.Run("touch Depot/Borders Bricks(Clone)", "click " + StockTab);
			Assert.Contains("StockItem", game.Run("show " + Store + "Products"));
			game.Run("click " + Store + "Products/StockItem(Clone)/Sell", "wait 1");
			Assert.Equal(19800, Coins);
			Assert.Single(Pieces());

			// The piece parts from the borders before Sell, so the sale is refused: coins stay at
			// 19800, the piece stays and CANT_SELL_PRODUCT is raised.
			game.Run("touch Depot/Borders Bricks(Clone)", "click " + StockTab, "part Depot/Borders Bricks(Clone)", "click " + Store + "Products/StockItem(Clone)/Sell", "wait 1");
			Assert.Equal(19800, Coins);
			Assert.Single(Pieces());
			Assert.True(Notified(MGNotifications2.NotificationTypes.CANT_SELL_PRODUCT));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ADeliverySplitsTheUnitsBetweenTheSiteAndTheWarehouseAndIsPaidOnConfirm()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Deliverers");
			const string lot = "Canvas/Map/Content/List/LotItem(Clone)";
			// Buying the Riverside lot and starting its project leaves 15000 coins and a site that
			// needs 3 Bricks.
			game.Run("click Canvas/MapButton", "click " + lot + "/Buy", "click " + lot + "/ChooseProject", "click Canvas/Projects/Content/Build", "wait 2");
			var building = GameObject.Find("Plots/Riverside").GetComponent<Plot>().building;
			Assert.Equal(3, building.GetProductRequiredAmount(Bricks));

			game.Run("click Canvas/StoreButton", "click " + BricksRow + "/Options/Delivery", "type " + BricksRow + "/Amount 4", "click " + BricksRow + "/Buy");
			// With Delivery chosen, Buy charges only the 400 for 4 units and opens the place
			// dialog, and the delivery itself is paid on Confirm.
			Assert.Equal(15000 - 400, Coins);
			// The site field is capped at the 3 the site needs and the warehouse takes the
			// remaining 1, so the two fields add up to the 4 bought.
			string places = game.Run("type " + Dialog + "Places/Site(Clone)/Amount 9", "show " + Dialog + "Places");
			Assert.Contains("Amount  input=\"3\"", places);
			Assert.Contains("Amount  input=\"1\"", places);
			places = game.Run("type " + Dialog + "Places/Site(Clone)/Amount 1", "show " + Dialog + "Places/Warehouse(Clone)");
			Assert.Contains("Amount  input=\"3\"", places);
			// Setting the warehouse to 4 and then the site to 3 shows that the last edit wins,
			// leaving the warehouse 1.
			places = game.Run("type " + Dialog + "Places/Warehouse(Clone)/Amount 4", "type " + Dialog + "Places/Site(Clone)/Amount 3", "show " + Dialog + "Places/Warehouse(Clone)");
			Assert.Contains("Amount  input=\"1\"", places);

			// 10 a pallet for 4 pallets and the Depot's 50.
			Coins = 89;
			// 89 is one short of 4 × 10 + 50 = 90, so Confirm charges nothing and the dialog stays
			// open.
			game.Run("click " + Dialog + "Confirm");
			Assert.Equal(89, Coins);
			Assert.DoesNotContain("is not active", game.Run("show " + Dialog + "Places"));

			Coins = 90;
			game.Run("click " + Dialog + "Confirm", "wait 2");
			// 90 coins cover it exactly, leaving 0 and closing the dialog.
			Assert.Equal(0, Coins);
			Assert.Contains("is not active", game.Run("show " + Dialog + "Places"));
			Assert.Equal(0, building.GetProductRequiredAmount(Bricks));
			// The site's spending totals 30, which is 10 for each of its 3 pallets.
			Assert.Equal(30, building.stats.moneySpent.Values.Sum());
			// The warehouse's one pallet is put on a Depot spot.
			Assert.Single(Pieces(), p => Vector3.Distance(p.transform.position, GameObject.Find("Depot/ProductSpot1").transform.position) < 1f);
			Assert.Null(Stock(ProductData.ProductLocation.STORE));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheCoinsStoreOpensAndNoPackGrantsCoins()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Savers");
			string panel = game.Run("click Canvas/TopBar/AddCoins", "show Canvas/CoinsStore");
			Assert.Contains("SmallPack", panel);
			Assert.Contains("BigPack", panel);
			// Clicking both packs leaves coins at 20000, and Close hides the panel.
			game.Run("click Canvas/CoinsStore/Content/SmallPack", "click Canvas/CoinsStore/Content/BigPack", "click Canvas/CoinsStore/Content/Close");
			Assert.Equal(20000, Coins);
			Assert.Contains("is not active", game.Run("show Canvas/CoinsStore"));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
