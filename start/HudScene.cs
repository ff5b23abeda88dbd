// The "GameHUD" scene that HudLoader loads next to the game scene: the top bar, the controls, the
// steering containers the vehicles look up, the pause, settings and company panels, and the map
// side (start/MapHud.cs), the shop side (ShopHud.cs) and the site side (SiteHud.cs).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>
	/// Builds the whole HUD in a fixed order: the notice assets, an EventSystem, a Canvas with its
	/// ScreenManager, each HUD area, the buttons that open panels, and finally the panel list. The
	/// ScreenManager must exist before BuildTopBar, which fetches it from the canvas. The pause,
	/// settings and company panels must exist before the buttons that open them are wired.
	/// </summary>
	static void BuildHud()
	{
		// MGNotifications2 reads the notice assets when it is first used, in this scene at the latest.
		RegisterNotificationAssets();

		// Unity UI delivers pointer events through an EventSystem; without one, the buttons,
		// toggles and sliders built below get no clicks.
		new GameObject("EventSystem").AddComponent<EventSystem>();

		// The tutorial sequencer lives in "Game" (the session reaches it before this scene is there).
		var tutorials = TutorialManager.GetInstance();

		// Every HUD area below is parented to this object, so all of them share its Canvas and
		// ScreenManager.
		var canvas = Node("Canvas", null);
		canvas.AddComponent<Canvas>();
		// Added before any Build call: BuildTopBar looks it up on the canvas transform, and the
		// panel builders receive it as screens.
		var screens = canvas.AddComponent<ScreenManager>();

		BuildTopBar(canvas.transform);
		var controls = BuildControls(canvas.transform);
		BuildSteerings(canvas.transform);
		var pause = BuildPause(canvas.transform);
		var settings = BuildSettings(canvas.transform, screens);
		var company = BuildCompany(canvas.transform, screens);
		// The view is given to the same manager instance that BuildTutorial wires its OK button
		// to.
		tutorials.tutorialUI = BuildTutorial(canvas.transform, tutorials);
		BuildMapHud(canvas.transform, screens);
		BuildShopHud(canvas.transform, screens);
		BuildSiteHud(canvas.transform);
		BuildCargoHud(canvas.transform);
		BuildEarthHud(canvas.transform);
		BuildConcreteHud(canvas.transform);
		BuildCraneHud(canvas.transform);

		// The game view's buttons that open the panels.
		MakeButton(canvas.transform, "PauseButton", "||").onClick.AddPersistentListener(screens, "CloseAndOpenPanel", pause);
		// Like the pause button, this goes through CloseAndOpenPanel, so opening the company panel
		// closes the current one.
		MakeButton(canvas.transform, "CompanyButton", "Company").onClick.AddPersistentListener(screens, "CloseAndOpenPanel", company);
		// Settings can be opened only from the pause panel's button, not from the game view.
		pause.settingsButton.onClick.AddPersistentListener(screens, "CloseAndOpenPanel", settings);

		// Only these four are listed here; BuildMapHud adds the map-side panels to the same list.
		screens.panels.AddRange(new UIPanel[] { controls, pause, settings, company });
		// The ScreenManager starts with no current panel.
		screens.currentPanel = null;
	}

	// ---- the top bar: task, cargo, level, coins ----
	static void BuildTopBar(Transform canvas)
	{
		var bar = Node("TopBar", canvas);
		// UITopBar receives every widget built below through its fields.
		var top = bar.AddComponent<UITopBar>();

		top.coinsValue = Label(bar.transform, "Coins", "");
		// Looks the ScreenManager up on the canvas, so it depends on BuildHud adding it first;
		// without it GetComponent returns null. The panel is opened by the id "CoinsStore", not by
		// a reference.
		MakeButton(bar.transform, "AddCoins", "+").onClick.AddPersistentListener(canvas.GetComponent<ScreenManager>(), "CloseAndOpenPanelWithId", "CoinsStore");

		// Level display: a text and a fill Image, both children of the "Level" container.
		top.expContainer = Node("Level", bar.transform);
		top.expText = Label(top.expContainer.transform, "Text", "");
		top.expFillSlider = Node("Fill", top.expContainer.transform).AddComponent<Image>();

		// Cargo display, built the same way as the level display: a text and a fill Image under
		// "Cargo".
		top.vehicleCargoContainer = Node("Cargo", bar.transform);
		top.cargoText = Label(top.vehicleCargoContainer.transform, "Text", "");
		top.cargoFillSlider = Node("Fill", top.vehicleCargoContainer.transform).AddComponent<Image>();

		// The tracked construction's task; hidden until a site is tracked.
		top.currentTaskContainer = Node("Task", bar.transform, false);
		// Every task widget below is a child of this hidden container, so all of them stay hidden
		// with it.
		var task = top.currentTaskContainer.transform;
		top.taskName = Label(task, "Name", "");
		top.percentageText = Label(task, "Percent", "");
		top.taskPercentageFill = Node("Fill", task).AddComponent<Image>();
		top.circle = Node("Circle", task);
		top.circle.AddComponent<Image>();
		// The Image is added on the line before, so GetComponent on the next line finds it and the
		// circle fills its own Image.
		top.mainProgressCircle = top.circle.AddComponent<UIProgressCircle>();
		top.mainProgressCircle.fillImage = top.circle.GetComponent<Image>();
		// UIText, not the Label helper, holds the circle's number.
		top.mainCircleNumber = Node("Number", top.circle.transform).AddComponent<UIText>();
		var info = Node("Info", task);
		top.modalWindowUI = info.AddComponent<ModalWindowUI>();
		top.modalWindowUI.header = Label(info.transform, "Header", "");
		top.modalWindowUI.description = Label(info.transform, "Description", "");
		var tasksToggle = Node("TasksToggle", task);
		tasksToggle.AddComponent<Image>();
		top.tasksToggle = tasksToggle.AddComponent<Toggle>();
		Label(tasksToggle.transform, "Label", "Tasks");
		// Each value change of the toggle calls OpenCloseTasksList on the top bar.
		top.tasksToggle.onValueChanged.AddPersistentListener(top, "OpenCloseTasksList");
		// The task list starts hidden; its rows are instances of the TopBarTaskPrefab row, added
		// under "List".
		top.tasksContainer = Node("Tasks", task, false);
		top.tasksList = (RectTransform)Node("List", top.tasksContainer.transform).transform;
		top.taskPrefab = (RectTransform)TopBarTaskPrefab().transform;
	}

	// ---- the controls panel (always shown) ----
	static UIPanelControls BuildControls(Transform canvas)
	{
		var panel = Node("Controls", canvas);
		var controls = panel.AddComponent<UIPanelControls>();
		// isStatic and isInHistory keep this panel out of the usual open/close history handling.
		controls.panelName = "Controls";
		controls.isStatic = true;
		controls.isInHistory = false;
		// Starts empty but not null, so code that reads modeButtons finds a list.
		controls.modeButtons = new List<UIPanelControls.UIVehicleModes>();
		var content = Node("Content", panel.transform);
		// Both buttons call UIPanelControls methods directly, not through the ScreenManager.
		MakeButton(content.transform, "SwitchVehicle", "Next vehicle").onClick.AddPersistentListener(controls, "SwitchVehicle");
		MakeButton(content.transform, "SwitchCamera", "Camera").onClick.AddPersistentListener(controls, "SwitchCamera");
		return controls;
	}

	// ---- the steering containers, one per "VehicleUiCategory" the vehicles announce ----
	static void BuildSteerings(Transform canvas)
	{
		// The object name is spelled "SteeringCotainer" exactly; it is kept as is.
		var root = Node("SteeringCotainer", canvas);
		var steerings = root.AddComponent<UISteerings>();
		// Creates a hidden container under the root, lets fill add its widgets, then registers the
		// container under the category id that vehicles announce.
		void Add(string objectName, string category, System.Action<Transform> fill = null)
		{
			var container = Node(objectName, root.transform, false);
			fill?.Invoke(container.transform);
			// The id is the category, not the object name: the "DumpTruck" container is registered
			// as "VehicleDumper".
			steerings.steerings.Add(new UISteerings.UIVehicleSteeringsDict { id = category, container = container });
		}
		// The excavator's and the semi tractor's toggles are found by path (Excavator,
		// JointConnector, TrailerConector).
		Add("Excavator", "VehicleExcavator", t =>
		{
			// The toggles sit at Working/ReleaseToolButton/Button and
			// Working/ReleaseHookButton/Button, the paths they are found by.
			var working = Node("Working", t).transform;
			MakeToggle(Node("ReleaseToolButton", working).transform, "Button", "Release tool", false);
			MakeToggle(Node("ReleaseHookButton", working).transform, "Button", "Release hook", false);
		});
		Add("SemiTractor", "SemiTractor", t =>
		{
			// The names "RampButton" and "DisconectButton", with their spelling, are what the path
			// lookup expects.
			MakeToggle(t, "RampButton", "Ramp", false);
			MakeToggle(t, "DisconectButton", "Trailer", false);
		});
		// Categories with no fill get an empty hidden container.
		Add("DumpTruck", "VehicleDumper");
		Add("CementMixer", "CementMixer");
		Add("CementPomp", "CementPomp");
		Add("Crane", "Crane");
		Add("StaticCrane", "StaticCrane");
		Add("Loader", "Loader");
		Add("Forklift", "Forklift");
		Add("Flatbed", "Flatbed", t =>
		{
			// A press raises "SteeringEvent" Platforms 1, the release 0.
			var platforms = MakeButton(t, "Platforms", "Platforms");
			// ButtonEvents carries the event name "Platforms" for the steering event.
			var input = platforms.gameObject.AddComponent<ButtonEvents>();
			input.eventName = "Platforms";
			platforms.onClick.AddPersistentListener(input, "KeyDown");
			// Both listeners fire on the same click, KeyDown first and KeyUp second, in the order
			// they are added.
			platforms.onClick.AddPersistentListener(input, "KeyUp");
		});
		Add("Pickup", "Pickup");
	}

	/// <summary>
	/// Image first, then the Toggle, then a "Label" child; the returned Toggle is the one on go.
	/// </summary>
	static Toggle MakeToggle(Transform parent, string name, string label, bool on)
	{
		var go = Node(name, parent);
		go.AddComponent<Image>();
		var toggle = go.AddComponent<Toggle>();
		// isOn is set before callers add listeners, so this initial value triggers none of their
		// handlers.
		toggle.isOn = on;
		Label(go.transform, "Label", label);
		return toggle;
	}

	/// <summary>
	/// Sets min and max before value, since a Slider clamps its value to the range: with the
	/// default range 0 to 1, setting 5 first would keep 1.
	/// </summary>
	static Slider MakeSlider(Transform parent, string name, string label, float min, float max, float value)
	{
		var go = Node(name, parent);
		var slider = go.AddComponent<Slider>();
		slider.minValue = min;
		slider.maxValue = max;
		slider.value = value;
		Label(go.transform, "Label", label);
		return slider;
	}

	// ---- the pause panel ----
	static UIPause BuildPause(Transform canvas)
	{
		// Closed until opened, so that each opening runs OnEnable, which refreshes the coins.
		var panel = Node("Pause", canvas, false);
		// UIPause receives the title-less widgets below; the title is a plain label.
		var pause = panel.AddComponent<UIPause>();
		pause.panelName = "Pause";
		var content = Node("Content", panel.transform, false).transform;
		Label(content, "Title", "Pause");
		pause.coinsValue = Label(content, "Coins", "");
		// UIPause wires resume and its own quit/settings handlers itself when it is enabled.
		pause.resumeButton = MakeButton(content, "Resume", "Resume");
		pause.settingsButton = MakeButton(content, "Settings", "Settings");
		pause.quitButton = MakeButton(content, "SaveAndExit", "Save and exit");
		// Save and exit calls SaveGameAndExit on the panel.
		pause.quitButton.onClick.AddPersistentListener(pause, "SaveGameAndExit");
		// The menu loads a second later; the button is off meanwhile, so the game is saved once.
		pause.quitButton.onClick.AddPersistentListener(pause.quitButton, "set_interactable", false);
		// Leaves without the save step, calling GoToMenu directly.
		MakeButton(content, "GoToMenu", "Exit without saving").onClick.AddPersistentListener(pause, "GoToMenu");
		var list = Node("Notifications", content);
		pause.scrollView = list.AddComponent<ScrollRect>();
		// The list is both the notices container and the ScrollRect's content, so the rows added
		// to it scroll.
		pause.notificationsContainer = (RectTransform)Node("List", list.transform).transform;
		pause.scrollView.content = pause.notificationsContainer;
		// A sibling label shown for an empty list, outside the scrolled container.
		pause.emptyNotificationsList = (RectTransform)Label(list.transform, "Empty", "No notifications").transform;
		// The row prefab comes from HudAssets, the same one on each call.
		pause.notificationItemPrefab = (RectTransform)NotificationRowPrefab().transform;
		return pause;
	}

	// ---- the settings panel (values kept by GameSettings) ----
	static UISettings BuildSettings(Transform canvas, ScreenManager screens)
	{
		var panel = Node("Settings", canvas);
		// UISettings reads the values kept by GameSettings through the widgets below.
		var ui = panel.AddComponent<UISettings>();
		ui.panelName = "Settings";
		var content = Node("Content", panel.transform, false).transform;
		Label(content, "Title", "Settings");

		// Inspector values first, then the events, so that building the scene changes no setting.
		ui.soundSlider = MakeSlider(content, "Sound", "Sound", 0f, 1f, 1f);
		ui.musicSlider = MakeSlider(content, "Music", "Music", 0f, 1f, 1f);
		ui.sensitivitySlider = MakeSlider(content, "Sensitivity", "Sensitivity", 0f, 1f, 0.5f);
		ui.vibration = MakeToggle(content, "Vibration", "Vibration", true);
		// One ToggleGroup on the content makes the ISO and SAE toggles mutually exclusive, with
		// ISO on at start.
		var group = content.gameObject.AddComponent<ToggleGroup>();
		ui.excavatorISO = MakeToggle(content, "ExcavatorISO", "Excavator ISO", true);
		ui.excavatorSAE = MakeToggle(content, "ExcavatorSAE", "Excavator SAE", false);
		ui.excavatorISO.group = group;
		ui.excavatorSAE.group = group;
		// The steering label cycles through these three names; the arrows step the index by -1 and
		// +1.
		ui.steeringName = new List<string> { "Buttons", "Steering wheel", "Tilt" };
		MakeButton(content, "SteeringPrevious", "<").onClick.AddPersistentListener(ui, "SteeringChanged", -1);
		ui.steering = Label(content, "Steering", "");
		MakeButton(content, "SteeringNext", ">").onClick.AddPersistentListener(ui, "SteeringChanged", 1);
		MakeButton(content, "Back", "Back").onClick.AddPersistentListener(screens, "Back");

		// Listeners are added only now, after every starting value is set above.
		ui.soundSlider.onValueChanged.AddPersistentListener(ui, "SoundChanged");
		ui.musicSlider.onValueChanged.AddPersistentListener(ui, "MusicChanged");
		ui.sensitivitySlider.onValueChanged.AddPersistentListener(ui, "SensitivityChanged");
		ui.vibration.onValueChanged.AddPersistentListener(ui, "VibrationChanged");
		// Both toggles call the same handler, so one switch in the group can call it once for each
		// toggle whose value changes.
		ui.excavatorISO.onValueChanged.AddPersistentListener(ui, "ExcavatorSteeringChanged");
		ui.excavatorSAE.onValueChanged.AddPersistentListener(ui, "ExcavatorSteeringChanged");
		return ui;
	}

	// ---- the company panel ----
	static UIProfilePanel BuildCompany(Transform canvas, ScreenManager screens)
	{
		var panel = Node("Company", canvas);
		// UIProfilePanel receives the profile, level, vehicle and mission widgets through its
		// fields.
		var ui = panel.AddComponent<UIProfilePanel>();
		ui.panelName = "Company";
		var content = Node("Content", panel.transform, false).transform;
		ui.profileIcon = Node("Icon", content).AddComponent<Image>();
		ui.profileName = Label(content, "Name", "");
		ui.currentLevel = Label(content, "Level", "");
		ui.maxLevel = Label(content, "MaxLevel", "");
		ui.currentLevelStats = Label(content, "LevelStats", "");
		ui.levelFill = Node("LevelFill", content).AddComponent<Image>();
		ui.levelFillPercent = Label(content, "LevelPercent", "");
		ui.companyValue = Label(content, "CompanyValue", "");
		ui.totalDistance = Label(content, "Distance", "");
		ui.fines = Label(content, "Finished", "");
		ui.currentTruckImage = Node("VehicleIcon", content).AddComponent<Image>();
		ui.currentTruckName = Label(content, "VehicleName", "");

		// The mission block starts hidden, and the "No construction selected" label is its
		// alternative.
		ui.missionData = Node("Mission", content, false);
		ui.missionName = Label(ui.missionData.transform, "Name", "");
		ui.missionDescription = Label(ui.missionData.transform, "Description", "");
		ui.missionFill = Node("Fill", ui.missionData.transform).AddComponent<Image>();
		ui.missionFillPercent = Label(ui.missionData.transform, "Percent", "");
		ui.noMissionData = Label(content, "NoMission", "No construction selected").gameObject;

		// The achievement data list; the rows are instances of AchievementRowPrefab, placed under
		// "Achievements".
		ui.achievementsList = Achievements();
		ui.achievementsContainer = (RectTransform)Node("Achievements", content).transform;
		ui.achievementPrefab = (RectTransform)AchievementRowPrefab().transform;

		MakeButton(content, "Leaderboards", "Leaderboards").onClick.AddPersistentListener(ui, "ShowLeaderBoards");
		MakeButton(content, "Invite", "Invite friends").onClick.AddPersistentListener(ui, "InviteFriends");
		MakeButton(content, "ShareFacebook", "Share").onClick.AddPersistentListener(ui, "ShareOnFacebook");
		MakeButton(content, "ShareTwitter", "Tweet").onClick.AddPersistentListener(ui, "ShareOnTwitter");
		// Close goes through the ScreenManager's ClosePanel, not a method of the panel.
		MakeButton(content, "Close", "Close").onClick.AddPersistentListener(screens, "ClosePanel");
		return ui;
	}

	// ---- the tutorial view (TutorialManager shows its steps here) ----
	static UITutorial BuildTutorial(Transform canvas, TutorialManager manager)
	{
		// The tutorial view starts hidden; UITutorial and its Animator sit on the same object.
		var go = Node("Tutorial", canvas, false);
		var ui = go.AddComponent<UITutorial>();
		ui.tutorialAnimator = go.AddComponent<Animator>();
		// The view slides to the top, middle or bottom of the screen on its trigger.
		ui.tutorialAnimator.runtimeAnimatorController = new RuntimeAnimatorController { name = "Tutorial" };
		// The state names double as trigger names: each transition's trigger is named after its
		// target state.
		string[] places = { "Hidden", "Top", "Middle", "Bottom" };
		foreach (var place in places)
			ui.tutorialAnimator.runtimeAnimatorController.AddState(place, 1f);
		// From each of the 4 states there is a transition to Top, Middle and Bottom, since i
		// starts at 1 and Hidden is never a target: 4 × 3 = 12 transitions, self-transitions such
		// as Top to Top included.
		foreach (var from in places)
			for (int i = 1; i < places.Length; i++)
				ui.tutorialAnimator.runtimeAnimatorController.AddTransition(from, places[i], places[i], AnimatorConditionMode.If, 0f);
		ui.marker = (RectTransform)Node("Marker", go.transform).transform;
		ui.header = Label(go.transform, "Header", "");
		ui.description = Label(go.transform, "Description", "");
		// OK calls CloseTutorial on the manager passed in, the same one that holds this view.
		MakeButton(go.transform, "Next", "OK").onClick.AddPersistentListener(manager, "CloseTutorial");
		return ui;
	}
}
