/*
 * Covers tutorial steps, achievements, store buy counting, travelled distance and the menu's
 * licence check through scripted commands. Profile flows re-enter saved profiles through the menu
 * list with `Enter`, and leave through the pause menu with `Leave`. Leaving either saves or skips
 * saving, so tests can compare what reached disk. Notices and achievement rows are read as shown
 * UI text, and achievement flags straight from `PlayerPrefs` keys built from the profile ID.
 * Counting with `Count` lets a test assert that an announcement appeared exactly once.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ExtrasTests
{
	const string Tutorial = "Canvas/Tutorial";
	const string Next = "click Canvas/Tutorial/Next";
	const string HardWorker = "Achievement unlocked: HARD WORKER";

	static string Header(Game game) { return game.Run("show " + Tutorial + "/Header"); }
	/// <summary>
	/// The path is quoted because the profile row's name contains a space; two frames let the
	/// profile load.
	/// </summary>
	static void Enter(Game game, string name) { game.Run("click \"Canvas/Profiles/Content/List/Profile " + name + "\"", "frames 2"); }
	/// <summary>
	/// `button` is `SaveAndExit` or `GoToMenu`, so the caller chooses whether progress is written.
	/// </summary>
	static void Leave(Game game, string button) { game.Run("click Canvas/PauseButton", "click Canvas/Pause/Content/" + button, "wait 1"); }
	/// <summary>The notices are the process's (MGNotifications2 is a plain singleton): none from an earlier run.</summary>
	static void ClearNotices() { MGNotifications2.GetInstance().ClearNotifications(); }
	static string Notices(Game game)
	{
		// The list is read while paused, then the game is resumed so later commands run unpaused.
		string list = game.Run("click Canvas/PauseButton", "show Canvas/Pause/Content/Notifications");
		game.Run("click Canvas/Pause/Content/Resume");
		return list;
	}
	/// <summary>
	/// `Regex.Escape` makes the text count as a literal, so its characters are not read as a
	/// pattern.
	/// </summary>
	static int Count(string text, string part) { return Regex.Matches(text, Regex.Escape(part)).Count; }
	static string HardWorkerRow(Game game)
	{
		// Shows the first achievement row, which these tests read as HARD WORKER's, then closes
		// the company panel.
		string row = game.Run("click Canvas/CompanyButton", "show Canvas/Company/Content/Achievements/Achievement(Clone)");
		game.Run("click Canvas/Company/Content/Close");
		return row;
	}
	/// <summary>
	/// The flag is stored per profile under its ID; 0 means not done or never written.
	/// </summary>
	static int Flag(string id) { return PlayerPrefs.GetInt(Game.Controller.currentProfile.profileID + "achievement_" + id, 0); }

	[Fact]
	public void BuyingAVehicleShowsTheDealerStepsOneAfterTheOther()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Learners");
			// A fresh profile shows no tutorial until an action asks for one.
			Assert.Contains("is not active", game.Run("show " + Tutorial));

			// Buying a vehicle opens step 11 at the bottom position. Next moves to 12, and the
			// following Next closes the tutorial.
			game.Run("click Canvas/DealerButton", "click Canvas/Dealer/Content/Vehicles/VehicleCard(Clone)/Buy");
			string first = game.Run("show " + Tutorial);
			Assert.Contains("Tutorial 11", first);
			Assert.Contains("state Bottom", first);
			Assert.Contains("Tutorial 12", game.Run(Next, "show " + Tutorial + "/Header"));
			game.Run(Next);
			Assert.Contains("is not active", game.Run("show " + Tutorial));
			var shown = Game.Controller.currentProfile.profileData.shownTutorials;
			// Both steps are recorded in the profile's `shownTutorials`, which is what a save
			// writes.
			Assert.True(shown["Tutorial11"] && shown["Tutorial12"]);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void AStepIsShownOncePerSavedProfileAndAskedAgainWhileUpItQueuesOnce()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("First");
			// Opening the map asks for 25 then 8; reopening it while 25 is up queues nothing more.
			game.Run("click Canvas/MapButton", "click Canvas/Map/Content/Close", "click Canvas/MapButton");
			Assert.Contains("Tutorial 25", Header(game));
			// Run's output after Next is joined with the header so the check sees the step shown
			// after advancing.
			Assert.Contains("Tutorial 8", game.Run(Next) + Header(game));
			game.Run(Next);
			Assert.Contains("is not active", game.Run("show " + Tutorial));

			// Left without saving: the profile on disk has not seen the steps.
			game.Run("click Canvas/Map/Content/Close");
			Leave(game, "GoToMenu");
			Enter(game, "First");
			game.Run("click Canvas/MapButton");
			Assert.Contains("Tutorial 25", Header(game));
			game.Run(Next, Next, "click Canvas/Map/Content/Close");

			// After saving, the steps are stored, so the map opens with no tutorial.
			Leave(game, "SaveAndExit");
			Enter(game, "First");
			game.Run("click Canvas/MapButton");
			Assert.Contains("is not active", game.Run("show " + Tutorial));

			game.Run("click Canvas/Map/Content/Close");
			Leave(game, "SaveAndExit");
			// A second profile has its own record, so step 25 shows again.
			game.EnterWithNewProfile("Second");
			game.Run("click Canvas/MapButton");
			Assert.Contains("Tutorial 25", Header(game));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void AReachedAchievementIsAnnouncedOnceAndDoneOnlyForItsProfile()
	{
		using (var game = new Game())
		{
			// The profile is written directly with playtime a few seconds short. `Restart` then
			// lets the menu list it, and the 4 s wait crosses the threshold in play.
			var profile = new Profile { userName = "Workers" };
			profile.profileData.playtime = 3597;
			Profiles.GetInstance().SaveProfile(profile);
			game.Restart();
			Enter(game, "Workers");
			// Cleared after entering so only this session's announcement is counted.
			ClearNotices();
			game.Run("wait 4");
			Leave(game, "SaveAndExit");

			// The notice kept from the first session; an achievement notice is never time-blocked, so only the done flag stops a second one.
			Enter(game, "Workers");
			game.Run("wait 3");
			Assert.Equal(1, Count(Notices(game), HardWorker));
			Assert.Contains("state Done", HardWorkerRow(game));

			Leave(game, "SaveAndExit");
			game.EnterWithNewProfile("Newcomers");
			// The done flag is kept per profile, so a new profile has it unset and shows the row
			// as Open.
			Assert.Equal(0, Flag("play_time"));
			Assert.Contains("state Open", HardWorkerRow(game));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void BelowItsGoalAStoreBuyOnlyCountsAndAnIdWithNoRowDoesNothing()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Shoppers");
			ClearNotices();
			game.Run("click Canvas/StoreButton", "type Canvas/Store/Content/Products/ProductItem(Clone)/Amount 1",
				"click Canvas/Store/Content/Products/ProductItem(Clone)/Buy", "wait 2", "click Canvas/Store/Content/Close");

			// One bought product raises the per-profile `bought_products` count to 1, but does not
			// complete `store_buy`.
			Assert.Equal(1, PlayerPrefs.GetInt(Game.Controller.currentProfile.profileID + "bought_products", 0));
			Assert.Equal(0, Flag("store_buy"));
			// An ID with no matching achievement announces nothing and writes no flag.
			AchievementsManager.GetInstance().CheckAchievement("no_such_row", 1000);
			Assert.DoesNotContain("Achievement", Notices(game));
			Assert.Equal(0, Flag("no_such_row"));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void AMoveOfTheDrivenVehicleAddsItsDistanceAndTheExcavatorsToItsOwn()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Drivers");
			Vector3 at = Game.Controller.currentVehicle.transform.position;

			// The driven Pickup moves 500 units in z, which adds 0.5 km. The Forklift, moved while
			// not driven, adds nothing.
			game.Run("move Pickup " + at.x + " " + at.y + " " + (at.z + 500f), "wait 1", "move Forklift 4300 57 2900");

			Assert.Equal(0.5f, Game.Controller.currentProfile.profileData.traveledKm, 3);
			Assert.Contains("0.50 km", game.Run("click Canvas/CompanyButton", "show Canvas/Company/Content/Distance"));
			Assert.Equal(0f, Game.Controller.currentProfile.profileData.excavatorTraveledKm);

			// Three switches reach the Excavator, which `IsType` confirms.
			game.Run("click Canvas/Company/Content/Close", "click Canvas/Controls/Content/SwitchVehicle", "click Canvas/Controls/Content/SwitchVehicle", "click Canvas/Controls/Content/SwitchVehicle");
			at = GameObject.Find(Scenes.ExcavatorName).transform.position;
			// A 200 unit move adds 0.2 km to both totals: 0.5 + 0.2 = 0.7 overall, 0.2 for the
			// excavator.
			game.Run("move Excavator " + (at.x + 200f) + " " + at.y + " " + at.z, "wait 1");
			Assert.IsType<Excavator>(Game.Controller.currentVehicle);
			Assert.Equal(0.7f, Game.Controller.currentProfile.profileData.traveledKm, 3);
			Assert.Equal(0.2f, Game.Controller.currentProfile.profileData.excavatorTraveledKm, 3);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheLicenceCheckInTheMenuNeverPasses()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Licensed");
			Leave(game, "SaveAndExit");
			Enter(game, "Licensed");

			var checks = Object.FindObjectsOfType<CheckLVL>();
			Assert.Single(checks);
			// The private `m_LVL_Received` field is read by reflection; it stays false, yet the
			// game still reports itself as loaded.
			Assert.False((bool)typeof(CheckLVL).GetField("m_LVL_Received", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(checks[0]));
			Assert.True(Game.Controller.isGameLoaded);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
