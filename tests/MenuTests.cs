/*
 * Drives the profile menu with typed click and type commands and checks the outcome on disk and in
 * the controller. A named profile becomes one file under the profiles folder and is listed with
 * its name and the start coins after a restart. A blank name makes nothing, and a second Create
 * brings up a suggested name that can be taken. A profile built in code keeps every data field
 * through a save and a load.
 */
using System.IO;
using System.Linq;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// Scene paths of the profile list and the new-profile form; child names are appended to them
	/// to build each command.
	/// </summary>
	const string List = "Canvas/Profiles/Content/List";
	const string Form = "Canvas/NewProfile/Content";

	[Fact]
	public void CreatingAProfileSavesItWithTheStartCoinsAndListsItAfterARestart()
	{
		using (var game = new Game())
		{
			game.Run("click " + List + "/NewProfile(Clone)", "type " + Form + "/Name Big Builders", "click " + Form + "/Create");

			Assert.Single(Directory.GetFiles(Path.Combine(game.Data, "profiles")));
			Assert.Equal("Big Builders", GameController.getInstance().currentProfile.userName);

			game.Restart();
			string shown = game.Run("show " + List);
			Assert.Contains("Name  text=\"Big Builders\"", shown);
			Assert.Contains("Coins  text=\"" + Scenes.StartCoins + "\"", shown);
		}
	}

	[Fact]
	public void ABlankNameMakesNoProfileAndTheSecondTryShowsTheSuggestedName()
	{
		using (var game = new Game())
		{
			// The name typed is only spaces, so the first Create leaves the Reminder inactive and
			// writes no file.
			game.Run("click " + List + "/NewProfile(Clone)", "type " + Form + "/Name    ", "click " + Form + "/Create");
			Assert.Contains("is not active", game.Run("show " + Form + "/Reminder"));

			game.Run("click " + Form + "/Create");
			// Only the second Create with the same blank name shows the Reminder, and still no
			// profile file exists.
			Assert.Contains("Company no. 1", game.Run("show " + Form + "/Reminder"));
			Assert.Empty(Directory.GetFiles(Path.Combine(game.Data, "profiles")));

			// Taking the suggestion from the Reminder creates the profile under the suggested
			// name.
			game.Run("click " + Form + "/Reminder/UseName");
			Assert.Equal("Company no. 1", GameController.getInstance().currentProfile.userName);
		}
	}

	[Fact]
	public void EveryProfileDataFieldSurvivesASaveAndALoad()
	{
		using (var game = new Game())
		{
			var profile = new Profile { userName = "Saved Co", userAvatar = "avatar_2", gender = Profile.UserGender.FEMALE };
			var pd = profile.profileData;
			pd.coins = 1234; pd.constructionsStarted = 3;
			pd.skillDigging = 11; pd.skillTransporting = 12; pd.skillRolling = 13; pd.skillPickingUp = 14; pd.skillCementFilling = 15;
			pd.unlockedDistricts = new System.Collections.Generic.List<string> { "North", "Harbour" };
			// One tutorial flag is false, so the round trip is checked for false entries as well
			// as true ones.
			pd.shownTutorials["0"] = true; pd.shownTutorials["8"] = false;
			pd.traveledKm = 1.5f; pd.excavatorTraveledKm = 0.25f; pd.dirtDug = 42.5f; pd.playtime = 3600;
			Profiles.GetInstance().SaveProfile(profile);

			game.Restart();
			var loaded = Profiles.GetInstance().LoadProfile(profile.profileID);
			Assert.NotNull(loaded);
			var ld = loaded.profileData;
			Assert.Equal(("avatar_2", Profile.UserGender.FEMALE, profile.profileID), (loaded.userAvatar, loaded.gender, loaded.profileID));
			Assert.Equal(new[] { 1234, 3, 11, 12, 13, 14, 15, 3600 }, new[] { ld.coins, ld.constructionsStarted, ld.skillDigging, ld.skillTransporting, ld.skillRolling, ld.skillPickingUp, ld.skillCementFilling, ld.playtime });
			Assert.Equal(new[] { 1.5f, 0.25f, 42.5f }, new[] { ld.traveledKm, ld.excavatorTraveledKm, ld.dirtDug });
			Assert.Equal(new[] { "North", "Harbour" }, ld.unlockedDistricts);
			// Both sides are sorted by key, so the comparison does not depend on the order in
			// which the loaded dictionary enumerates.
			Assert.Equal(pd.shownTutorials.OrderBy(p => p.Key), ld.shownTutorials.OrderBy(p => p.Key));
			// saveDate is never set here; this compares whatever value the original holds after
			// SaveProfile with the loaded one.
			Assert.Equal(pd.saveDate, ld.saveDate);
		}
	}
}
