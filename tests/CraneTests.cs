using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The crane sets walls on a lot, and the site crane is delivered to a site and back.</summary>
public class CraneTests
{
	const string List = "Canvas/Map/Content/List/";
	const string Walls = "Plots/Riverside/CraneWalls(Clone)/CraneWalls/Walls/";
	const string Parts = Walls + "CraneWallParts(Clone)/";
	const string Drive = "Canvas/SteeringCotainer/Crane/Drive/";
	const string Work = "Canvas/SteeringCotainer/Crane/Work/";
	const string Dialog = "Canvas/CraneDelivery/Content/";
	// Where the crane stands for its hook to reach a part at the base, or its target on the site.
	const string AtWall1 = "move Crane 4347 57.5 2510", AtWall2 = "move Crane 4353 57.5 2510";
	const string AtTarget1 = "move Crane 4468 57.5 2675", AtTarget2 = "move Crane 4476 57.5 2675";

	static MGNotifications2 Notices { get { return MGNotifications2.GetInstance(); } }
	static int Coins { get { return Game.Controller.currentProfile.profileData.coins; } }
	static bool Sent(MGNotifications2.NotificationTypes type) { return Notices.GetNotifications().Any(n => n.notificationType == type); }
	static SnappableObject Part(string name) { return GameObject.Find(Parts + name).GetComponent<SnappableObject>(); }
	static OnMapArea Riverside { get { return GameObject.Find("Plots/Riverside").GetComponent<OnMapArea>(); } }

	/// <summary>Buys Riverside, starts the crane project (Next until it shows) and drives the Crane (SwitchVehicle until it is driven).</summary>
	static void StartWalls(Game game, string company)
	{
		game.EnterWithNewProfile(company);
		game.Run("click Canvas/MapButton", "click " + List + "LotItem(Clone)/Buy", "click " + List + "LotItem(Clone)/ChooseProject");
		for (int i = 0; i < 9 && !game.Run("show Canvas/Projects/Content/Project/Name").Contains(Scenes.CraneProjectName); i++)
			game.Run("click Canvas/Projects/Content/Next");
		game.Run("click Canvas/Projects/Content/Build", "frames 2");
		for (int i = 0; i < 9 && !(Game.Controller.currentVehicle is Crane); i++)
			game.Run("click Canvas/Controls/Content/SwitchVehicle");
		Notices.ClearNotifications();
	}

	/// <summary>Work mode, then the two leg stages out: the controls turn to Work.</summary>
	internal static void Unfold(Game game)
	{
		game.Run("click " + Drive + "WorkMode", "slide " + Drive + "LegsOut 1", "wait 2.5", "slide " + Drive + "LegsOut 0", "slide " + Drive + "LegsDown -1", "wait 2.5");
	}

	static string Hook(Game game, string crane, string part)
	{
		return game.Run(crane, "touch Crane/Hook " + Parts + part, "part Crane/Hook " + Parts + part, "show Crane/Hook");
	}

	/// <summary>The hooked part carried over to X Y Z beside the crane, then let go.</summary>
	static void SetDown(Game game, string crane, string part, string at)
	{
		game.Run(crane, "move " + Parts + part + " " + at, "frames 3", "click " + Work + "Release");
	}

	[Fact]
	public void TheCraneHooksAWallOnlyInWorkModeAndTheLastWallSetPaysThePhase()
	{
		using (var game = new Game())
		{
			StartWalls(game, "Lifters");
			Assert.DoesNotContain("[hooked", Hook(game, AtWall1, "Wall1"));
			Assert.True(Sent(MGNotifications2.NotificationTypes.CAR_PLUS));

			Unfold(game);
			Assert.Contains("Release", game.Run("show Canvas/SteeringCotainer"));
			Assert.Contains("[hooked Wall1]", Hook(game, AtWall1, "Wall1"));
			SetDown(game, AtTarget1, "Wall1", "4467 57 2681");
			Assert.Contains("50%", game.Run("show Canvas/TopBar/Task/Percent"));
			// The set wall is put away: its target stands in for it.
			Assert.Null(GameObject.Find(Parts + "Wall1"));

			int coins = Coins;
			Assert.Contains("[hooked Wall2]", Hook(game, AtWall2, "Wall2"));
			SetDown(game, AtTarget2, "Wall2", "4475 57 2681");
			game.Run("wait 1");
			// The phase's 2500 and the finish's 10 % bonus.
			Assert.Equal(coins + 2500 + 250, Coins);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheLegStagesUnfoldToWorkAndFoldBackToDrive()
	{
		using (var game = new Game())
		{
			StartWalls(game, "Folders");
			game.Run("click " + Drive + "WorkMode", "slide " + Drive + "LegsOut 1", "wait 2.5");
			// The first stage done leads to the second (LegsDown), still on the Drive controls.
			Assert.Contains("LegsDown", game.Run("show Canvas/SteeringCotainer"));
			game.Run("slide " + Drive + "LegsOut 0", "slide " + Drive + "LegsDown -1", "wait 2.5");
			Assert.Contains("DriveMode", game.Run("show Canvas/SteeringCotainer"));

			game.Run("click " + Work + "DriveMode");
			Assert.True(Sent(MGNotifications2.NotificationTypes.CRANE_TO_MOVING_MODE));
			// The lowering slider left at -1 is dropped to 0 as Drive shows again: the legs stay down until told.
			Assert.Contains("LegsDown  slider=0", game.Run("show Canvas/SteeringCotainer"));
			game.Run("slide " + Drive + "LegsDown 1", "wait 2.5", "slide " + Drive + "LegsDown 0", "slide " + Drive + "LegsOut -1", "wait 2.5");
			Assert.Contains("WorkMode", game.Run("show Canvas/SteeringCotainer"));
			// Folded, the crane drives again: the hook takes nothing.
			Assert.DoesNotContain("[hooked", Hook(game, AtWall1, "Wall1"));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void AWallSnapsWithinAThresholdItLeavesOnlyFurtherOutAndReleasedOffItIsNotSet()
	{
		using (var game = new Game())
		{
			StartWalls(game, "Setters");
			Unfold(game);
			Hook(game, AtWall1, "Wall1");
			game.Run(AtTarget1);
			var target = GameObject.Find(Walls + "WallTarget1");

			// minDistToSnap 0.5: in below 0.475, out beyond 0.525.
			game.Run("move " + Parts + "Wall1 4467 57 2681.45", "frames 2");
			Assert.Equal(target, Part("Wall1").snappedTarget);
			Assert.True(Sent(MGNotifications2.NotificationTypes.CRANE_CARGO_IS_READY_DISCONNECT));
			game.Run("move " + Parts + "Wall1 4467 57 2681.5", "frames 2");
			Assert.Equal(target, Part("Wall1").snappedTarget);
			game.Run("move " + Parts + "Wall1 4467 57 2681.6", "frames 2");
			Assert.Null(Part("Wall1").snappedTarget);

			game.Run("click " + Work + "Release");
			Assert.Contains("0%", game.Run("show Canvas/TopBar/Task/Percent"));
			Assert.True(Part("Wall1").gameObject.activeSelf);
			// Let go off its place, the wall can be hooked again.
			Assert.Contains("[hooked Wall1]", Hook(game, AtTarget1, "Wall1"));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ALaterStagesWallFindsNoPlaceUntilTheStageBeforeIsSet()
	{
		using (var game = new Game())
		{
			StartWalls(game, "Stagers");
			Unfold(game);
			Hook(game, AtWall2, "Wall2");
			Assert.True(Sent(MGNotifications2.NotificationTypes.TOO_HIGH_PREFAB_QUEUE));
			Assert.Null(Part("Wall2").targetPostions);
			game.Run("click " + Work + "Release");

			Hook(game, AtWall1, "Wall1");
			SetDown(game, AtTarget1, "Wall1", "4467 57 2681");
			Hook(game, AtWall2, "Wall2");
			Assert.Equal(new[] { "WallTarget2" }, Part("Wall2").targetPostions.Select(t => t.name));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheSiteCraneIsDeliveredForFiveHundredOncePerBuildingComesBackAndStaysAtTheSiteAfterAReload()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Hoisters");
			game.Run("click Canvas/MapButton", "click " + List + "LotItem(Clone)/Buy", "click " + List + "LotItem(Clone)/ChooseProject", "click Canvas/Projects/Content/Build", "frames 2");
			// Driving the Pickup: no Deliver button.
			Assert.DoesNotContain("Deliver", game.Run("show Canvas/Controls/Content/StaticCrane"));

			game.Run("click Canvas/DealerButton", "click Canvas/Dealer/Content/Vehicles/VehicleCard(Clone)[3]/Buy", "click Canvas/Dealer/Content/Close", "frames 2");
			var crane = (StaticCrane)Game.Controller.currentVehicle;
			Vector3 atBase = crane.transform.position;
			int coins = Coins;

			// The base row with the crane at the base does nothing.
			game.Run("click Canvas/Controls/Content/StaticCrane/Deliver", "click " + Dialog + "Confirm", "wait 1.5");
			Assert.Equal(atBase, crane.transform.position);

			game.Run("click Canvas/Controls/Content/StaticCrane/Deliver", "click " + Dialog + "List/SiteRow(Clone)");
			Assert.Contains("500", game.Run("show " + Dialog + "Cost"));
			game.Run("click " + Dialog + "Confirm", "wait 1.5");
			Assert.Equal(coins - 500, Coins);
			Assert.True(crane.isUnpacked);
			Assert.Equal(Riverside, crane.currentArea);
			Assert.True(Vector3.Distance(Riverside.staticVehiclePosition.position, crane.transform.position) < 1f);
			// Unpacked at the site it lifts as a crane: its hook takes a part, and its Work controls let it go.
			Assert.Contains("[hooked Bricks1]", game.Run("touch StaticCrane(Clone)/Hook Bricks1", "part StaticCrane(Clone)/Hook Bricks1", "show StaticCrane(Clone)/Hook"));
			Assert.DoesNotContain("[hooked", game.Run("click Canvas/SteeringCotainer/StaticCrane/Release", "show StaticCrane(Clone)/Hook"));

			game.Run("click Canvas/Controls/Content/StaticCrane/Deliver", "click " + Dialog + "Confirm", "wait 1.5");
			Assert.Equal(atBase, crane.transform.position);
			Assert.Null(Riverside.GetCurrentStaticVehicle());

			game.Run("click Canvas/Controls/Content/StaticCrane/Deliver", "click " + Dialog + "List/SiteRow(Clone)");
			Assert.Contains("Cost  text=\"0\"", game.Run("show " + Dialog + "Cost"));
			game.Run("click " + Dialog + "Confirm", "wait 1.5");
			Assert.Equal(coins - 500, Coins);
			Assert.Equal(crane, Riverside.GetCurrentStaticVehicle());

			game.Run("click Canvas/PauseButton", "click Canvas/Pause/Content/SaveAndExit", "wait 1.5", "click \"Canvas/Profiles/Content/List/Profile Hoisters\"", "wait 3");
			crane = Object.FindObjectOfType<StaticCrane>();
			Assert.Equal(crane, Riverside.GetCurrentStaticVehicle());
			Assert.True(crane.isUnpacked);
			Assert.Equal(coins - 500, Coins);
			Assert.Empty(Engine.Exceptions);
		}
	}
	[Fact]
	public void TheDeliveryIsChargedOncePerBuilding()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Haulers");
			// Two lots with a building each: Hilltop given a site as a loaded profile would, Riverside bought and started.
			var hilltop = GameObject.Find("Plots/Hilltop").GetComponent<Plot>();
			hilltop.owned = true;
			Game.Controller.currentProfile.plots.Add(new PlotData { plotObject = hilltop.plotObj, owned = true });
			hilltop.Init(Resources.Load<BuildingProject>("ScriptableObjects/BuildingProjects/Shed"), Game.Controller.currentProfile.profileData.constructionsStarted++);
			game.Run("click Canvas/MapButton", "click " + List + "LotItem(Clone)/Buy", "click " + List + "LotItem(Clone)/ChooseProject", "click Canvas/Projects/Content/Build", "frames 2");
			game.Run("click Canvas/DealerButton", "click Canvas/Dealer/Content/Vehicles/VehicleCard(Clone)[3]/Buy", "click Canvas/Dealer/Content/Close", "frames 2");
			int coins = Coins;

			foreach (var row in new[] { "SiteRow(Clone)", "SiteRow(Clone)[2]", "SiteRow(Clone)" })
				game.Run("click Canvas/Controls/Content/StaticCrane/Deliver", "click " + Dialog + "List/" + row, "click " + Dialog + "Confirm", "wait 1.5");
			Assert.Equal(coins - 1000, Coins);
			Assert.Equal(Game.Controller.currentVehicle, Riverside.GetCurrentStaticVehicle());
			Assert.Null(hilltop.GetCurrentStaticVehicle());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
