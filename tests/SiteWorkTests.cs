/*
 * Plays the small house on the Riverside lot through its phases by moving pieces in the scene,
 * operating the Flatbed and the Crane, and using the debug skip, and checks the task box, the
 * coins and the finish summary. The helpers share the flow: StartHouse enters a new profile and
 * starts the build, Deliver and DeliverAll fill the delivery area, DriveFlatbed and Carry move
 * pieces on the bed, and SetFrame places the frame with the crane. Money is checked as a
 * difference from a value read before each phase, and a phase pays only its share of progress. The
 * last test covers notification rules: sends are dropped before a game is loaded, at most six are
 * kept, and a repeat is refused for ten seconds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SiteWorkTests
{
	/// <summary>
	/// Scene paths; Area is the house's delivery area, and Platforms is the command that toggles
	/// the flatbed's bed open or closed.
	/// </summary>
	const string List = "Canvas/Map/Content/List/";
	const string Site = "Plots/Riverside/SmallHouse(Clone)";
	const string Area = Site + "/DeliverMaterials/DeliveryArea";
	const string Platforms = "click Canvas/SteeringCotainer/Flatbed/Platforms";

	static MGNotifications2 Notices { get { return MGNotifications2.GetInstance(); } }
	static int Coins { get { return Game.Controller.currentProfile.profileData.coins; } }
	static Building House { get { return GameObject.Find(Site).GetComponent<Building>(); } }
	/// <summary>
	/// The task name and its percent from the top bar, joined into one string.
	/// </summary>
	static string Task(Game game) { return game.Run("show Canvas/TopBar/Task/Name", "show Canvas/TopBar/Task/Percent"); }

	/// <summary>Buys the Riverside lot and starts the small house on it (the third project).</summary>
	static void StartHouse(Game game, string company)
	{
		game.EnterWithNewProfile(company);
		// The notices are the session's (their repeat block runs on the clock): none from an earlier run.
		Notices.ClearNotifications();
		// Next is clicked twice, so the third project is the one built.
		game.Run("click Canvas/MapButton", "click " + List + "LotItem(Clone)/Buy", "click " + List + "LotItem(Clone)/ChooseProject",
			"click Canvas/Projects/Content/Next", "click Canvas/Projects/Content/Next", "click Canvas/Projects/Content/Build", "frames 2");
	}

	/// <summary>Carries a loose piece into the delivery area and lets it go there.</summary>
	static string Deliver(Game game, string piece, float x)
	{
		// Places the piece at x, 57, 2675 and reports its contact with the delivery area; the
		// command output is returned.
		return game.Run("move " + piece + " " + x + " 57 2675", "touch " + Area + " " + piece);
	}

	/// <summary>
	/// These five pieces are the whole list the task needs, since each one counts 20% in the
	/// delivery test.
	/// </summary>
	static void DeliverAll(Game game)
	{
		Deliver(game, "Bricks1", 4479);
		Deliver(game, "Bricks2", 4480);
		Deliver(game, "RoofTiles", 4481);
		Deliver(game, "Planks1", 4482);
		Deliver(game, "Planks2", 4483);
	}

	/// <summary>Drives the Flatbed (SwitchVehicle until it is driven) and opens its bed.</summary>
	static void DriveFlatbed(Game game)
	{
		// At most 12 switches; the loop stops as soon as a Flatbed is driven, and the bed is
		// toggled either way.
		for (int i = 0; i < 12 && !(Game.Controller.currentVehicle is Flatbed); i++)
			game.Run("click Canvas/Controls/Content/SwitchVehicle");
		game.Run(Platforms);
	}

	/// <summary>Drives the Crane, unfolds it, hooks the frame's part and carries it onto its target, then lets it go.</summary>
	static void SetFrame(Game game)
	{
		const string Part = Site + "/WoodenWalls/Frame/FramePart";
		for (int i = 0; i < 12 && !(Game.Controller.currentVehicle is Crane); i++)
			game.Run("click Canvas/Controls/Content/SwitchVehicle");
		CraneTests.Unfold(game);
		// Hooks the part at 4463, swings the crane to 4471/2670, releases it after three frames
		// and waits 2 s.
		game.Run("move Crane 4463 57.5 2676", "touch Crane/Hook " + Part, "move Crane 4471 57.5 2670", "frames 3",
			"click Canvas/SteeringCotainer/Crane/Work/Release", "wait 2");
	}

	/// <summary>A piece onto the open bed, the bed closed (it fastens after 1 s), the piece carried to X Y Z, the bed opened there.</summary>
	static string Carry(Game game, string piece, string to)
	{
		// Returns the pause panel's notifications captured while the piece sits at its target on
		// the closed bed, so callers can check the in-place notice.
		return game.Run("move " + piece + " 4446 59 2650", "touch Flatbed/Cargo " + piece, Platforms, "wait 1.5",
			"move " + piece + " " + to, "frames 2", "click Canvas/PauseButton", "show Canvas/Pause/Content/Notifications", "click Canvas/Pause/Content/Resume",
			Platforms, "part Flatbed/Cargo " + piece, "wait 3");
	}

	[Fact]
	public void DeliveredMaterialsCountUpToAHundredPercentButNotAnUnlistedProductOrASurplus()
	{
		using (var game = new Game())
		{
			StartHouse(game, "Deliverers");
			Assert.Contains("Deliver materials", Task(game));
			// A copy of Bricks1 named Bricks3 is a surplus piece beyond what the task needs.
			Object.Instantiate(GameObject.Find("Bricks1")).name = "Bricks3";
			Deliver(game, "Bricks1", 4479);
			// One of the five needed pieces gives 20%.
			Assert.Contains("20%", Task(game));
			// Carried through the area on the closed bed and let go outside it: not delivered.
			DriveFlatbed(game);
			// Planks1 touches and then leaves the area while still on the bed, and is let go
			// outside it, so the percent does not change.
			game.Run("move Planks1 4446 59 2650", "touch Flatbed/Cargo Planks1", Platforms, "wait 1.5", "move Planks1 4482 57 2675",
				"touch " + Area + " Planks1", "move Planks1 4446 59 2650", "part " + Area + " Planks1", Platforms, "part Flatbed/Cargo Planks1", "wait 3");
			Assert.Contains("20%", Task(game));
			// Pipes is not listed and Bricks3 is a surplus, so of these three only Bricks2 counts:
			// 40%.
			Deliver(game, "Pipes", 4483);
			Deliver(game, "Bricks2", 4480);
			Deliver(game, "Bricks3", 4481);
			Assert.Contains("40%", Task(game));

			Deliver(game, "RoofTiles", 4481);
			Deliver(game, "Planks1", 4482);
			Deliver(game, "Planks2", 4483);
			// The last three needed pieces bring the task to 100%, and the progress line shows the
			// same.
			Assert.Contains("100%", Task(game));
			Assert.Contains("100%", game.Run("show Canvas/Progress"));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheNextTaskWaitsWhileAnUnwantedProductLiesInTheAreaThenPaysThePhasePrice()
	{
		using (var game = new Game())
		{
			StartHouse(game, "Payers");
			int before = Coins;
			Deliver(game, "Pipes", 4483);
			DeliverAll(game);
			// Everything is delivered, but Pipes lies in the area, so after 3 s the task is still
			// open and nothing is paid.
			game.Run("wait 3");
			Assert.Contains("Deliver materials", Task(game));
			Assert.Equal(before, Coins);
			Assert.Contains("1 x Pipes is not needed for this task.", game.Run("click Canvas/PauseButton", "show Canvas/Pause/Content/Notifications", "click Canvas/Pause/Content/Resume"));

			// Moving Pipes out of the area lets the task finish: 1000 is paid and also booked in
			// the house's income stats and in the profile's revenue pref.
			game.Run("move Pipes 4471 57 2656", "part " + Area + " Pipes", "wait 2");
			Assert.Equal(before + 1000, Coins);
			Assert.Equal(1000, House.stats.tasksIncome["Deliver materials"]);
			Assert.Equal(1000, PlayerPrefs.GetInt(Game.Controller.currentProfile.profileID + "revenue"));
			string task = Task(game);
			Assert.Contains("Wooden walls", task);
			// The next phase, Wooden walls, starts at 0%.
			Assert.Contains("0%", task);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheCraneSetsTheFrameAndTheFlatbedSetsBricksAtTheGhostsButNotAPieceReleasedOutOfRange()
	{
		using (var game = new Game())
		{
			StartHouse(game, "Bricklayers");
			DeliverAll(game);
			game.Run("wait 2");
			int before = Coins;
			SetFrame(game);
			Assert.Contains("Build walls", Task(game));
			// Setting the frame finishes Wooden walls, paying 2000, and Build walls follows.
			Assert.Equal(before + 2000, Coins);
			before = Coins;
			DriveFlatbed(game);

			// Bricks1 released at 4467/2671 is in place and gives 50%.
			Assert.Contains("The cargo is in place and can be unhooked.", Carry(game, "Bricks1", "4467 57 2671"));
			Assert.Contains("50%", Task(game));
			// At 4475/2664 Bricks2 is out of range: the percent stays 50% and the piece still
			// exists.
			Carry(game, "Bricks2", "4475 57 2664");
			Assert.Contains("50%", Task(game));
			Assert.NotNull(GameObject.Find("Bricks2"));

			// The same piece placed at 4475/2671 completes the walls, which pay 2000 and move the
			// task to Roof.
			Carry(game, "Bricks2", "4475 57 2671");
			game.Run("wait 1");
			Assert.Contains("Roof", Task(game));
			Assert.Equal(before + 2000, Coins);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheDebugSkipNeedsASelectedSiteAndPaysOnlyTheProgressMade()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Skippers");
			int before = Coins;
			// With no site selected, Skip pays nothing and leaves no construction selected.
			game.Run("click Canvas/Debug/Debug", "click Canvas/Debug/Buttons/Skip", "wait 2");
			Assert.Equal(before, Coins);
			Assert.Null(Game.Controller.currentSelectedConsruction);

			game.Run("click Canvas/MapButton", "click " + List + "LotItem(Clone)/Buy", "click " + List + "LotItem(Clone)/ChooseProject",
				"click Canvas/Projects/Content/Next", "click Canvas/Projects/Content/Next", "click Canvas/Projects/Content/Build", "frames 2");
			before = Coins;
			Deliver(game, "Bricks1", 4479);
			Deliver(game, "Planks1", 4482);
			game.Run("click Canvas/Debug/Buttons/Skip", "wait 2");
			// Two of five pieces give 40%, and Skip pays 40% of the 1000 phase price, 400, before
			// moving on to Wooden walls.
			Assert.Equal(before + 400, Coins);
			Assert.Contains("Wooden walls", Task(game));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheFinishPaysTheBonusShowsTheSummaryAndHidesTheTaskBox()
	{
		using (var game = new Game())
		{
			StartHouse(game, "Finishers");
			// A special site's summary was shown before: its money must not come back on the lot's.
			var depot = GameObject.Find("Sites/Depot").GetComponent<SpecialBuilding>();
			// A summary for the Depot with a 999 crane rental is shown and closed first; it must
			// not appear in the house's summary later.
			depot.stats = new BuildingStats { moneySpent = { { "Crane rental", 999 } } };
			EventsManager.GetInstance().ProjectFinished(depot);
			Assert.Contains("Crane rental", game.Run("click Canvas/ProjectFinished/Content/Details", "show Canvas/ProjectFinished/Details/Stats"));
			game.Run("click Canvas/ProjectFinished/Details/Back", "click Canvas/ProjectFinished/Content/Continue");
			DeliverAll(game);
			// The delivery finishes on its own, then the two skips pass Wooden walls and Build
			// walls at 0%, paying nothing, which leaves Roof.
			game.Run("wait 2", "click Canvas/Debug/Debug", "click Canvas/Debug/Buttons/Skip", "wait 2", "click Canvas/Debug/Buttons/Skip", "wait 2");
			Assert.Contains("Roof", Task(game));
			int before = Coins;
			DriveFlatbed(game);
			Carry(game, "RoofTiles", "4471 61 2677");
			game.Run("wait 1");

			// The roof phase pays 1500 and the finish adds a bonus of 250.
			Assert.Equal(before + 1500 + 250, Coins);
			string summary = game.Run("wait 3", "show Canvas/ProjectFinished/Content");
			Assert.Contains("Name  text=\"SmallHouse\"", summary);
			Assert.Contains("Description  text=\"A small brick house with a tiled roof.\"", summary);
			Assert.Equal(5, summary.Split('\n').Count(l => l.Contains("Profit(Clone)")));
			Assert.Contains("Value  text=\"1500\"", summary);
			Assert.Contains("Value  text=\"250\"", summary);
			// 1000 for delivery, nothing for the two skipped phases, 1500 for the roof and the 250
			// bonus add up to 2750.
			Assert.Contains("Total  text=\"2750\"", summary);
			string stats = game.Run("click Canvas/ProjectFinished/Content/Details", "show Canvas/ProjectFinished/Details/Stats");
			Assert.Contains("Stat(Clone)", stats);
			Assert.DoesNotContain("Crane rental", stats);
			// After the finish, the task box is gone from the top bar.
			Assert.DoesNotContain("Task", game.Run("show Canvas/TopBar"));
			Assert.Null(GameObject.Find("Pipes"));
			// Pipes, never used, is removed from the map and listed in the warehouse again.
			Assert.Contains(Game.Controller.currentProfile.products, p => p.product.name == "Pipes" && p.location == ProductData.ProductLocation.WAREHOUSE);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheProgressLineTakesASpecialSitesPercentWhichHasNoTask()
	{
		using (var game = new Game())
		{
			StartHouse(game, "Specials");
			// Progress for a special site with id -1 and no task: the progress line shows 50% and
			// keeps the current task's name.
			EventsManager.GetInstance().ConstructionProgressFun(-1, 0.5f, null);
			string progress = game.Run("show Canvas/Progress");
			Assert.Contains("Deliver materials", progress);
			Assert.Contains("50%", progress);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void NoticesAreDroppedBeforeGameLoadedKeptSixAndARepeatIsRefusedForTenSeconds()
	{
		using (var game = new Game())
		{
			Notices.ClearNotifications();
			Notices.SendNotification(MGNotifications2.NotificationTypes.LOT_WAS_BOUGHT);
			// Before a game is loaded, a notification is dropped and the count stays 0.
			Assert.Equal(0, Notices.GetNotificationCount());

			game.EnterWithNewProfile("Noticers");
			Notices.ClearNotifications();
			for (int i = 0; i < 8; i++)
				Notices.SendNotification(MGNotifications2.NotificationTypes.ACHIEVEMENT, null, "award " + i);
			Notices.SendNotification(MGNotifications2.NotificationTypes.CANT_CLOSE);
			var kept = Notices.GetNotifications().Select(n => n.GetText()).ToArray();
			Assert.Equal(6, kept.Length);
			Assert.Equal("Achievement unlocked: AWARD 3", kept[0]);
			// Eight awards and one CANT_CLOSE make nine; only the newest six are kept, so awards 3
			// to 7 and then CANT_CLOSE, with the award text upper-cased.
			Assert.Equal("The flatbed can't be closed now.", kept[5]);

			Notices.SendNotification(MGNotifications2.NotificationTypes.CANT_CLOSE);
			// A repeat of the same type within ten seconds is refused.
			Assert.Single(Notices.GetNotifications(), n => n.notificationType == MGNotifications2.NotificationTypes.CANT_CLOSE);
			// Moving the kept notice's date back by 11 s makes the next repeat be accepted.
			Notices.GetNotifications().Last().date = Notices.GetNotifications().Last().date.AddSeconds(-11);
			Notices.SendNotification(MGNotifications2.NotificationTypes.CANT_CLOSE);
			Assert.Equal(2, Notices.GetNotifications().Count(n => n.notificationType == MGNotifications2.NotificationTypes.CANT_CLOSE));

			string pause = game.Run("click Canvas/PauseButton", "show Canvas/Pause/Content/Notifications");
			Assert.Contains("AWARD 7", pause);
			// The pause panel lists the kept notices, so award 7 appears and the dropped award 3
			// does not.
			Assert.DoesNotContain("AWARD 3", pause);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
