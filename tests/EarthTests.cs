using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The earthworks: digging the Foundation with the Excavator's bucket, trucking the dirt to the DirtFactory, the tools.</summary>
public class EarthTests
{
	const string Bucket = "Excavator/Body/MainArm/SmallArm/ToolParent/Bucket";
	const string Ground = "Plots/Riverside/Foundation(Clone)/Digging/Ground";
	const string BucketLever = "Canvas/SteeringCotainer/Excavator/Working/Bucket";
	static ProfileData Data { get { return Game.Controller.currentProfile.profileData; } }
	static ExcavatorScoop Scoop { get { return GameObject.Find(Bucket).GetComponent<ExcavatorScoop>(); } }
	static DumpTruck Truck { get { return GameObject.Find("DumpTruck").GetComponent<DumpTruck>(); } }
	static Building Site { get { return GameObject.Find("Plots/Riverside").GetComponent<Plot>().building; } }
	static string Percent(Game game) { return game.Run("show Canvas/TopBar/Task/Percent"); }

	/// <summary>A new profile buys Riverside, builds the Foundation (the fourth project) and drives the Excavator.</summary>
	static void StartFoundation(Game game, string company)
	{
		game.EnterWithNewProfile(company);
		game.Run("wait 1", "click Canvas/MapButton", "click Canvas/Map/Content/List/LotItem(Clone)/Buy", "click Canvas/Map/Content/List/LotItem(Clone)/ChooseProject",
			"click Canvas/Projects/Content/Next", "click Canvas/Projects/Content/Next", "click Canvas/Projects/Content/Next", "click Canvas/Projects/Content/Build", "wait 2");
		game.Run("click Canvas/Controls/Content/SwitchVehicle", "click Canvas/Controls/Content/SwitchVehicle", "click Canvas/Controls/Content/SwitchVehicle");
	}

	static void Triggers(Game game, string command)
	{
		foreach (var trigger in command == "touch" ? new[] { "FinishTrigger", "DigTrigger", "Enter" } : new[] { "Enter", "DigTrigger", "FinishTrigger" })
			game.Run(command + " " + Bucket + "/" + trigger + " " + Ground);
	}

	/// <summary>The bucket sinks in at (x, y, z), turns closed for the seconds given and stops.</summary>
	static void Dig(Game game, string at, float seconds)
	{
		game.Run("move " + Bucket + " " + at);
		Triggers(game, "touch");
		game.Run("slide " + BucketLever + " -1", "wait " + seconds, "slide " + BucketLever + " 0");
	}

	/// <summary>Out of the pit, lifted over the truck, opened for the seconds given.</summary>
	static void Empty(Game game, float seconds)
	{
		Triggers(game, "part");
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
			Assert.Equal(coins, Data.coins);

			// The second bucket finishes the pit; emptying it pays the phase price and the 10 % bonus.
			Dig(game, "4471 58.25 2676", 3f);
			Assert.Contains("100%", Percent(game));
			Empty(game, 1.5f);
			Assert.Equal(coins + 3000 + 300, Data.coins);
			Assert.Equal(Truck.productLocations[Site.constructionID], Truck.cargo, 3);

			// The truck tips its load into the DirtFactory: six times the cargo (dirtMulitplier) at rate 1.
			coins = Data.coins;
			game.Run("click Canvas/Controls/Content/SwitchVehicle", "move DumpTruck 4286 57.5 2446", "slide Canvas/SteeringCotainer/DumpTruck/Tipper 1");
			Assert.Contains("[state ControlTipper]", game.Run("show DumpTruck"));
			game.Run("wait 4");
			Assert.Equal(0f, Truck.cargo);
			Assert.Contains("0%", game.Run("show Canvas/TopBar/Cargo/Text"));
			var factory = Object.FindObjectOfType<DirtFactory>();
			Assert.True(factory.received > 0f);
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
			Assert.IsType<Jackhammer>(excavator.currentTool);
			Assert.Contains("This tool doesn't fit the task.", game.Run("click Canvas/PauseButton", "show Canvas/Pause/Content/Notifications", "click Canvas/Pause/Content/Resume"));
			game.Run("click Canvas/SteeringCotainer/Excavator/ChangeTool");
			Assert.Equal("Bucket", excavator.currentTool.name);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
