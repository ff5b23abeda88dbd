/*
 * Drives the game through the Game harness to check lot prices, district unlocking by experience,
 * terrain filtering of construction tasks and what a save and re-entry keeps. Each test opens a
 * fresh Game, enters with a new named profile and reaches scene objects by path through Area. It
 * then changes state either directly (Own, StartProject, writing profile data) or through game.Run
 * commands. Ownership checks depend on Own having set both the plot's flag and the profile's plot
 * list.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Takes a payment's answer, as a buy button's script does.</summary>
public class PurchaseReceipt : MonoBehaviour
{
	/// <summary>
	/// answer stays null until one of the two methods below runs, and a later call overwrites an
	/// earlier one.
	/// </summary>
	public string answer;
	void PurchaseSuccessful() { answer = "paid"; }
	void PurchaseFailed() { answer = "failed"; }
}

public class SitesTests
{
	/// <summary>
	/// The path must exist, since the result of Find is used without a null check.
	/// </summary>
	static T Area<T>(string path) where T : OnMapArea { return GameObject.Find(path).GetComponent<T>(); }
	static BuildingProject Project(string name) { return Resources.Load<BuildingProject>("ScriptableObjects/BuildingProjects/" + name); }
	/// <summary>
	/// Read afresh on each access, so it follows whichever profile is current, including after a
	/// re-entry.
	/// </summary>
	static ProfileData Data { get { return Game.Controller.currentProfile.profileData; } }

	static void Own(Plot plot)
	{
		plot.owned = true;
		// Ownership is written in two places, the plot's flag and a matching owned PlotData in the
		// profile, and the save test reads both back.
		Game.Controller.currentProfile.plots.Add(new PlotData { plotObject = plot.plotObj, owned = true });
	}

	static void StartProject(Plot plot, string project)
	{
		// The post-increment passes the current count as this site's number and then advances the
		// profile's counter, so each start in a profile gets the next number.
		plot.Init(Project(project), Data.constructionsStarted++);
	}

	/// <summary>The current task is skipped (the debug Skip); the site moves on after the fade.</summary>
	static void FinishTask(Game game, Building building)
	{
		building.SkipTask(true);
		// The wait lets the fade after the skip finish, so the next task is current before the
		// caller reads it.
		game.Run("wait 1.5");
	}

	[Fact]
	public void AnOwnedLotSellsForLessAndCountsThePhasesBeforeTheCurrentOne()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Pricers");
			var lot = Area<Plot>("Plots/Riverside");
			Assert.Equal(5000, lot.GetPrice(false));
			// Riverside prices at 5000 unowned and 4000 owned.
			Assert.Equal(4000, lot.GetPrice(true));

			Own(lot);
			StartProject(lot, "Shed");
			// Starting the Shed adds nothing yet, because its first task is current and no phase
			// lies before it.
			Assert.Equal(4000, lot.GetPrice(true));
			FinishTask(game, lot.building);

			Assert.Equal("SiteBricks", lot.building.currentTask.scriptableObject.name);
			// With Digging done and SiteBricks current, one phase counts and the owned price goes
			// from 4000 to 6000.
			Assert.Equal(4000 + 2000, lot.GetPrice(true));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ALockedDistrictUnlocksAtItsMinimumExperience()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Climbers");
			var hilltop = Area<Plot>("Plots/Hilltop");
			// 999 is one short of the 1000 that unlocks Hilltop; the Harbour quest area also stays
			// locked at 999.
			Data.skillDigging = 999;
			Assert.False(hilltop.IsUnlocked());
			Assert.False(Area<QuestArea>("Quests/Harbour").IsUnlocked());

			Data.skillDigging = 1000;
			Assert.True(hilltop.IsUnlocked());
			// Reaching the threshold also records Hilltop's district in the profile's unlocked
			// list.
			Assert.Contains(hilltop.district.name, Data.unlockedDistricts);
		}
	}

	[Fact]
	public void TasksForAnotherTerrainAreSkippedUnlessTheProjectIgnoresTerrain()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Surveyors");
			// Restricting SiteWalls to rocky parcels drops it from the Riverside Shed, which keeps
			// the other three tasks.
			Resources.Load<ConstructionTask>("ConstructionTasks/Building/SiteWalls").activePlotTypes = PlotObject.ParcelType.Rocky;

			var riverside = Area<Plot>("Plots/Riverside");
			StartProject(riverside, "Shed");
			Assert.Equal(new[] { "Digging", "SiteBricks", "SiteFinish" }, riverside.building.allTasks.Select(t => t.scriptableObject.name));

			// Project loads the same Shed asset that StartProject passes to Init, so this flag
			// reaches the Hilltop start and SiteWalls is kept.
			Project("Shed").ignoreTerrainType = true;
			var hilltop = Area<Plot>("Plots/Hilltop");
			StartProject(hilltop, "Shed");
			Assert.Equal(new[] { "Digging", "SiteBricks", "SiteWalls", "SiteFinish" }, hilltop.building.allTasks.Select(t => t.scriptableObject.name));
		}
	}

	[Fact]
	public void AnOwnedLotAStartedSiteAContractAndAClaimedQuestSurviveSaveAndReentry()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Keepers");
			var riverside = Area<Plot>("Plots/Riverside");
			Own(riverside);
			StartProject(riverside, "Shed");
			Assert.NotNull(GameObject.Find("Plots/Riverside/" + Scenes.SitePrefabName + "(Clone)"));
			Assert.True(riverside.building.currentTask.isCurrent);
			FinishTask(game, riverside.building);

			// Claiming the Depot and the Yard quest starts their sites; the Yard claim also adds
			// an owned PlotData for its plot.
			Area<SpecialBuilding>("Sites/Depot").Claim();
			var yard = Area<QuestArea>("Quests/Yard");
			yard.Claim();
			Assert.Contains(Game.Controller.currentProfile.plots, p => p.plotObject == yard.plotObj && p.owned);
			game.Run("wait 2");
			Assert.Equal("Digging", Area<SpecialBuilding>("Sites/Depot").building.currentTask.scriptableObject.name);
			Assert.Equal("Digging", yard.building.currentTask.scriptableObject.name);

			// Save and exit, then re-enter the Keepers profile from the list; the waits let each
			// step finish loading.
			game.Run("click Canvas/PauseButton", "click Canvas/Pause/Content/SaveAndExit", "wait 1.5");
			game.Run("click \"Canvas/Profiles/Content/List/Profile Keepers\"", "wait 3");

			// The scene is rebuilt, so the plot and quest area are looked up again instead of
			// reusing the old references.
			riverside = Area<Plot>("Plots/Riverside");
			Assert.True(riverside.owned);
			Assert.Equal("SiteBricks", riverside.building.currentTask.scriptableObject.name);
			Assert.Equal("Digging", Area<SpecialBuilding>("Sites/Depot").building.currentTask.scriptableObject.name);
			yard = Area<QuestArea>("Quests/Yard");
			Assert.True(yard.owned);
			Assert.Equal("Digging", yard.building.currentTask.scriptableObject.name);
			Assert.True(Game.Controller.isGameLoaded);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
