/*
 * Plays the concrete flow through scripted commands on a profile that owns the Riverside plot with
 * a slab project started. The mixer fills at the plant for coins and pours the slab foundation. It
 * is then linked to the pump, which pours the pillars. `StartSlab` sets up the lot and returns the
 * building whose task progress is checked. `Fill` and `PourSlab` are reusable steps, and they need
 * `ConcreteMixer` to be driven first. Notices are read through the pause menu's list instead of
 * the singleton.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The concrete works: the plant, the slab poured from the mixer, the pillars through the pump.</summary>
public class ConcreteTests
{
	const string Hud = "Canvas/SteeringCotainer/";
	/// <summary>
	/// Path prefix of the slab building that `StartSlab` creates on Riverside.
	/// </summary>
	const string Site = "Plots/Riverside/Slab(Clone)/";
	/// <summary>
	/// The mixer's pour point, which the pump takes over while connected.
	/// </summary>
	const string Dropper = "ConcreteMixer/Chute/MixerOut/Dropper";
	static ProfileData Data { get { return Game.Controller.currentProfile.profileData; } }
	static ConcreteMixer Mixer { get { return GameObject.Find("ConcreteMixer").GetComponent<ConcreteMixer>(); } }
	/// <summary>
	/// Opens pause, shows the notification list and resumes. The returned text contains the list
	/// shown in between.
	/// </summary>
	static string Notices(Game game) { return game.Run("click Canvas/PauseButton", "show Canvas/Pause/Content/Notifications", "click Canvas/Pause/Content/Resume"); }

	/// <summary>A new profile owns Riverside and starts the slab on it.</summary>
	static Building StartSlab(Game game, string company)
	{
		game.EnterWithNewProfile(company);
		var lot = GameObject.Find("Plots/Riverside").GetComponent<Plot>();
		// The plot and the profile's plot list both get ownership, so the lot counts as owned in
		// scene and profile data.
		lot.owned = true;
		Game.Controller.currentProfile.plots.Add(new PlotData { plotObject = lot.plotObj, owned = true });
		// The post-increment passes the current count as this construction's index and advances
		// the profile's counter.
		lot.Init(Resources.Load<BuildingProject>("ScriptableObjects/BuildingProjects/" + Scenes.SlabPrefabName), Data.constructionsStarted++);
		// The wait gives the project time to spawn its slab before the building is returned.
		game.Run("wait 2");
		return lot.building;
	}

	static void Drive(Game game, string vehicle)
	{
		// Stops after 10 switches without failing, as in the cargo tests.
		for (int i = 0; i < 10 && Game.Controller.currentVehicle.name != vehicle; i++)
			game.Run("click Canvas/Controls/Content/SwitchVehicle");
	}

	/// <summary>The mixer at the plant, the Fill toggle on until the mixer is full, then away.</summary>
	static void Fill(Game game)
	{
		// The 8 s wait is long enough to fill the mixer to 600 l; after 2 s it is still filling.
		game.Run("move ConcreteMixer 4406 57.5 2446", "touch ConcretePlant ConcreteMixer", "click " + Hud + "CementMixer/Plant/Fill", "wait 8", "part ConcretePlant ConcreteMixer");
	}

	/// <summary>The slab poured at its four corners and its centre (the dropper sits 4 m behind the mixer).</summary>
	static void PourSlab(Game game)
	{
		// The mixer moves in 6 m steps, x 4468 to 4474 and z 2677 to 2683, then to the centre
		// (4471, 2680). It waits at each point so each spot gets poured.
		game.Run("move ConcreteMixer 4468 57.5 2677", "touch " + Dropper + " " + Site + "Concrete/Foundation", "click " + Hud + "CementMixer/Cargo", "wait 1.5",
			"move ConcreteMixer 4474 57.5 2677", "wait 1.5", "move ConcreteMixer 4468 57.5 2683", "wait 1.5", "move ConcreteMixer 4474 57.5 2683", "wait 1.5",
			"move ConcreteMixer 4471 57.5 2680", "wait 3", "part " + Dropper + " " + Site + "Concrete/Foundation");
	}

	[Fact]
	public void TheMixerIsBoughtFullAtThePlantAndPoursTheSlabForItsPhasePrice()
	{
		using (var game = new Game())
		{
			var slab = StartSlab(game, "Pourers");
			Drive(game, "ConcreteMixer");
			// Pouring with an empty mixer only produces the no-concrete notice.
			game.Run("click " + Hud + "CementMixer/Cargo", "wait 1");
			Assert.Contains("The cement mixer has no concrete.", Notices(game));

			int coins = Data.coins;
			game.Run("move ConcreteMixer 4406 57.5 2446", "touch ConcretePlant ConcreteMixer");
			// Arriving at the plant shows the Fill toggle, but filling does not start until it is
			// clicked.
			Assert.Contains("Fill  toggle=off", game.Run("show " + Hud + "CementMixer/Plant"));
			game.Run("click " + Hud + "CementMixer/Plant/Fill", "wait 8", "part ConcretePlant ConcreteMixer");
			Assert.Equal(600f, Mixer.cargo);
			// 600 l cost 1200 coins, that is 2 coins per litre.
			Assert.Equal(coins - 1200, Data.coins);
			string notices = Notices(game);
			foreach (var text in new[] { "The mixer is at the concrete plant: fill it.", "Filling the mixer with concrete.", "The filling stopped.", "600 l of concrete bought for 1200 coins.", "The mixer is full.", "The mixer left the concrete plant." })
				Assert.Contains(text, notices);

			// Off the slab (the dropper 2 m short of it) nothing is poured.
			game.Run("move ConcreteMixer 4471 57.5 2670", "touch " + Dropper + " " + Site + "Concrete/Foundation", "click " + Hud + "CementMixer/Cargo", "wait 2");
			Assert.Contains("Concrete can't be poured here.", Notices(game));
			Assert.Equal(600f, Mixer.cargo);
			game.Run("part " + Dropper + " " + Site + "Concrete/Foundation");

			coins = Data.coins;
			PourSlab(game);
			// The finished slab moves the building's task to Pillars and pays 3000 coins. Some
			// concrete is left, strictly between 0 and 600 l.
			Assert.Equal("Pillars", slab.currentTask.scriptableObject.name);
			Assert.Equal(coins + 3000, Data.coins);
			Assert.InRange(Mixer.cargo, 1f, 599f);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ThePumpPoursItsMixersConcreteIntoEachPillarAndGivesTheDropperBack()
	{
		using (var game = new Game())
		{
			var slab = StartSlab(game, "Pumpers");
			Drive(game, "ConcreteMixer");
			Fill(game);
			PourSlab(game);
			Fill(game);
			var dropper = Mixer.dropper.transform;
			// The dropper's local pose is kept so its return to the mixer can be checked exactly.
			Vector3 pose = dropper.localPosition;
			// Touching the pump's activator with the mixer's outlet moves the dropper onto the
			// pump's `BoomEnd`.
			game.Run("move ConcreteMixer 4460 57.5 2665", "move CementPomp 4468 57.5 2671", "touch CementPomp/Activator ConcreteMixer/Chute/MixerOut");
			Assert.Equal("BoomEnd", dropper.parent.name);
			Drive(game, "CementPomp");
			int coins = Data.coins;

			game.Run("touch CementPomp/Boom/BoomEnd/Dropper " + Site + "Pillars/Foundation", "click " + Hud + "CementPomp/Cargo", "wait 6");
			// One pillar poured is 25% of the task, so the task has four pillars.
			Assert.Contains("25%", game.Run("show Canvas/TopBar/Task/Percent"));
			// A full pillar takes nothing more.
			float cargo = Mixer.cargo;
			game.Run("click " + Hud + "CementPomp/Cargo", "wait 1");
			Assert.Equal(cargo, Mixer.cargo);
			Assert.Contains("25%", game.Run("show Canvas/TopBar/Task/Percent"));

			// The other three pillars sit 6 m apart in x and z from the first; each gets 6 s.
			foreach (var at in new[] { "4474 57.5 2671", "4468 57.5 2665", "4474 57.5 2665" })
				game.Run("move CementPomp " + at, "click " + Hud + "CementPomp/Cargo", "wait 6");
			game.Run("wait 3");
			// 2000 for the pillars plus 500 more once the project finishes, which also shows the
			// profits panel.
			Assert.Equal(coins + 2000 + 500, Data.coins);
			Assert.Contains("Pour the pillars", game.Run("show Canvas/ProjectFinished/Content/Profits"));

			// Parting the activator returns the dropper under `MixerOut` at its original local
			// pose.
			game.Run("part CementPomp/Activator ConcreteMixer/Chute/MixerOut");
			Assert.Equal("MixerOut", dropper.parent.name);
			Assert.Equal(pose, dropper.localPosition);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ThePlantStopsAndResetsTheToggleWhenTheMixerIsFullAndHidesItWhenTheMixerLeaves()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Plant");
			Drive(game, "ConcreteMixer");
			var plant = GameObject.Find("ConcretePlant").GetComponent<ConcreteSpawnPoint>();
			game.Run("move ConcreteMixer 4406 57.5 2446", "touch ConcretePlant ConcreteMixer", "click " + Hud + "CementMixer/Plant/Fill", "wait 2");
			var fill = GameObject.Find("Canvas/SteeringCotainer/CementMixer/Plant/Fill").GetComponent<UnityEngine.UI.Toggle>();
			// Two seconds in, the plant is still adding and the toggle is on.
			Assert.True(plant.isAdding);
			Assert.True(fill.isOn);
			// By 8 s the mixer is full, and the plant both stops adding and switches the toggle
			// off.
			game.Run("wait 6");
			Assert.False(plant.isAdding);
			Assert.False(fill.isOn);
			Assert.Equal(600f, Mixer.cargo);
			// A full mixer takes nothing more and is charged nothing.
			int coins = Data.coins;
			// Clicking Fill on a full mixer leaves the toggle off after two frames and charges
			// nothing.
			game.Run("click " + Hud + "CementMixer/Plant/Fill", "frames 2");
			Assert.False(fill.isOn);
			Assert.Equal(coins, Data.coins);
			game.Run("part ConcretePlant ConcreteMixer");
			// Leaving the plant hides its controls and clears its link to the mixer.
			Assert.DoesNotContain("Plant", game.Run("show " + Hud + "CementMixer"));
			Assert.Null(plant.connectedMixer);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ThePumpPoursOnlyTheMixerConnectedToIt()
	{
		using (var game = new Game())
		{
			StartSlab(game, "Linked");
			Drive(game, "ConcreteMixer");
			Fill(game);
			Drive(game, "CementPomp");
			// With no mixer connected, the pump's Cargo button starts no unloading and the mixer
			// keeps its 600 l.
			game.Run("click " + Hud + "CementPomp/Cargo", "wait 1");
			Assert.False(Mixer.unloading);
			Assert.Equal(600f, Mixer.cargo);

			// After the activator touch, the same button starts unloading within one frame, and
			// the pump holds this mixer.
			game.Run("touch CementPomp/Activator ConcreteMixer/Chute/MixerOut", "click " + Hud + "CementPomp/Cargo", "frames 1");
			Assert.True(Mixer.unloading);
			Assert.Same(Mixer, GameObject.Find("CementPomp").GetComponent<CementPomp>().connectedCementMixer);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
