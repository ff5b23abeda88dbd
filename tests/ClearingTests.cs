using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The clearing (jackhammer, then the loader's rolling) and the multi-part contract.</summary>
public class ClearingTests
{
	const string List = "Canvas/Map/Content/List/";
	const string Site = "Plots/Riverside/Clearing(Clone)";

	static int Coins { get { return Game.Controller.currentProfile.profileData.coins; } }
	static Building Clearing { get { return GameObject.Find(Site).GetComponent<Building>(); } }
	static string Task(Game game) { return game.Run("show Canvas/TopBar/Task/Name", "show Canvas/TopBar/Task/Percent"); }

	/// <summary>Buys the Riverside lot and starts the clearing on it (Next until the panel shows it).</summary>
	static void StartClearing(Game game, string company)
	{
		game.EnterWithNewProfile(company);
		game.Run("click Canvas/MapButton", "click " + List + "LotItem(Clone)/Buy", "click " + List + "LotItem(Clone)/ChooseProject");
		for (int i = 0; i < 10 && !game.Run("show Canvas/Projects/Content/Project/Name").Contains("\"Clearing\""); i++)
			game.Run("click Canvas/Projects/Content/Next");
		game.Run("click Canvas/Projects/Content/Build", "click Canvas/Map/Content/Close", "frames 2");
	}

	static void Drive<T>(Game game) where T : Vehicle
	{
		for (int i = 0; i < 10 && !(Game.Controller.currentVehicle is T); i++)
			game.Run("click Canvas/Controls/Content/SwitchVehicle");
		Assert.IsType<T>(Game.Controller.currentVehicle);
	}

	/// <summary>Moves the loader so its shovel passes over z = 2674 .. 2678 (the debris lies at 2675 .. 2677), a step at a time.</summary>
	static void Roll(Game game, float from, float to)
	{
		float step = from < to ? 0.5f : -0.5f;
		for (float z = from; step > 0 ? z <= to : z >= to; z += step)
			game.Run("move Loader 4471 57.05 " + (z - 3.5f));
	}

	[Fact]
	public void TheLoaderRollsOnlyDrivingAlongItsShovelsMinusUp()
	{
		using (var game = new Game())
		{
			StartClearing(game, "Rollers");
			// The code's own debug skip leaves debris where the slab was.
			game.Run("click Canvas/Debug/Debug", "click Canvas/Debug/Buttons/Skip", "wait 1");
			Assert.Contains("text=\"Rolling\"", Task(game));
			Drive<Loader>(game);

			Roll(game, 2678f, 2674f);
			Assert.Contains("text=\"0%\"", Task(game));
			Assert.Equal(0f, Object.FindObjectOfType<RollingTool>().quantity);

			int coins = Coins;
			Roll(game, 2674f, 2678f);
			Assert.True(Object.FindObjectOfType<RollingTool>().quantity > 0f);
			game.Run("wait 2");
			Assert.Equal(coins + 1000 + 100, Coins);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheContractSpawnsAPartPerPrefabNameOnTheSharedGround()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Terracers");
			string site = game.Run("click Canvas/MapButton", "click " + List + "ContractItem(Clone)[3]/Details", "click Canvas/ContractDetails/Content/TakeJob", "wait 2", "show Sites/Terraces");

			Assert.Contains("TerraceA(Clone)", site);
			Assert.Contains("TerraceB(Clone)", site);
			var receivers = Object.FindObjectsOfType<BuildingGroundProxyReceiver>();
			Assert.Equal(2, receivers.Length);
			var ground = GameObject.Find("Sites/Terraces/Ground").GetComponent<BuildingGroundProxy>();
			Assert.All(receivers, r => Assert.Same(ground, r.ground));
			Assert.All(receivers, r => Assert.NotEmpty(r.trackingVerts));
			Assert.NotEmpty(receivers[0].trackingVerts.Intersect(receivers[1].trackingVerts));
			Assert.Empty(Engine.Exceptions);
		}
	}
}
