/*
 * Covers one session from the profile menu to the game scene and back, driven through typed UI
 * commands and a few direct calls on the controller, payment and notification singletons. Restart
 * reloads the program over the same data folder, so whatever a test reads after a restart must
 * have been written to disk. The tests cover deleting and restoring profiles, switching vehicles,
 * the pause panel, saving versus leaving without saving, autosave, settings, the company panel and
 * the play time. Several tests also check that no exception was logged during the run.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SessionTests
{
	/// <summary>
	/// Finds a vehicle by its GameObject name in the controller's list; First throws when none
	/// matches.
	/// </summary>
	static Vehicle VehicleNamed(string name) { return Game.Controller.vehiclesList.First(v => v.name == name); }

	[Fact]
	public void SelectingAProfileEntersTheGameWithItsCoinsInTheTopBar()
	{
		using (var game = new Game())
		{
			var profile = new Profile { userName = "Rich Co" };
			profile.profileData.coins = 4321;
			Profiles.GetInstance().SaveProfile(profile);
			game.Restart();

			// The path contains a space, so it is quoted to stay one argument; two frames let the
			// game scene load before the checks.
			game.Run("click \"Canvas/Profiles/Content/List/Profile Rich Co\"", "frames 2");

			Assert.Equal("Rich Co", Game.Controller.currentProfile.userName);
			Assert.True(Game.Controller.isGameLoaded);
			Assert.Contains("Coins  text=\"4321\"", game.Run("show Canvas/TopBar"));
			// Engine.Exceptions collects exceptions raised while the commands ran, so an empty
			// list means the scene loaded without errors.
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void DeletedProfilesLoseTheirFilesAndRestoreBringsThemBack()
	{
		using (var game = new Game())
		{
			Profiles.GetInstance().SaveProfile(new Profile { userName = "One" });
			Profiles.GetInstance().SaveProfile(new Profile { userName = "Two" });
			game.Restart();
			string folder = Path.Combine(game.Data, "profiles");

			// Deleting one profile removes only its file, DeleteAll then removes the remaining
			// one, and the list no longer shows it.
			game.Run("click \"Canvas/Profiles/Content/List/Profile One/Delete\"");
			Assert.Single(Directory.GetFiles(folder));
			game.Run("click Canvas/Profiles/Content/DeleteAll");
			Assert.Empty(Directory.GetFiles(folder));
			Assert.DoesNotContain("Profile Two", game.Run("show Canvas/Profiles/Content/List"));

			// Restore brings back both deleted profiles, their two files and a Restored text in
			// the panel.
			game.Run("click Canvas/Profiles/Content/Restore");
			string list = game.Run("show Canvas/Profiles/Content");
			Assert.Contains("Profile One", list);
			Assert.Contains("Profile Two", list);
			Assert.Contains("Restored", list);
			Assert.Equal(2, Directory.GetFiles(folder).Length);
		}
	}

	[Fact]
	public void SwitchingVehicleMovesTheCameraAndTheControls()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Drivers");
			// A new profile enters the scene driving the pickup.
			Assert.Equal(Scenes.PickupName, Game.Controller.currentVehicle.name);

			game.Run("click Canvas/Controls/Content/SwitchVehicle");

			var forklift = VehicleNamed(Scenes.ForkliftName);
			Assert.Same(forklift, Game.Controller.currentVehicle);
			// The camera controller's target follows the switch to the forklift's transform.
			Assert.Same(forklift.transform, Camera.main.GetComponent<EVP.VehicleCameraController>().target);
			// The steering container shows only the controls of the vehicle now driven.
			Assert.Contains("Forklift", game.Run("show Canvas/SteeringCotainer"));
			Assert.DoesNotContain("Pickup", game.Run("show Canvas/SteeringCotainer"));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void PauseShowsTheCoinsAndListsNotificationsAndResumes()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Pausers");
			MGNotifications2.GetInstance().ClearNotifications();
			MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.TRAILER_CONNECTED);
			// Taking 5000 from Scenes.StartCoins is expected to leave the 15000 shown in the pause
			// panel, which implies 20000 start coins.
			MGPaymentSystem.GetInstance().AddCoins(-5000, ref Game.Controller.currentProfile.profileData.coins);

			string pause = game.Run("click Canvas/PauseButton", "show Canvas/Pause");
			Assert.Contains(MGNotifications2.GetInstance().GetNotifications()[0].GetText(), pause);
			Assert.Contains("Coins  text=\"15000\"", pause);
			// With one notification sent, the empty-list text must be absent.
			Assert.DoesNotContain("No notifications", pause);

			game.Run("click Canvas/Pause/Content/Resume");
			// Resume deactivates the pause content again.
			Assert.Contains("is not active", game.Run("show Canvas/Pause/Content"));
		}
	}

	[Fact]
	public void SaveAndExitKeepsTheSessionWhileGoToMenuDropsIt()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Savers");
			VehicleNamed(Scenes.ForkliftName).transform.position = new Vector3(4400f, 57.5f, 2600f);
			MGPaymentSystem.GetInstance().AddCoins(-500, ref Game.Controller.currentProfile.profileData.coins);
			// SaveAndExit is followed by a 1.5 s wait; by then currentProfile is null and the menu
			// is shown.
			game.Run("click Canvas/PauseButton", "click Canvas/Pause/Content/SaveAndExit", "wait 1.5");
			Assert.Null(Game.Controller.currentProfile);
			Assert.Contains("Choose your company", game.Run("show Canvas/Profiles"));

			game.Run("click \"Canvas/Profiles/Content/List/Profile Savers\"", "frames 2");
			// The 500 spent before SaveAndExit was kept: 20000 less 500 gives 19500, and the moved
			// forklift returns to its saved spot.
			Assert.Equal(19500, Game.Controller.currentProfile.profileData.coins);
			Assert.Equal(new Vector3(4400f, 57.5f, 2600f), VehicleNamed(Scenes.ForkliftName).transform.position);

			MGPaymentSystem.GetInstance().AddCoins(-1000, ref Game.Controller.currentProfile.profileData.coins);
			game.Run("click Canvas/PauseButton", "click Canvas/Pause/Content/GoToMenu", "click \"Canvas/Profiles/Content/List/Profile Savers\"", "frames 2");
			// GoToMenu leaves without saving, so the 1000 taken afterwards is lost and the coins
			// are back at the saved 19500.
			Assert.Equal(19500, Game.Controller.currentProfile.profileData.coins);
		}
	}

	[Fact]
	public void AutosaveWritesTheSessionEveryIntervalAndTheVehiclesComeBackThere()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Autosavers");
			VehicleNamed(Scenes.PickupName).transform.position = new Vector3(4380f, 57.5f, 2550f);
			Game.Controller.currentProfile.profileData.dirtDug = 12.5f;
			// Waiting one second past autosaveInterval ensures an autosave has run before the
			// restart, with no manual save made.
			game.Run("wait " + (Game.Controller.autosaveInterval + 1f));

			game.Restart();
			game.Run("click \"Canvas/Profiles/Content/List/Profile Autosavers\"", "frames 2");
			Assert.Equal(new Vector3(4380f, 57.5f, 2550f), VehicleNamed(Scenes.PickupName).transform.position);
			Assert.Equal(12.5f, Game.Controller.currentProfile.profileData.dirtDug);
			// No coins were spent in this session, so the coins still equal the start amount.
			Assert.Equal(Scenes.StartCoins, Game.Controller.currentProfile.profileData.coins);
		}
	}

	[Fact]
	public void SettingsAreKeptAcrossARestart()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Tuners");
			game.Run("click Canvas/PauseButton", "click Canvas/Pause/Content/Settings", "slide Canvas/Settings/Content/Music 0.25", "slide Canvas/Settings/Content/Sound 1.5", "click Canvas/Settings/Content/ExcavatorSAE", "click Canvas/Settings/Content/SteeringNext");

			game.Restart();
			game.Run("click \"Canvas/Profiles/Content/List/Profile Tuners\"", "frames 2", "click Canvas/PauseButton", "click Canvas/Pause/Content/Settings");
			string settings = game.Run("show Canvas/Settings/Content");
			Assert.Contains("Music  slider=0.25", settings);
			// Sound was slid to 1.5 but reads back as 1 after the restart.
			Assert.Contains("Sound  slider=1", settings);
			Assert.False(GameSettings.GetInstance().IsExcavatorSteeringISO());
			// One SteeringNext click leaves a steering value of 1, and the ExcavatorSAE click
			// turned the ISO setting off.
			Assert.Equal(1, GameSettings.GetInstance().GetSteeringValue());
		}
	}

	[Fact]
	public void TheCompanyPanelShowsTheProfile()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Showcase");
			Game.Controller.currentProfile.profileData.traveledKm = 3.5f;
			string panel = game.Run("click Canvas/CompanyButton", "show Canvas/Company/Content");
			Assert.Contains("Name  text=\"Showcase\"", panel);
			// 3.5 km is shown with two decimals and the unit.
			Assert.Contains("Distance  text=\"3.50 km\"", panel);
			Assert.Contains("Hard worker", panel);
		}
	}

	[Fact]
	public void PlayTimeCountsASecondPerSecondOfGameTime()
	{
		using (var game = new Game())
		{
			game.EnterWithNewProfile("Clock");
			int before = Game.Controller.currentProfile.profileData.playtime;
			game.Run("wait 10");
			// Play time grows by exactly 10 over a 10 s wait of game time, one count per second.
			Assert.Equal(before + 10, Game.Controller.currentProfile.profileData.playtime);
		}
	}
}
