// The scenes and assets of the game, built in code as the Unity editor would have saved them: the
// game's own components with their inspector values and the UI events wired to their handlers.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scenes
{
	/// <summary>The coins a new profile starts with (EnvironmentConfiguration.startCoinsValue).</summary>
	public const int StartCoins = 20000;

	/// <summary>
	/// The three asset sets are registered first, then each scene name is paired with the method
	/// that builds it, so a scene is built from scratch every time SceneManager loads it.
	/// </summary>
	public static void Register()
	{
		RegisterGameAssets();
		RegisterNotificationAssets();
		SceneManager.Register("Menu", BuildMenu);
		SceneManager.Register(GameSceneName, BuildGame);
		SceneManager.Register("GameHUD", BuildHud);
	}

	// ---- building blocks ----
	static GameObject Node(string name, Transform parent, bool active = true)
	{
		// The object gets a RectTransform in place of a plain Transform, and SetParent with false
		// keeps its local position, rotation and scale. With a null parent the object stays at the
		// root, which is how scene roots and prefabs are made.
		var go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		// Activation comes after parenting, so a node built inactive, such as "Restored" or the
		// new-profile form, starts hidden under an active parent.
		go.SetActive(active);
		return go;
	}
	static Text Label(Transform parent, string name, string text)
	{
		var t = Node(name, parent).AddComponent<Text>();
		t.text = text;
		return t;
	}
	static Button MakeButton(Transform parent, string name, string label)
	{
		var go = Node(name, parent);
		go.AddComponent<Image>();
		var b = go.AddComponent<Button>();
		// With a null label the button gets no child Text, but every call here passes one.
		if (label != null) Label(go.transform, "Label", label);
		return b;
	}
	static Sprite Blank(string name)
	{
		// A 1x1 texture whose rect covers the whole texture, with the pivot at the bottom-left
		// corner.
		var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		s.name = name;
		return s;
	}
	/// <summary>A prefab: built once, kept outside every scene, rebuilt after the engine was reset.</summary>
	static GameObject Prefab(ref GameObject cache, Func<GameObject> build)
	{
		// This test uses UnityEngine.Object's bool operator, which is false for null and also for
		// a destroyed object.
		if (!cache)
			using (Engine.Building())
			{
				// The cache is assigned before MarkAsAsset runs. If build throws, the using still
				// closes the Building scope and the cache keeps its old value.
				cache = build();
				cache.MarkAsAsset();
			}
		// Until the cached object is destroyed, every caller gets the same instance, so changes
		// made through one reference show in all of them.
		return cache;
	}

	// ---- the "Menu" scene ----
	static GameObject s_ProfileRow, s_NewProfileRow;

	/// <summary>
	/// Builds the menu scene in this order: the GameController object with its services and
	/// settings, an EventSystem, and a Canvas whose ScreenManager switches between the profile list
	/// and the new-profile panel.
	/// </summary>
	static void BuildMenu()
	{
		// The game's services live on the GameController object, which GameController.Awake keeps
		// across scene loads; they wake before GameController, which uses them in its Awake.
		var gc = new GameObject("GameController");
		gc.AddComponent<GameSettings>();
		gc.AddComponent<MGPaymentSystem>();
		gc.AddComponent<Profiles>();
		gc.AddComponent<SpritesAtlas>();
		gc.AddComponent<AudioManager>();
		gc.AddComponent<CursorsManager>();
		gc.AddComponent<FacebookManager>();
		gc.AddComponent<SocialManager>();
		gc.AddComponent<MGAnalytics>();
		gc.AddComponent<Rate>();
		// The licence check reads the store's key in its Start (an empty key here).
		var licence = gc.AddComponent<CheckLVL>();
		var controller = gc.AddComponent<GameController>();
		controller.environmentConfiguration.startCoinsValue = StartCoins;
		controller.environmentConfiguration.traveledDistanceMultiplier = 0.001f;
		// The configuration and the licence check are given one shared Store instance.
		controller.environmentConfiguration.store = licence.store = ScriptableObject.CreateInstance<Store>();
		controller.environmentConfiguration.firstVehicle = FirstVehicleObject();
		controller.buildingProjectsList = SiteProjects();
		// A layer index n gives the single-bit mask 1 << n; for example, layer 8 would give 256.
		// Product prefabs use this same layer.
		controller.vehiclesMask = 1 << LayerMask.NameToLayer("Product");

		new GameObject("EventSystem").AddComponent<EventSystem>();

		var canvas = Node("Canvas", null);
		canvas.AddComponent<Canvas>();
		var screens = canvas.AddComponent<ScreenManager>();

		// The profile list.
		var profilesPanel = Node("Profiles", canvas.transform);
		var profiles = profilesPanel.AddComponent<UIProfiles>();
		profiles.panelName = "Profiles";
		var content = Node("Content", profilesPanel.transform);
		Label(content.transform, "Title", "Choose your company");
		profiles.profilesList = (RectTransform)Node("List", content.transform).transform;
		// Each persistent listener names its handler as a string on the given target, so the
		// string must match a method on that target.
		MakeButton(content.transform, "DeleteAll", "Delete all").onClick.AddPersistentListener(profiles, "DeleteAll");
		var restore = MakeButton(content.transform, "Restore", "Restore from the cloud");
		restore.onClick.AddPersistentListener(profiles, "RestoreProfile");
		profiles.restorePanel = restore.gameObject;
		profiles.restoringPanel = Label(content.transform, "Restoring", "Restoring...").gameObject;
		// Of the three restore states, only the restore button starts visible. "Restoring" is
		// hidden here, and "Restored" is created inactive.
		profiles.restoringPanel.SetActive(false);
		profiles.restoredPanel = Node("Restored", content.transform, false);
		Label(profiles.restoredPanel.transform, "Message", "Your companies were restored from the cloud");
		// The OK button passes false to SetActive on the Restored node, which hides it again.
		MakeButton(profiles.restoredPanel.transform, "Close", "OK").onClick.AddPersistentListener(profiles.restoredPanel, "SetActive", false);
		profiles.profilePrefab = (RectTransform)Prefab(ref s_ProfileRow, BuildProfileRow).transform;
		// The new-company row is a plain button with no listener of its own.
		profiles.newProfilePrefab = (RectTransform)Prefab(ref s_NewProfileRow, () =>
		{
			var row = Node("NewProfile", null);
			row.AddComponent<Image>();
			row.AddComponent<Button>();
			Label(row.transform, "Label", "+ New company");
			return row;
		}).transform;

		// The new-profile panel.
		var newPanel = Node("NewProfile", canvas.transform);
		var newProfile = newPanel.AddComponent<UINewProfile>();
		newProfile.panelName = "NewProfile";
		newProfile.uiProfiles = profiles;
		profiles.newProfilePanel = newProfile;
		// The form starts inactive.
		var form = Node("Content", newPanel.transform, false);
		Label(form.transform, "Title", "New company");
		var nameField = Node("Name", form.transform);
		newProfile.input = nameField.AddComponent<InputField>();
		newProfile.input.textComponent = Label(nameField.transform, "Text", "");
		newProfile.input.placeholder = Label(nameField.transform, "Placeholder", "Company name");
		var avatars = Node("Avatars", form.transform);
		var avatarScroll = avatars.AddComponent<ScrollRect>();
		avatarScroll.content = (RectTransform)Node("Content", avatars.transform).transform;
		newProfile.avatars = new[] { "avatar_0", "avatar_1", "avatar_2" };
		foreach (var avatar in newProfile.avatars)
			Node(avatar, avatarScroll.content).AddComponent<Image>().sprite = Blank(avatar);
		newProfile.scroll = avatars.AddComponent<HorizontalScrollSnap>();
		MakeButton(form.transform, "Previous", "<").onClick.AddPersistentListener(newProfile.scroll, "PreviousScreen");
		MakeButton(form.transform, "Next", ">").onClick.AddPersistentListener(newProfile.scroll, "NextScreen");
		newProfile.IClooudText = Label(form.transform, "ICloud", "Your companies are kept in the cloud").gameObject;
		var create = MakeButton(form.transform, "Create", "Create");
		newProfile.createButton = create.gameObject;
		// Persistent listeners run in the order they are added. The profile is created, the list
		// is refreshed and the panel is switched to the profile list before the LoadScene on this
		// button runs. That LoadScene validates against newProfile.
		create.onClick.AddPersistentListener(newProfile, "CreateProfile");
		create.onClick.AddPersistentListener(profiles, "RefreshList");
		create.onClick.AddPersistentListener(screens, "CloseAndOpenPanel", profiles);
		create.onClick.AddPersistentListener(GameLoader(create.gameObject, newProfile), "Load");
		MakeButton(form.transform, "Back", "Back").onClick.AddPersistentListener(screens, "Back");
		// This modal starts hidden. Its "Use this name" button repeats the Create chain but calls
		// AcceptSuggestedName where Create calls CreateProfile, and it also hides the modal.
		var reminderWindow = Node("Reminder", form.transform, false);
		newProfile.reminder = reminderWindow.AddComponent<ChangeModalWindow>();
		newProfile.reminder.header = Label(reminderWindow.transform, "Header", "");
		var useName = MakeButton(reminderWindow.transform, "UseName", "Use this name");
		useName.onClick.AddPersistentListener(newProfile, "AcceptSuggestedName");
		useName.onClick.AddPersistentListener(reminderWindow, "SetActive", false);
		useName.onClick.AddPersistentListener(profiles, "RefreshList");
		useName.onClick.AddPersistentListener(screens, "CloseAndOpenPanel", profiles);
		useName.onClick.AddPersistentListener(GameLoader(useName.gameObject, newProfile), "Load");
		MakeButton(reminderWindow.transform, "Close", "Close").onClick.AddPersistentListener(reminderWindow, "SetActive", false);

		// The profile list is the panel that shows first.
		screens.currentPanel = profiles;
	}

	/// <summary>
	/// Builds the prefab for one saved-profile row. A click on the row calls SetProfile and then a
	/// LoadScene that does no validation. The Delete and Restore buttons call the UIProfile on the
	/// same row.
	/// </summary>
	static GameObject BuildProfileRow()
	{
		var row = Node("Profile", null);
		row.AddComponent<Image>();
		var button = row.AddComponent<Button>();
		row.AddComponent<Animator>();
		var ui = row.AddComponent<UIProfile>();
		ui.profileName = Label(row.transform, "Name", "");
		ui.saveDate = Label(row.transform, "Date", "");
		ui.coins = Label(row.transform, "Coins", "");
		ui.deleteProfile = MakeButton(row.transform, "Delete", "Delete");
		ui.deleteProfile.onClick.AddPersistentListener(ui, "DeleteProfile");
		ui.iCloud = Node("ICloud", row.transform);
		MakeButton(ui.iCloud.transform, "Restore", "Restore").onClick.AddPersistentListener(ui, "RestoreProfile");
		button.onClick.AddPersistentListener(ui, "SetProfile");
		button.onClick.AddPersistentListener(GameLoader(row, null), "Load");
		return row;
	}

	/// <summary>The LoadScene component that enters the game; with a new-profile panel it loads only for a valid name.</summary>
	static LoadScene GameLoader(GameObject go, UINewProfile validateWith)
	{
		// The LoadScene is added to the given object, so each button that enters the game owns its
		// own loader.
		var loader = go.AddComponent<LoadScene>();
		loader.sceneName = GameSceneName;
		// Validation is switched on exactly when a panel is given. The profile rows pass null, so
		// they load without a name check.
		loader.validate = validateWith != null;
		loader.newProfile = validateWith;
		return loader;
	}
}
