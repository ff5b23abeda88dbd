/*
 * Tests of the earthworks on the Riverside Foundation. Most tests build the site through the
 * menus, then drive the Excavator's bucket: they move it, touch or part its triggers against the
 * dig ground, and slide the bucket lever. They then read the progress text, the scoop's fields,
 * the truck's cargo and the coins. StartFoundation must run first. Dig puts the bucket into the
 * ground and closes it; Empty pulls it out and opens it over the truck. The last two tests call
 * ReceiveLoad on the truck and the DirtFactory directly, with no menus involved.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The earthworks: digging the Foundation with the Excavator's bucket, trucking the dirt to the DirtFactory, the tools.</summary>
public class EarthTests
{
	/// <summary>
	/// Bucket is found under the excavator's arm. Its trigger children are touched against Ground,
	/// the Foundation's digging ground.
	/// </summary>
	const string Bucket = "Excavator/Body/MainArm/SmallArm/ToolParent/Bucket";
	const string Ground = "Plots/Riverside/Foundation(Clone)/Digging/Ground";
	const string BucketLever = "Canvas/SteeringCotainer/Excavator/Working/Bucket";
	static ProfileData Data { get { return Game.Controller.currentProfile.profileData; } }
	/// <summary>
	/// These lookups search the scene by path on every read, so each test gets the objects of its
	/// own fresh run.
	/// </summary>
	static ExcavatorScoop Scoop { get { return GameObject.Find(Bucket).GetComponent<ExcavatorScoop>(); } }
	static DumpTruck Truck { get { return GameObject.Find("DumpTruck").GetComponent<DumpTruck>(); } }
	static Building Site { get { return GameObject.Find("Plots/Riverside").GetComponent<Plot>().building; } }
	static string Percent(Game game) { return game.Run("show Canvas/TopBar/Task/Percent"); }

	/// <summary>A new profile buys Riverside, builds the Foundation (the fourth project) and drives the Excavator.</summary>
	static void StartFoundation(Game game, string company)
	{
		game.EnterWithNewProfile(company);
		// Next is clicked three times to step from the first project to the fourth.
		game.Run("wait 1", "click Canvas/MapButton", "click Canvas/Map/Content/List/LotItem(Clone)/Buy", "click Canvas/Map/Content/List/LotItem(Clone)/ChooseProject",
			"click Canvas/Projects/Content/Next", "click Canvas/Projects/Content/Next", "click Canvas/Projects/Content/Next", "click Canvas/Projects/Content/Build", "wait 2");
		// The Excavator is reached by a fixed count of three switches, not by checking the current
		// vehicle, so this depends on the vehicles' order.
		game.Run("click Canvas/Controls/Content/SwitchVehicle", "click Canvas/Controls/Content/SwitchVehicle", "click Canvas/Controls/Content/SwitchVehicle");
	}

	static void Triggers(Game game, string command)
	{
		// Touching goes FinishTrigger, DigTrigger, Enter, and parting goes the reverse way, so the
		// trigger touched last is the first one let go.
		foreach (var trigger in command == "touch" ? new[] { "FinishTrigger", "DigTrigger", "Enter" } : new[] { "Enter", "DigTrigger", "FinishTrigger" })
			game.Run(command + " " + Bucket + "/" + trigger + " " + Ground);
	}

	/// <summary>The bucket sinks in at (x, y, z), turns closed for the seconds given and stops.</summary>
	static void Dig(Game game, string at, float seconds)
	{
		game.Run("move " + Bucket + " " + at);
		Triggers(game, "touch");
		// A lever value of -1 closes the bucket for the given time, and 0 stops it.
		game.Run("slide " + BucketLever + " -1", "wait " + seconds, "slide " + BucketLever + " 0");
	}

	/// <summary>Out of the pit, lifted over the truck, opened for the seconds given.</summary>
	static void Empty(Game game, float seconds)
	{
		Triggers(game, "part");
		// The bucket is held 4 m above the truck (y 61 against 57), and a lever value of 1 opens
		// it. The final wait lets the load fall in before anything is checked.
		game.Run("move " + Bucket + " 4471 61 2676", "move DumpTruck 4471 57 2676", "slide " + BucketLever + " 1", "wait " + seconds, "slide " + BucketLever + " 0", "wait 3");
	}

	[Fact]
	public void DigTruckAndSell()
	{
		using (var game = new Game())
		{
			StartFoundation(game, "Diggers");
			int coins = Data.coins;
			Dig(game, "4471 58.65 2676", 3.6f);
			// After 3.6 s of closing at height 58.65, the pit reads 78% and the bucket holds at
			// least its capacity.
			Assert.Contains("78%", Percent(game));
			Assert.True(Scoop.curQuantity >= Scoop.capacity);

			// Mistake: the full bucket, pushed deeper, digs nothing more.
			game.Run("move " + Bucket + " 4471 58.25 2676", "slide " + BucketLever + " -1", "slide " + BucketLever + " 0");
			Assert.Contains("78%", Percent(game));

			// The first load goes to the truck; the pit is not done, so nothing is paid.
			float load = Scoop.curQuantity;
			Empty(game, 2.5f);
			Assert.Equal(0f, Scoop.curQuantity);
			Assert.Equal(load, Truck.cargo, 3);
			// Until the pit reaches 100%, emptying a load into the truck moves no coins.
			Assert.Equal(coins, Data.coins);

			// The second bucket finishes the pit; emptying it pays the phase price and the 10 % bonus.
			Dig(game, "4471 58.25 2676", 3f);
			Assert.Contains("100%", Percent(game));
			Empty(game, 1.5f);
			// 3000 is the phase price and 300 is its 10% bonus.
			Assert.Equal(coins + 3000 + 300, Data.coins);
			Assert.True(Game.Controller.currentProfile.profileData.skillDigging > 0);
			// The truck's tally is keyed by site id, and all of its cargo came from this one site.
			Assert.Equal(Truck.productLocations[Site.constructionID], Truck.cargo, 3);

			// The truck tips its load into the DirtFactory: six times the cargo (dirtMulitplier) at rate 1.
			coins = Data.coins;
			game.Run("click Canvas/Controls/Content/SwitchVehicle", "move DumpTruck 4286 57.5 2446", "slide Canvas/SteeringCotainer/DumpTruck/Tipper 1");
			// Sliding the tipper to 1 puts the truck into ControlTipper; sliding it to -1 returns
			// it to Default.
			Assert.Contains("[state ControlTipper]", game.Run("show DumpTruck"));
			game.Run("wait 4");
			Assert.Equal(0f, Truck.cargo);
			Assert.Contains("0%", game.Run("show Canvas/TopBar/Cargo/Text"));
			var factory = Object.FindObjectOfType<DirtFactory>();
			Assert.True(factory.received > 0f);
			// The payout is the floor of what the factory received.
			Assert.Equal(coins + Mathf.FloorToInt(factory.received), Data.coins);
			game.Run("slide Canvas/SteeringCotainer/DumpTruck/Tipper -1");
			Assert.Contains("[state Default]", game.Run("show DumpTruck"));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheJackhammerOnADiggingTaskIsTheWrongTool()
	{
		using (var game = new Game())
		{
			StartFoundation(game, "Breakers");
			game.Run("click Canvas/SteeringCotainer/Excavator/ChangeTool");
			var excavator = Object.FindObjectOfType<Excavator>();
			// ChangeTool switches between the Bucket and the Jackhammer. The mismatch notice is
			// read from the pause menu's notification list.
			Assert.IsType<Jackhammer>(excavator.currentTool);
			Assert.Contains("This tool doesn't fit the task.", game.Run("click Canvas/PauseButton", "show Canvas/Pause/Content/Notifications", "click Canvas/Pause/Content/Resume"));
			game.Run("click Canvas/SteeringCotainer/Excavator/ChangeTool");
			Assert.Equal("Bucket", excavator.currentTool.name);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void EachToolTurnsBothWaysWithinItsRange()
	{
		using (var game = new Game())
		{
			StartFoundation(game, "Turners");
			var excavator = Object.FindObjectOfType<Excavator>();
			foreach (var tool in new[] { "Bucket", "Jackhammer" })
			{
				if (tool == "Jackhammer") game.Run("click Canvas/SteeringCotainer/Excavator/ChangeTool");
				// Each tool's rest rotation is saved before any lever use. Turned measures every
				// later angle against it.
				var rest = excavator.currentTool.transform.rotation;
				float Turned(string lever, float seconds)
				{
					game.Run("slide " + BucketLever + " " + lever, "wait " + seconds, "slide " + BucketLever + " 0");
					return Quaternion.Angle(rest, excavator.currentTool.transform.rotation);
				}
				// Opening at rest stays at the range's end; closing turns it in, opening brings it back to rest.
				Assert.Equal(0f, Turned("1", 0.75f));
				// One second of closing turns the tool 40–44 degrees; two seconds of opening
				// brings it back within 1 degree of rest.
				Assert.InRange(Turned("-1", 1f), 40f, 44f);
				Assert.InRange(Turned("1", 2f), 0f, 1f);
			}
			// The cab turns on past -180 degrees: its spring target wraps to +180 and goes on down.
			game.Run("slide Canvas/SteeringCotainer/Excavator/Working/Rotation -1");
			// The lever stays at -1 for 100 single frames. Every spring target stays within ±180,
			// and some go above 170, which shows the target wrapped past -180.
			var targets = Enumerable.Range(0, 100).Select(f => { game.Run("frames 1"); return excavator.chasisJoint.spring.targetPosition; }).ToList();
			Assert.All(targets, t => Assert.InRange(t, -180f, 180f));
			Assert.Contains(targets, t => t > 170f);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheBucketEntersTheGroundOnlyAtOrAbove120DegreesAndConnected()
	{
		using (var game = new Game())
		{
			StartFoundation(game, "Enterers");
			int ignore = LayerMask.NameToLayer("IgnoreGround");
			game.Run("move " + Bucket + " 4471 58.25 2676", "touch " + Bucket + "/FinishTrigger " + Ground, "slide " + BucketLever + " -1", "wait 1.5", "slide " + BucketLever + " 0");
			// After 1.5 s of closing from the FinishTrigger contact, the angle is still under 120,
			// so touching Enter leaves the bucket off the IgnoreGround layer.
			Assert.InRange(Scoop.lastAngle, 100f, 119.9f);
			game.Run("touch " + Bucket + "/Enter " + Ground, "part " + Bucket + "/Enter " + Ground);
			Assert.NotEqual(ignore, Scoop.gameObject.layer);

			game.Run("slide " + BucketLever + " 1", "wait 1.5", "slide " + BucketLever + " 0");
			Assert.True(Scoop.lastAngle >= 120f);
			Scoop.connected = false;
			// With the angle at or above 120 but connected set to false, touching Enter still
			// leaves the layer unchanged.
			game.Run("touch " + Bucket + "/Enter " + Ground, "part " + Bucket + "/Enter " + Ground);
			Assert.NotEqual(ignore, Scoop.gameObject.layer);
			Scoop.connected = true;
			game.Run("touch " + Bucket + "/Enter " + Ground);
			// Only a touch is sent here, with no part, so the layer is read while Enter is still
			// in contact.
			Assert.Equal(ignore, Scoop.gameObject.layer);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ItPlowsAboveTheDigAngleAndDigsBelowIt()
	{
		using (var game = new Game())
		{
			StartFoundation(game, "Plowers");
			// The bucket's edge 0.5 m over the ground: the plow reaches it.
			game.Run("move " + Bucket + " 4471 57.55 2676");
			Triggers(game, "touch");
			game.Run("slide " + BucketLever + " -1", "wait 2", "slide " + BucketLever + " 0");
			Assert.InRange(Scoop.lastAngle, 40f, 120f);
			Assert.True(Scoop.curQuantity > 0f);
			// A plowed load fills the bucket, but its building stays at -1 and progress stays at
			// 0%.
			Assert.Equal(-1, Scoop.building);
			Assert.Contains("0%", Percent(game));

			game.Run("slide " + BucketLever + " -1", "wait 1.6", "slide " + BucketLever + " 0");
			Assert.True(Scoop.lastAngle < 40f);
			Assert.Equal(Site.constructionID, Scoop.building);
			Assert.Equal("Dirt", Scoop.currentProduct.name);
			// Closing below 40 degrees digs. The load then carries this site's id and the Dirt
			// product. The leading space in " 0%" keeps something like "10%" from matching.
			Assert.DoesNotContain(" 0%", Percent(game));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ItPoursIntoAContainerTheGroundOrNothing()
	{
		using (var game = new Game())
		{
			StartFoundation(game, "Pourers");
			var ground = Site.ground;
			// An open bucket pours at once; the load is put in as digging would.
			void Load() { Scoop.curQuantity = 4f; Scoop.currentProduct = Truck.availableProducts[0]; game.Run("wait 1"); }
			game.Run("move " + Bucket + " 4471 61 2676", "move DumpTruck 4471 57 2676");
			Load();
			Assert.Equal(4f, Truck.cargo, 3);
			Assert.Equal(0f, Scoop.curQuantity);

			game.Run("move DumpTruck 4300 57 2600");
			// With the truck moved away, pouring raises ground vertices above z 0 where there were
			// none before.
			Assert.DoesNotContain(ground.verts, v => v.z > 0f);
			Load();
			Assert.Contains(ground.verts, v => v.z > 0f);
			Assert.Equal(0f, Scoop.curQuantity);

			game.Run("move " + Bucket + " 5000 80 3000");
			Load();
			Assert.Equal(0f, Scoop.curQuantity);
			// Poured far from both the truck and the site, the load empties and the truck still
			// holds its earlier 4.
			Assert.Equal(4f, Truck.cargo, 3);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void OnlyADugLoadEndsTheDigAndThePayIsThePriceLessTheHeapPenalty()
	{
		using (var game = new Game())
		{
			StartFoundation(game, "Heapers");
			var site = Site;
			game.Run("move " + Bucket + " 4471 61 2676");
			// JobProgress(1) brings the dig to its full mark before anything is poured.
			site.JobProgress(1f, site.ground);
			// A load that was not dug here (no site id) ends nothing.
			Scoop.curQuantity = 4f;
			game.Run("wait 3");
			// This load has no site id set, so pouring it leaves Digging as the current task.
			Assert.Equal("Digging", site.currentTask.scriptableObject.name);

			// A dug load poured back beside the pit leaves a heap, charged against the phase price.
			Game.Controller.environmentConfiguration.heapPenaltyMultiplier = 5000f;
			int coins = Data.coins;
			Scoop.curQuantity = 4f;
			Scoop.building = site.constructionID;
			game.Run("move " + Bucket + " 4475 61 2676", "wait 3");
			int penalty = site.stats.moneySpent["Dirt left on site"];
			Assert.InRange(penalty, 1, 1500);
			// The heap charge is booked under "Dirt left on site", and the phase income is reduced
			// by that amount.
			Assert.Equal(3000 - penalty, site.stats.tasksIncome["Digging"]);
			Assert.True(Data.coins >= coins + 3000 - penalty);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheTruckTakesOneProductUpToItsCargoAndTalliesItPerSite()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Haulers");
			var truck = Truck;
			var dirt = truck.availableProducts[0];
			// Bricks are refused, so 0 is taken. For site 7, all 30 of dirt are taken. For site 8,
			// only 10 of the next 30 fit, and then 1 more finds no room. That makes 40 in all,
			// tallied per site as 30 and 10.
			Assert.Equal(0f, truck.ReceiveLoad(5f, Resources.Load<Product>("Products/" + Scenes.BricksName), 7));
			Assert.Equal(30f, truck.ReceiveLoad(30f, dirt, 7), 3);
			Assert.Equal(10f, truck.ReceiveLoad(30f, dirt, 8), 3);
			Assert.Equal(0f, truck.ReceiveLoad(1f, dirt, 8), 3);
			Assert.Equal(30f, truck.productLocations[7], 3);
			Assert.Equal(10f, truck.productLocations[8], 3);
		}
	}

	[Fact]
	public void TheFactoryTakesOnlyDirtAndCarriesFractionsOfCoins()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Sellers");
			var factory = Object.FindObjectOfType<DirtFactory>();
			var dirt = Truck.availableProducts[0];
			int coins = Data.coins;
			Assert.Equal(0f, factory.ReceiveLoad(3f, Resources.Load<Product>("Products/" + Scenes.BricksName)));
			Assert.Equal(coins, Data.coins);
			// At a rate of 0.4, 3 units are worth 1.2, which pays 1 coin and carries 0.2. The next
			// 1.2 brings the total to 2.4, for 2 coins. Then 2 units add 0.8, bringing the total
			// to 3.2, for 3 coins.
			factory.exchangeRate = 0.4f;
			factory.ReceiveLoad(3f, dirt);
			Assert.Equal(coins + 1, Data.coins);
			factory.ReceiveLoad(3f, dirt);
			Assert.Equal(coins + 2, Data.coins);
			factory.ReceiveLoad(2f, dirt);
			Assert.Equal(coins + 3, Data.coins);
		}
	}
}
