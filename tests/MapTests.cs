/*
 * xUnit tests that drive a running Game through text commands such as click, show, move, touch,
 * part, slide, wait and frames, then check the results on scene objects, the current profile and
 * the returned UI text. Each test opens its own Game in a using block, enters with a fresh profile
 * name and ends by asserting that Engine.Exceptions is empty. The constants and helpers supply
 * shared scene paths and lookups. DigPit plays out a dig with the Excavator and is shared by the
 * contract test and the quest test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
	/// <summary>
	/// The trailing slash lets item names be appended directly to form child paths.
	/// </summary>
	const string List = "Canvas/Map/Content/List/";
	const string Riverside = List + "LotItem(Clone)";
	/// <summary>
	/// The [2] suffix addresses a second row of the same name; the tests treat that row as the
	/// Hilltop lot.
	/// </summary>
	const string Hilltop = List + "LotItem(Clone)[2]";
	/// <summary>
	/// Tile paths on the old map, which the quest tests use.
	/// </summary>
	const string Tiles = "Canvas/MapOld/Content/Scroll/Map/Plots/";

	/// <summary>
	/// The camera is looked up again on every read, so each assertion sees its current transform
	/// and size.
	/// </summary>
	static Camera MapCamera { get { return GameObject.Find("MapCamera").GetComponent<Camera>(); } }
	/// <summary>
	/// First throws if no Plot has this name, so a missing lot fails the test at the lookup.
	/// </summary>
	static Plot PlotNamed(string name) { return Object.FindObjectsOfType<Plot>().First(p => p.name == name); }
	/// <summary>
	/// Reads and writes the current profile's coins directly, which lets a test set a balance
	/// before buying.
	/// </summary>
	static int Coins { get { return Game.Controller.currentProfile.profileData.coins; } set { Game.Controller.currentProfile.profileData.coins = value; } }
	/// <summary>
	/// The shown text contains "is not active" while the task bar is hidden.
	/// </summary>
	static string TaskBar(Game game) { return game.Run("show Canvas/TopBar/Task"); }

	/// <summary>Drives the Excavator and digs the site's pit at (x, z) in two buckets, each emptied into the DumpTruck.</summary>
	static void DigPit(Game game, string site, int x, int z)
	{
		// Lever is a slide command prefix; the value appended after it is -1, 0 or 1.
		const string B = "Excavator/Body/MainArm/SmallArm/ToolParent/Bucket", Lever = "slide Canvas/SteeringCotainer/Excavator/Working/Bucket ";
		// The {0} slot in at takes the height. For x=4476, z=2566 and depth "58.65", at produces
		// "4476 58.65 2566".
		string g = " " + site + "/SiteShed(Clone)/Digging/Ground", at = x + " {0} " + z;
		// Three SwitchVehicle clicks select the Excavator, as in the GPS test.
		for (int i = 0; i < 3; i++)
			game.Run("click Canvas/Controls/Content/SwitchVehicle");
		// The first bucket is lowered to 58.65 with the lever held for 3.6 s; the second goes to
		// 58.25 for 3 s.
		foreach (var (depth, seconds) in new[] { ("58.65", "3.6"), ("58.25", "3") })
		{
			// The triggers are touched in the order Finish, Dig, Enter, and the part commands
			// below release them in the reverse order.
			game.Run("move " + B + " " + string.Format(at, depth),
				"touch " + B + "/FinishTrigger" + g, "touch " + B + "/DigTrigger" + g, "touch " + B + "/Enter" + g);
			// The lever is held at -1 for the given seconds and then set back to 0 before the
			// triggers are released.
			game.Run(Lever + "-1", "wait " + seconds, Lever + "0",
				"part " + B + "/Enter" + g, "part " + B + "/DigTrigger" + g, "part " + B + "/FinishTrigger" + g);
			// The bucket is raised to 61 and the DumpTruck is moved under it at 57; the lever is
			// then held at 1 for 2.5 s to empty the bucket, with 3 s more to settle.
			game.Run("move " + B + " " + string.Format(at, 61), "move DumpTruck " + string.Format(at, 57),
				Lever + "1", "wait 2.5", Lever + "0", "wait 3");
		}
	}

	[Fact]
	public void TheMapListsLotsContractsAndVehiclesAndTheLotsFilterHidesTheLots()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Mappers");
			game.Run("click Canvas/Controls/Content/SwitchVehicle");
			Vector3 driven = Game.Controller.currentVehicle.transform.position;
			// Only x and z are compared, because the map camera sits at a different height from
			// the vehicle.
			Assert.Equal(new Vector2(driven.x, driven.z), new Vector2(MapCamera.transform.position.x, MapCamera.transform.position.z));
			string list = game.Run("click Canvas/MapButton", "show " + List);

			Assert.Contains("Riverside lot", list);
			Assert.Contains("Hilltop lot", list);
			Assert.Contains("Buy  [button, disabled]", game.Run("show " + Hilltop + "/Buy"));
			// Exactly three list lines name a ContractItem clone.
			Assert.Equal(3, list.Split('\n').Count(l => l.Contains("ContractItem(Clone)")));
			Assert.Contains("Pickup", list);
			Assert.Contains("Forklift", list);
			// While the map is open, no camera is tagged as main.
			Assert.Null(Camera.main);

			game.Run("click " + Riverside);
			Vector3 icon = PlotNamed("Riverside").IconPoint.transform.position;
			// The comparison is to two decimal places, so small float drift still passes.
			Assert.Equal(icon.x, MapCamera.transform.position.x, 2);
			Assert.Equal(icon.z, MapCamera.transform.position.z, 2);
			game.Run("click Canvas/Map/Content/ZoomIn", "click Canvas/Map/Content/ZoomIn");
			// The size is checked for exact float equality after each run of zoom clicks.
			Assert.Equal(120f, MapCamera.orthographicSize);
			game.Run("click Canvas/Map/Content/ZoomOut", "click Canvas/Map/Content/ZoomOut", "click Canvas/Map/Content/ZoomOut", "click Canvas/Map/Content/ZoomOut");
			Assert.Equal(180f, MapCamera.orthographicSize);

			// Toggling the Lots filter removes every LotItem row but keeps the contracts.
			list = game.Run("click Canvas/Map/Content/Filters/Lots", "show " + List);
			Assert.DoesNotContain("LotItem", list);
			Assert.Contains("ContractItem", list);

			game.Run("click Canvas/Map/Content/Close");
			// Closing the map brings back a main camera.
			Assert.NotNull(Camera.main);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void BuyingALotTakesItsPriceOnlyWhenThereAreCoinsAndTheDistrictIsOpen()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Buyers");
			// Notifications are cleared first, so the count below covers only this test's
			// purchases.
			MGNotifications2.GetInstance().ClearNotifications();
			Coins = 100;
			// 100 coins does not cover Riverside, and Hilltop's Buy is disabled, so neither click
			// changes coins or ownership.
			game.Run("click Canvas/MapButton", "click " + Riverside + "/Buy", "click " + Hilltop + "/Buy");
			Assert.Equal(100, Coins);
			Assert.False(PlotNamed("Riverside").owned);
			Assert.False(PlotNamed("Hilltop").owned);
			Assert.Equal(0, MGNotifications2.GetInstance().GetNotificationCount());

			Coins = 20000;
			// The map is closed and reopened before buying. Coins go from 20000 to 15000, so
			// Riverside costs 5000.
			string row = game.Run("click Canvas/Map/Content/Close", "click Canvas/MapButton", "click " + Riverside + "/Buy", "show " + Riverside);
			Assert.Equal(15000, Coins);
			// Ownership is checked in both places: on the scene Plot and on the profile record
			// that matches it by plotObject.
			Assert.True(Game.Controller.currentProfile.plots.Single(p => p.plotObject == PlotNamed("Riverside").plotObj).owned);
			Assert.Contains("ChooseProject", row);
			Assert.Contains("TrackingButton", row);
			Assert.DoesNotContain("Buy", row);
			// Single with a predicate requires exactly one LOT_WAS_BOUGHT notification.
			Assert.Single(MGNotifications2.GetInstance().GetNotifications(), n => n.notificationType == MGNotifications2.NotificationTypes.LOT_WAS_BOUGHT);

			game.Run("click " + Riverside + "/Headline/TrackingButton");
			// Tracking makes the plot the current construction, and the task bar becomes visible.
			Assert.Same(PlotNamed("Riverside"), Game.Controller.currentSelectedConsruction);
			Assert.DoesNotContain("is not active", TaskBar(game));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void StartingAProjectNeedsItsVehiclesAndShowsTheFirstTaskInTheTopBar()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Builders");
			// The purchase uses the new profile's starting coins; no balance is set first.
			game.Run("click Canvas/MapButton", "click " + Riverside + "/Buy", "click " + Riverside + "/ChooseProject");
			Assert.Contains("text=\"Shed\"", game.Run("show Canvas/Projects/Content/Project"));
			Assert.Contains("Digging", game.Run("show Canvas/Projects/Content/Stages"));

			game.Run("click Canvas/Projects/Content/Next");
			Assert.Contains("text=\"Garage\"", game.Run("show Canvas/Projects/Content/Project"));
			// The vehicles panel lists the Delivery Truck as not owned, and Build stays disabled.
			Assert.Contains("Name  text=\"Delivery Truck\"\n    NotOwned  text=\"Not owned\"", game.Run("show Canvas/Projects/Content/Vehicles"));
			Assert.Contains("[button, disabled]", game.Run("show Canvas/Projects/Content/Build"));

			// The Garage's bricks need the dealer's Van: bought, the Garage can be built.
			game.Run("click Canvas/DealerButton", "click Canvas/Dealer/Content/Vehicles/VehicleCard(Clone)/Buy", "click Canvas/Dealer/Content/Close",
				"click Canvas/MapButton", "click " + Riverside + "/ChooseProject");
			// ChooseProject opens on the Garage again, so the chosen project is kept across
			// reopening.
			Assert.Contains("text=\"Garage\"", game.Run("show Canvas/Projects/Content/Project"));
			Assert.DoesNotContain("Not owned", game.Run("show Canvas/Projects/Content/Vehicles"));
			Assert.DoesNotContain("disabled", game.Run("show Canvas/Projects/Content/Build"));

			// Previous steps back to the Shed, which is the project that gets built.
			game.Run("click Canvas/Projects/Content/Previous", "click Canvas/Projects/Content/Build");
			string task = TaskBar(game);
			Assert.Contains("Name  text=\"Digging\"", task);
			Assert.Contains("Percent  text=\"0%\"", task);
			// Building places a SiteShed under the Riverside plot.
			Assert.Contains("SiteShed", game.Run("show Plots/Riverside"));
			Assert.Same(PlotNamed("Riverside"), Game.Controller.currentSelectedConsruction);
			// Once a project is running, the lot row offers Details.
			Assert.Contains("Details", game.Run("show " + Riverside));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void SellingALotPaysItsOwnedPriceAndClearsItsProject()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Sellers");
			game.Run("click Canvas/MapButton", "click " + Riverside + "/Buy", "click " + Riverside + "/ChooseProject", "click Canvas/Projects/Content/Build");
			game.Run("click " + Riverside + "/Details");
			var plot = PlotNamed("Riverside");
			// The owned price and the balance are both read before the sale so they can be added
			// afterwards.
			int price = plot.GetPrice(true), coins = Coins;

			// SellLot is called directly on the details panel rather than through a click.
			Object.FindObjectOfType<UILotDetails>().SellLot();
			// One frame is run so the sale takes effect before the checks.
			game.Run("frames 1");

			Assert.Equal(coins + price, Coins);
			Assert.False(plot.owned);
			Assert.False(Game.Controller.currentProfile.plots.Single(p => p.plotObject == plot.plotObj).owned);
			Assert.Null(plot.project);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TakingAContractNeedsItsLevelAndStartsItsSite()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Contractors");
			// The Depot's two tasks shown first, the Tower lists all four of its own.
			game.Run("click Canvas/MapButton", "click " + List + "ContractItem(Clone)/Details", "click Canvas/ContractDetails/Content/Back", "click " + List + "ContractItem(Clone)[2]/Details");
			Assert.Contains("text=\"Tower\"", game.Run("show Canvas/ContractDetails/Content/Name"));
			Assert.Contains("text=\"Clear the site\"", game.Run("show Canvas/ContractDetails/Content/Tasks"));
			// The Tower's TakeJob is disabled because the new profile's level is too low.
			Assert.Contains("[button, disabled]", game.Run("show Canvas/ContractDetails/Content/TakeJob"));

			// The first contract is the Depot; the 2 s wait lets its site appear.
			game.Run("click Canvas/ContractDetails/Content/Back", "click " + List + "ContractItem(Clone)/Details", "click Canvas/ContractDetails/Content/TakeJob", "wait 2");
			var depot = Object.FindObjectsOfType<SpecialBuilding>().First(s => s.name == "Depot");
			Assert.True(depot.owned);
			Assert.NotNull(depot.building);
			Assert.Contains("Name  text=\"Digging\"", TaskBar(game));

			// Dug and cleared by playing: both tasks and the bonus paid, the summary shown.
			int coins = Coins;
			DigPit(game, "Sites/Depot", 4476, 2566);
			// The expected total is 2000 and 1000 for the two tasks plus 300.
			Assert.Equal(coins + 2000 + 1000 + 300, Coins);
			Assert.Contains("Name  text=\"Depot\"", game.Run("show Canvas/ProjectFinished/Content"));
			Assert.True(depot.finished);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ClaimingAQuestOnTheOldMapStartsItOnceAndNotInALockedDistrict()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Questers");
			string tiles = game.Run("click Canvas/OldMapButton", "show " + Tiles);
			// Tile 7, the Harbour in a locked district, has a disabled Buy, and clicking it anyway
			// leaves the area unowned.
			Assert.Contains("[button, disabled]", game.Run("show " + Tiles + "Plot(Clone)[7]/Buy"));
			game.Run("click " + Tiles + "Plot(Clone)[7]/Buy");
			Assert.False(Object.FindObjectsOfType<QuestArea>().First(q => q.name == "Harbour").owned);

			// Tile 6 claims the Yard; the 2 s wait lets its SiteShed appear.
			game.Run("click " + Tiles + "Plot(Clone)[6]/Buy", "wait 2");
			var yard = Object.FindObjectsOfType<QuestArea>().First(q => q.name == "Yard");
			Assert.True(yard.owned);
			Assert.Contains("SiteShed", game.Run("show Quests/Yard"));
			Assert.Contains("Name  text=\"Digging\"", TaskBar(game));

			// Once the Yard is claimed, tile 6's Buy is hidden, so the quest cannot be claimed
			// twice.
			Assert.Contains("is not active", game.Run("click Canvas/OldMapButton", "show " + Tiles + "Plot(Clone)[6]/Buy"));

			// Dug and cleared by playing: the quest pays its tasks, ends and clears its site.
			int coins = Coins;
			// The old map is closed before driving, so the dig runs with the map off screen.
			game.Run("click Canvas/MapOld/Content/Close");
			DigPit(game, "Quests/Yard", 4256, 2566);
			// Each of the two quest tasks pays 1000.
			Assert.Equal(coins + 1000 + 1000, Coins);
			Assert.False(yard.owned);
			// Ending the quest sets a non-zero resetDate.
			Assert.NotEqual(0, yard.resetDate);
			Assert.DoesNotContain("SiteShed", game.Run("show Quests/Yard"));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheGpsRouteIsFoundOnALaterFrameAndEndsAtTheSite()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Drivers");
			// The first task digs: the route leads the Excavator's driver to the site.
			for (int i = 0; i < 3; i++)
			game.Run("click Canvas/Controls/Content/SwitchVehicle");
			// Building and closing the map start navigation toward the new site.
			game.Run("click Canvas/MapButton", "click " + Riverside + "/Buy", "click " + Riverside + "/ChooseProject", "click Canvas/Projects/Content/Build", "click Canvas/Map/Content/Close");
			Assert.True(MapNavigation.GetInstance().isActive);

			game.Run("wait 2");
			// After 2 s the Calculating indicator is hidden, meaning a route was found on a later
			// frame.
			Assert.Contains("is not active", game.Run("show Gps/Calculating"));

			Vector3 site = PlotNamed("Riverside").transform.position;
			// InvariantCulture keeps the decimal point in the move command. The Excavator stops 10
			// m short of the site along z, and that ends navigation.
			game.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "move Excavator {0} 57.5 {1} 0 180 0", site.x, site.z - 10f), "wait 1");
			Assert.False(MapNavigation.GetInstance().isActive);

			// The Yard quest claimed from the base: its route too is found and ends 6 m from it.
			game.Run("move Excavator 4338 57.5 2506", "click Canvas/OldMapButton", "click " + Tiles + "Plot(Clone)[6]/Buy", "wait 3");
			Assert.True(MapNavigation.GetInstance().isActive);
			Assert.Contains("is not active", game.Run("show Gps/Calculating"));
			// z=2560 is 6 m short of the Yard point 2566 used by DigPit, which is close enough to
			// end navigation.
			game.Run("move Excavator 4256 57.5 2560 0 180 0", "wait 1");
			Assert.False(MapNavigation.GetInstance().isActive);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void APanelRunsItsOnEnableAndOnDisableAndBackReopensTheLastOne()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Navigators");
			// Opening the map panel hides the main camera.
			game.Run("click Canvas/MapButton");
			Assert.Null(Camera.main);

			// Opening contract Details deactivates the map and restores the main camera.
			game.Run("click " + List + "ContractItem(Clone)/Details");
			Assert.NotNull(Camera.main);
			Assert.Contains("is not active", game.Run("show Canvas/Map"));

			// Back closes the details and reopens the map list, which hides the main camera again.
			game.Run("click Canvas/ContractDetails/Content/Back");
			Assert.Contains("is not active", game.Run("show Canvas/ContractDetails"));
			Assert.Contains("Riverside lot", game.Run("show " + List));
			Assert.Null(Camera.main);

			game.Run("click Canvas/Map/Content/Close");
			Assert.NotNull(Camera.main);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
