/*
 * Drives the flatbed, forklift, semi tractor and excavator through scripted `Game.Run` commands,
 * then checks the game state each action leaves. It covers cargo space and platform closing, fork
 * lifting and tilting, trailer hitching and the camera, steering events, and excavator tool swaps.
 * Each test starts a fresh profile through `Enter`, which clears the shared notification
 * singleton. The test then switches to its vehicle with `Drive` before acting. Tests that save and
 * exit re-enter the same profile by name and assert that the state survived. Most tests end by
 * asserting that `Engine.Exceptions` is empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The cargo machines: the Flatbed's bed, the Forklift's forks, the trailer hitch, the on-screen and keyboard controls.</summary>
public class CargoTests
{
	/// <summary>
	/// Prefix shared by every on-screen vehicle control path in these tests.
	/// </summary>
	const string Steering = "Canvas/SteeringCotainer/";
	/// <summary>
	/// A click command on the Flatbed's Platforms control, which opens or closes the bed.
	/// </summary>
	const string Platforms = "click " + Steering + "Flatbed/Platforms";
	/// <summary>
	/// A click command on the vehicle switch button; each run moves to the next vehicle.
	/// </summary>
	const string Switch = "click Canvas/Controls/Content/SwitchVehicle";
	/// <summary>
	/// The fork's trigger object; a pallet that is lifted ends up parented under this path.
	/// </summary>
	const string ForkTrigger = "Forklift/Arm/Fork/ForkTrigger";

	/// <summary>
	/// `MGNotifications2` is one process-wide instance, so notices from earlier tests stay unless
	/// cleared.
	/// </summary>
	static MGNotifications2 Notices { get { return MGNotifications2.GetInstance(); } }
	/// <summary>
	/// Counts logged notices of one type, so a test can assert that exactly one was raised.
	/// </summary>
	static int Noticed(MGNotifications2.NotificationTypes type) { return Notices.GetNotifications().Count(n => n.notificationType == type); }
	static CargoContainer Bed { get { return GameObject.Find("Flatbed/Cargo").GetComponent<CargoContainer>(); } }
	/// <summary>
	/// Returns the text of the top bar cargo label, where the bed's fill shows as a percentage.
	/// </summary>
	static string CargoText(Game game) { return game.Run("show Canvas/TopBar/Cargo/Text"); }

	static void Enter(Game game, string company)
	{
		// The profile name also names the company and is used to re-enter the profile after a
		// reload.
		game.EnterWithNewProfile(company);
		// Cleared after entering so that the counts only include notices raised by the test
		// itself.
		Notices.ClearNotifications();
	}

	/// <summary>Switches vehicle until the named one is driven.</summary>
	static void Drive(Game game, string vehicle)
	{
		// Gives up after 10 switches without failing; a vehicle missing from the cycle shows up as
		// a later assertion failure instead.
		for (int i = 0; i < 10 && Game.Controller.currentVehicle.name != vehicle; i++) game.Run(Switch);
	}

	static void Load(Game game, string piece, float z)
	{
		// The move places the piece and the touch hands it to the bed's trigger; pieces differ
		// only by their z coordinate.
		game.Run("move " + piece + " 4446 59 " + z, "touch Flatbed/Cargo " + piece);
	}

	[Fact]
	public void TheFlatbedRefusesAThirdItemCantCloseOverfullAndKeepsItsFillAcrossAReload()
	{
		using (var game = new Game())
		{
			Enter(game, "Haulers");
			Drive(game, "Flatbed");
			game.Run(Platforms);
			// Two crates fit and raise no space notice; the pallet is refused with exactly one
			// `NO_CARGO_SPACE`.
			Load(game, "Crate1", 2650);
			Load(game, "Crate2", 2652);
			Assert.Equal(0, Noticed(MGNotifications2.NotificationTypes.NO_CARGO_SPACE));
			Load(game, "Pallet", 2651);
			Assert.Equal(1, Noticed(MGNotifications2.NotificationTypes.NO_CARGO_SPACE));

			// Closing while overfull raises `CANT_CLOSE` and leaves the bed open.
			game.Run(Platforms);
			Assert.Equal(1, Noticed(MGNotifications2.NotificationTypes.CANT_CLOSE));
			Assert.True(Bed.isOpen);

			// The part command moves `Crate2` off the bed, which brings the fill down to 62%.
			game.Run("move Crate2 4460 57 2660", "part Flatbed/Cargo Crate2");
			Assert.Contains("62%", CargoText(game));
			// The 1.5 s wait gives the platform time to finish closing before the check.
			game.Run(Platforms, "wait 1.5");
			Assert.False(Bed.isOpen);

			// Save, exit and re-enter by profile name; both the closed bed and the 62% fill must
			// be restored.
			game.Run("click Canvas/PauseButton", "click Canvas/Pause/Content/SaveAndExit", "wait 1.5",
				"click \"Canvas/Profiles/Content/List/Profile Haulers\"", "wait 1");
			Assert.False(Bed.isOpen);
			Assert.Contains("62%", CargoText(game));
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheForkliftLiftsAPalletOnlyAfterTiltingBack()
	{
		using (var game = new Game())
		{
			Enter(game, "Lifters");
			Drive(game, "Forklift");
			// Lifting with R while the forks are level must not pick the pallet up. It stays
			// unparented at y 58, checked to 2 decimals.
			game.Run("move Pallet 4334 58 2508.8", "touch " + ForkTrigger + " Pallet", "key down R", "wait 1", "key up R");
			Assert.Null(GameObject.Find("Pallet").transform.parent);
			Assert.Equal(58f, GameObject.Find("Pallet").transform.position.y, 2);

			// T tilts back for 0.5 s, then R lifts. The pallet becomes a child of the fork trigger
			// and rises above 58.1.
			game.Run("key down T", "wait 0.5", "key up T", "key down R", "wait 1", "key up R");
			var pallet = GameObject.Find(ForkTrigger + "/Pallet");
			Assert.NotNull(pallet);
			Assert.True(pallet.transform.position.y > 58.1f);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheTrailerHitchesOnceByTagAndUnhitchesOnce()
	{
		using (var game = new Game())
		{
			Enter(game, "Truckers");
			var tractor = GameObject.Find("SemiTractor").GetComponent<SemiTractor>();
			// A collider without the tag does not hitch.
			game.Run("touch FlatTrailer/Conector Pallet");
			Assert.False(tractor.conected);

			// The camera's orbit distance is recorded before hitching, so the 10 unit widening and
			// its undo can be checked.
			var camera = Object.FindObjectOfType<EVP.VehicleCameraController>();
			float distance = camera.orbitSettings.distance;
			Drive(game, "SemiTractor");
			// Touching the tagged connector hitches the trailer, turns the disconnect toggle on
			// and raises one `TRAILER_CONNECTED`.
			game.Run("touch FlatTrailer/Conector SemiTractor/TruckConnector");
			Assert.True(tractor.conected);
			Assert.Contains("DisconectButton  toggle=on", game.Run("show " + Steering + "SemiTractor"));
			Assert.Equal(1, Noticed(MGNotifications2.NotificationTypes.TRAILER_CONNECTED));
			// A second touch while hitched changes nothing: the camera widens once.
			game.Run("part FlatTrailer/Conector SemiTractor/TruckConnector", "touch FlatTrailer/Conector SemiTractor/TruckConnector");
			Assert.Equal(distance + 10f, camera.orbitSettings.distance);

			// The button is clicked twice, yet only one `TRAILER_DISCONNECTED` is expected. The
			// joint's body is cleared and the camera returns to its earlier distance.
			game.Run("click " + Steering + "SemiTractor/DisconectButton", "click " + Steering + "SemiTractor/DisconectButton");
			Assert.False(tractor.conected);
			Assert.Null(GameObject.Find("FlatTrailer").GetComponent<ConfigurableJoint>().connectedBody);
			Assert.Equal(1, Noticed(MGNotifications2.NotificationTypes.TRAILER_DISCONNECTED));
			Assert.Equal(distance, camera.orbitSettings.distance);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void TheSteerSliderAndKeysDriveTheDrivenVehicleOnly()
	{
		using (var game = new Game())
		{
			Enter(game, "Drivers");
			Drive(game, "Flatbed");
			// The slider sets the Flatbed's steer value, which appears as `steer=0.5` in its shown
			// state.
			game.Run("slide " + Steering + "Flatbed/Steer 0.5");
			Assert.Contains("steer=0.5", game.Run("show Flatbed"));
			// The Forklift's keys do nothing while the Flatbed is driven.
			float fork = GameObject.Find("Forklift/Arm/Fork").transform.localPosition.y;
			game.Run("key down R", "wait 0.5", "key up R");
			Assert.Equal(fork, GameObject.Find("Forklift/Arm/Fork").transform.localPosition.y);

			// Once the Forklift is driven, the same R key raises the fork above the height
			// recorded earlier.
			Drive(game, "Forklift");
			game.Run("key down R", "wait 0.5", "key up R");
			Assert.True(GameObject.Find("Forklift/Arm/Fork").transform.localPosition.y > fork);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ThePackerFitsTheBedExactlyAndReportsOverflowAs101Percent()
	{
		using (var game = new Game())
		{
			Enter(game, "Packers");
			Drive(game, "Flatbed");
			game.Run(Platforms);
			// Planks are 1 x 4: two fill the 2 x 4 bed side by side; a third bundle does not fit.
			Load(game, "Planks1", 2650);
			// A 1 x 4 bundle fills half of the 2 x 4 bed: 4 / 8 = 0.5. A second bundle fills it: 8
			// / 8 = 1.
			Assert.Equal(0.5f, Bed.CargoPercentage, 3);
			Load(game, "Planks2", 2651);
			Assert.Equal(1f, Bed.CargoPercentage, 3);
			Load(game, "Pipes", 2652);
			// An item that does not fit is reported as 1.01 rather than a larger share of the bed.
			Assert.Equal(1.01f, Bed.CargoPercentage, 3);
		}
	}

	[Fact]
	public void TheCargoStatusRoundTripsAndAnUnreadableOneLoadsOpen()
	{
		using (var game = new Game())
		{
			Enter(game, "Keepers");
			var flatbed = GameObject.Find("Flatbed").GetComponent<Flatbed>();
			// A new profile saves the bed as `"False"`, which is read back as closed.
			Assert.Equal("False", flatbed.SaveVariables()["CargoStatus"]);
			flatbed.LoadVariables(new System.Collections.Generic.Dictionary<string, string> { { "CargoStatus", "True" } });
			Assert.True(Bed.isOpen);
			// Feeding the saved dictionary back in must keep the open bed: `"True"` loads and
			// saves again as `"True"`.
			flatbed.LoadVariables(flatbed.SaveVariables());
			Assert.Equal("True", flatbed.SaveVariables()["CargoStatus"]);
			// With no `CargoStatus` key the bed loads closed; a value that is neither `"True"` nor
			// `"False"` loads it open.
			flatbed.LoadVariables(new System.Collections.Generic.Dictionary<string, string>());
			Assert.False(Bed.isOpen);
			flatbed.LoadVariables(new System.Collections.Generic.Dictionary<string, string> { { "CargoStatus", "ajar" } });
			Assert.True(Bed.isOpen);
		}
	}

	[Fact]
	public void ASliderScalesItsNegativeSideButKeysSendWholeStepsAndZeroOnRelease()
	{
		using (var game = new Game())
		{
			Enter(game, "Tilters");
			var sent = new System.Collections.Generic.List<float>();
			// Records only the `armRotation` values from `SteeringEvent`, which is the channel the
			// Forklift's tilt control uses.
			MgEvents<MgEventStringFloat>.instance["SteeringEvent"] += (name, value) => { if (name == "armRotation") sent.Add(value); };
			Drive(game, "Forklift");
			// With a multiplier of 0.5, a slider value of -0.8 is sent as -0.4, while the positive
			// 0.6 is sent unchanged.
			GameObject.Find(Steering + "Forklift/Tilt").GetComponent<SliderEvents>().negativeMultiplier = 0.5f;
			sent.Clear();
			game.Run("slide " + Steering + "Forklift/Tilt -0.8", "slide " + Steering + "Forklift/Tilt 0.6");
			// Rounding to 3 places absorbs float error in -0.8 × 0.5 before comparing.
			Assert.Equal(new[] { -0.4f, 0.6f }, sent.Select(v => (float)System.Math.Round(v, 3)));
			sent.Clear();
			// Keys ignore the multiplier. T sends -1 and G sends 1, and each release sends 0.
			game.Run("key down T", "key up T", "key down G", "key up G");
			Assert.Equal(new[] { -1f, 0f, 1f, 0f }, sent);
		}
	}

	/// <summary>
	/// A click command on the Excavator's tool cycling button.
	/// </summary>
	const string ChangeTool = "click " + Steering + "Excavator/ChangeTool";
	static Excavator Digger { get { return GameObject.Find("Excavator").GetComponent<Excavator>(); } }

	[Fact]
	public void TheExcavatorTakesAFreeToolByTouchCyclesToTheOtherAndKeepsItAcrossAReload()
	{
		using (var game = new Game())
		{
			Enter(game, "Diggers");
			Drive(game, "Excavator");
			// Holding the bucket, it takes no other tool.
			game.Run("touch Jackhammer(Clone) Excavator/ToolConnector", "part Jackhammer(Clone) Excavator/ToolConnector");
			Assert.Equal("Bucket", Digger.currentTool.name);

			// Releasing leaves no tool, and only then does a touch take the jackhammer.
			game.Run("click " + Steering + "Excavator/Working/ReleaseToolButton/Button");
			Assert.Null(Digger.currentTool);
			game.Run("touch Jackhammer(Clone) Excavator/ToolConnector");
			Assert.Equal("Jackhammer(Clone)", Digger.currentTool.name);
			game.Run(ChangeTool);
			Assert.Equal("Bucket", Digger.currentTool.name);

			// After a save and reload, the bucket must still be the tool and still be parented
			// under `toolParent`.
			game.Run("click Canvas/PauseButton", "click Canvas/Pause/Content/SaveAndExit", "wait 1.5",
				"click \"Canvas/Profiles/Content/List/Profile Diggers\"", "wait 1");
			Assert.Equal("Bucket", Digger.currentTool.name);
			Assert.Equal(Digger.toolParent, Digger.currentTool.transform.parent);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void ChangeToolWrapsToTheFirstTool()
	{
		using (var game = new Game())
		{
			Enter(game, "Cyclers");
			Drive(game, "Excavator");
			// From the bucket, the first change goes to the jackhammer and the next wraps back to
			// the bucket. The dropped jackhammer is left with no parent.
			game.Run(ChangeTool);
			Assert.Equal("Jackhammer(Clone)", Digger.currentTool.name);
			Assert.Equal(Digger.toolParent, Digger.currentTool.transform.parent);
			game.Run(ChangeTool);
			Assert.Equal("Bucket", Digger.currentTool.name);
			Assert.Null(GameObject.Find("Jackhammer(Clone)").transform.parent);
		}
	}

	[Fact]
	public void AToolLoadedAsConnectedGoesOnItsVehicleWithoutADefaultTool()
	{
		using (var game = new Game())
		{
			Enter(game, "Loaders");
			Drive(game, "Excavator");
			game.Run(ChangeTool);
			var hammer = Digger.currentTool;
			// With no default tool to fall back on, reloading the connected hammer's own saved
			// data must keep it as the current, connected tool.
			Digger.defaultTool = null;
			hammer.LoadData(hammer.SaveData());
			Assert.Same(hammer, Digger.currentTool);
			Assert.True(hammer.connected);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
