/*
 * Drives a game session through text commands (click, show, move, touch, slide, wait, frames) and
 * asserts on the printed output, the profile's coins and the scene's objects. Each test opens its
 * own Game in a using block and first enters a new profile. StartClearing, Drive, Break and Roll
 * chain these commands into the steps of a job: buy a lot and choose a project, switch vehicles,
 * then move a tool through fixed positions. Most tests end by checking that Engine.Exceptions
 * stayed empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The clearing (jackhammer, then the loader's rolling) and the multi-part contract.</summary>
public class ClearingTests
{
	/// <summary>
	/// Prefix of the map's list rows; item names such as "LotItem(Clone)/Buy" are appended to it.
	/// </summary>
	const string List = "Canvas/Map/Content/List/";
	const string Bucket = "Excavator/Body/MainArm/SmallArm/ToolParent/Bucket";
	const string Jackhammer = "Excavator/Body/MainArm/SmallArm/ToolParent/Jackhammer(Clone)";
	const string ChangeTool = "click Canvas/SteeringCotainer/Excavator/ChangeTool";
	const string BucketLever = "Canvas/SteeringCotainer/Excavator/Working/Bucket";

	/// <summary>
	/// Tests take this before a stage and compare against it afterwards, so only the coins paid
	/// during the test are counted.
	/// </summary>
	static int Coins { get { return Game.Controller.currentProfile.profileData.coins; } }
	/// <summary>
	/// Returns the two show outputs together; assertions search them for substrings such as
	/// text="61%".
	/// </summary>
	static string Task(Game game) { return game.Run("show Canvas/TopBar/Task/Name", "show Canvas/TopBar/Task/Percent"); }

	/// <summary>Buys the Riverside lot and starts the clearing on it (Next until the panel shows it).</summary>
	static void StartClearing(Game game, string company)
	{
		game.EnterWithNewProfile(company);
		game.Run("click Canvas/MapButton", "click " + List + "LotItem(Clone)/Buy", "click " + List + "LotItem(Clone)/ChooseProject");
		// At most ten clicks on Next; if "Clearing" never appears, the loop stops and Build is
		// clicked on whatever project is shown.
		for (int i = 0; i < 10 && !game.Run("show Canvas/Projects/Content/Project/Name").Contains("\"Clearing\""); i++)
			game.Run("click Canvas/Projects/Content/Next");
		game.Run("click Canvas/Projects/Content/Build", "click Canvas/Map/Content/Close", "frames 2");
	}

	static void Drive<T>(Game game) where T : Vehicle
	{
		// Gives up after ten switches; the IsType assertion then fails the test instead of driving
		// the wrong vehicle.
		for (int i = 0; i < 10 && !(Game.Controller.currentVehicle is T); i++)
			game.Run("click Canvas/Controls/Content/SwitchVehicle");
		Assert.IsType<T>(Game.Controller.currentVehicle);
	}

	static string Notices(Game game)
	{
		// Pauses, reads the notifications and resumes, returning the output of all three commands.
		return game.Run("click Canvas/PauseButton", "show Canvas/Pause/Content/Notifications", "click Canvas/Pause/Content/Resume");
	}

	/// <summary>The jackhammer held over a 3 x 3 pattern across the 2 x 2 m slab (top at 57.35; the drill hangs 1 m below the tool).</summary>
	static void Break(Game game)
	{
		// Nine positions, 0.75 m apart on each axis; with the tool at 58.5 the drill sits at 57.5,
		// 0.15 m above the slab's top.
		foreach (var x in new[] { "4470.25", "4471", "4471.75" })
			foreach (var z in new[] { "2675.25", "2676", "2676.75" })
				game.Run("move " + Jackhammer + " " + x + " 58.5 " + z);
	}

	/// <summary>Moves the loader so its shovel (3.5 m ahead of it) goes from z = from to z = to, half a metre a step.</summary>
	static void Roll(Game game, float from, float to)
	{
		// The sign of the step follows the direction and the loop includes to: Roll(2674, 2675.5)
		// moves the loader to z 2670.5, 2671, 2671.5 and 2672.
		float step = from < to ? 0.5f : -0.5f;
		for (float z = from; step > 0 ? z <= to : z >= to; z += step)
			game.Run("move Loader 4471 57.05 " + (z - 3.5f));
	}

	[Fact]
	public void TheJackhammerBreaksTheSlabAndTheLoaderRollsTheDebris()
	{
		using (var game = new Game())
		{
			StartClearing(game, "Breakers");
			int coins = Coins;
			Drive<Excavator>(game);
			// First press fits the jackhammer, so no mismatch notice is expected yet.
			game.Run(ChangeTool);
			Assert.DoesNotContain("This tool doesn't fit the task.", Notices(game));
			// Mistake: back to the bucket on the Bulldoze task.
			game.Run(ChangeTool);
			Assert.Contains("This tool doesn't fit the task.", Notices(game));
			// Third press puts the jackhammer back for the breaking.
			game.Run(ChangeTool);

			Break(game);
			Assert.Contains("100%", Task(game));
			game.Run("wait 2");
			Assert.Contains("text=\"Rolling\"", Task(game));
			// The breaking stage alone pays 1500.
			Assert.Equal(coins + 1500, Coins);

			Drive<Loader>(game);
			Roll(game, 2674f, 2675.5f);
			Assert.Contains("text=\"61%\"", Task(game));
			Assert.Contains("text=\"37%\"", game.Run("show Canvas/TopBar/Cargo/Text"));
			Roll(game, 2676f, 2678f);
			game.Run("wait 2");
			// Rolling adds 1000 and then 250 to the 1500 already paid.
			Assert.Equal(coins + 1500 + 1000 + 250, Coins);
			Assert.Contains("Clearing", game.Run("show Canvas/ProjectFinished/Content/Name"));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheJackhammerSkipsSlabVertsAlreadyAtZero()
	{
		using (var game = new Game())
		{
			StartClearing(game, "Hammerers");
			Drive<Excavator>(game);
			game.Run(ChangeTool, "move " + Jackhammer + " 4471 58.5 2676");
			var slab = Object.FindObjectOfType<BulldozingGround>();
			// Snapshot after a single drill position; five more frames at the same spot must not
			// change it or the debris sum.
			ushort crushed = slab.crushedVerts;
			float debris = slab.otherGround.verts.Sum(v => v.z);
			Assert.True(crushed > 0);

			game.Run("frames 5");
			Assert.Equal(crushed, slab.crushedVerts);
			Assert.Equal(debris, slab.otherGround.verts.Sum(v => v.z));
			Assert.Equal(0f, slab.verts.Min(v => v.z));
			// A long ground's 18th row of fragments (y 17) keeps its own index.
			var part = slab.UshortIntoPartIndexes(slab.PartIndexesIntoUshort(1, 17));
			Assert.Equal((17, 1), (part.Key, part.Value));
		}
	}

	[Fact]
	public void TheLoaderRollsOnlyDrivingAlongItsShovelsMinusUp()
	{
		using (var game = new Game())
		{
			StartClearing(game, "Rollers");
			Drive<Excavator>(game);
			game.Run(ChangeTool);
			Break(game);
			game.Run("wait 2");
			Drive<Loader>(game);

			// Backwards: the shovel's -up points ahead, so nothing is rolled.
			Roll(game, 2678f, 2674f);
			Assert.Contains("text=\"0%\"", Task(game));
			Assert.Equal(0f, Object.FindObjectOfType<RollingTool>().quantity);

			Roll(game, 2674f, 2678f);
			Assert.Contains("text=\"100%\"", Task(game));
			Assert.True(Object.FindObjectOfType<RollingTool>().quantity > 0f);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheContractsPartsShareOneGroundAndOneDigReachesEveryPart()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Terracers");
			string site = game.Run("click Canvas/MapButton", "click " + List + "ContractItem(Clone)[3]/Details", "click Canvas/ContractDetails/Content/TakeJob", "wait 2", "show Sites/Terraces");
			Assert.Contains("TerraceA(Clone)", site);
			Assert.Contains("TerraceB(Clone)", site);
			var parts = Object.FindObjectsOfType<BuildingGroundProxyReceiver>();
			Assert.Equal(2, parts.Length);
			// Both receivers must point at the very same BuildingGroundProxy instance under
			// Sites/Terraces.
			Assert.All(parts, p => Assert.Same(GameObject.Find("Sites/Terraces/Ground").GetComponent<BuildingGroundProxy>(), p.ground));

			// One stroke where the two terraces meet.
			Drive<Excavator>(game);
			game.Run("move " + Bucket + " 4196 58.65 2396");
			// The three bucket triggers are touched with the shared ground in this order before
			// the stroke.
			foreach (var trigger in new[] { "FinishTrigger", "DigTrigger", "Enter" })
				game.Run("touch " + Bucket + "/" + trigger + " Sites/Terraces/Ground");
			game.Run("slide " + BucketLever + " -1", "wait 3.6", "slide " + BucketLever + " 0");

			// The stroke must leave both parts between 85% and 99.9%, so neither one finishes.
			Assert.All(parts, p => Assert.InRange(p.build.currentTaskDonePercentage, 0.85f, 0.999f));
			Assert.Contains("Percent  text=\"94%\"", game.Run("show Canvas/Progress"));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ATerraceFinishingLocksItsVertsOnTheSharedGroundAndPaysAndTheLastEndsTheContract()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Finishers");
			game.Run("click Canvas/MapButton", "click " + List + "ContractItem(Clone)[3]/Details", "click Canvas/ContractDetails/Content/TakeJob", "wait 2");
			var ground = GameObject.Find("Sites/Terraces/Ground").GetComponent<BuildingGroundProxy>();
			var terraceA = GameObject.Find("Sites/Terraces/TerraceA(Clone)").GetComponent<Building>();
			var terraceB = GameObject.Find("Sites/Terraces/TerraceB(Clone)").GetComponent<Building>();
			int coins = Coins;

			// A stroke inside TerraceA alone.
			Drive<Excavator>(game);
			game.Run("move " + Bucket + " 4193.5 58.65 2396");
			foreach (var trigger in new[] { "FinishTrigger", "DigTrigger", "Enter" })
				game.Run("touch " + Bucket + "/" + trigger + " Sites/Terraces/Ground");
			game.Run("slide " + BucketLever + " -1", "wait 3.6", "slide " + BucketLever + " 0", "wait 2");

			Assert.NotEmpty(terraceA.buildingVerts);
			Assert.All(terraceA.buildingVerts, v => Assert.False(ground.IsUnlocked(v)));
			Assert.Equal(coins + 2000, Coins);
			Assert.NotNull(GameObject.Find("Sites/Terraces/TerraceB(Clone)"));

			// Saved and entered again (the shared ground's heights load for a few frames): TerraceA stays finished.
			game.Run("click Canvas/PauseButton", "click Canvas/Pause/Content/SaveAndExit", "wait 1", "click \"Canvas/Profiles/Content/List/Profile Finishers\"", "wait 1");
			terraceB = GameObject.Find("Sites/Terraces/TerraceB(Clone)").GetComponent<Building>();
			Assert.True(GameObject.Find("Sites/Terraces/TerraceA(Clone)").GetComponent<Building>().finished);

			// TerraceB's pit reported dug (its receiver's progress): the contract pays it, then its bonus and summary.
			terraceB.JobProgress(1f, terraceB.currentTask.task);
			game.Run("wait 2");
			// Each terrace pays 2000, and finishing the contract adds 400.
			Assert.Equal(coins + 4000 + 400, Coins);
			Assert.Contains("Total  text=\"4400\"", game.Run("wait 3", "show Canvas/ProjectFinished/Content"));
			// Once the contract ends, the shared ground is gone from the scene.
			Assert.Null(GameObject.Find("Sites/Terraces/Ground"));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
