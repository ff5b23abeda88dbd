// The assets the HUD uses, as the project's asset files would hold them: the notice texts
// (Resources "Notifications") and the prefabs of the HUD's list rows.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	// ---- notices (MGNotifications2 loads every NotificationObject under "Notifications") ----
	struct Notice
	{
		/// <summary>
		/// The notice type; RegisterNotificationAssets uses its enum name for the asset name, the
		/// resource path and the icon name.
		/// </summary>
		public MGNotifications2.NotificationTypes type;
		/// <summary>
		/// The display text, copied unchanged into the asset; placeholders such as {0} and {1} are
		/// left unfilled here.
		/// </summary>
		public string text;
		/// <summary>
		/// Copied to the asset's isTimeBlockable; N sets it only when its third argument is passed
		/// as true.
		/// </summary>
		public bool timeBlockable;
	}

	/// <summary>
	/// Shorthand that keeps each s_Notices entry on one line; leaving out the third argument gives
	/// false, as in the MATERIALS_WAS_BOUGHT entry.
	/// </summary>
	static Notice N(MGNotifications2.NotificationTypes type, string text, bool timeBlockable = false)
	{
		return new Notice { type = type, text = text, timeBlockable = timeBlockable };
	}

	/// <summary>One notice per type the scripts send; {n} are the arguments they pass.</summary>
	static readonly Notice[] s_Notices =
	{
		// cargo and products
		N(MGNotifications2.NotificationTypes.CANT_CLOSE, "The flatbed can't be closed now.", true),
		N(MGNotifications2.NotificationTypes.CANT_DELIVER_PRODUCT_TO_CONSTR_SITE, "This product can't be delivered to the construction site.", true),
		N(MGNotifications2.NotificationTypes.CANT_SELL_PRODUCT, "This product can't be sold.", true),
		N(MGNotifications2.NotificationTypes.CARGO_TO_WALLS, "Bring the cargo to the walls.", true),
		N(MGNotifications2.NotificationTypes.MATERIALS_WAS_BOUGHT, "Materials were bought."),
		N(MGNotifications2.NotificationTypes.NO_CARGO_SPACE, "There is no more space for cargo.", true),
		N(MGNotifications2.NotificationTypes.NO_PRODUCT_IN_NOT_CURRENT_VEHICLE, "{0} has no {1} left.", true),
		N(MGNotifications2.NotificationTypes.WRONG_PRODUCTS_FOR_TASK, "{0} x {1} is not needed for this task.", true),
		// vehicles and machines
		N(MGNotifications2.NotificationTypes.CAR_PLUS, "A new vehicle is waiting at the base."),
		N(MGNotifications2.NotificationTypes.CEMENT_MIXER_NO_CONCRETE, "The cement mixer has no concrete.", true),
		N(MGNotifications2.NotificationTypes.CEMENT_MIXER_WRONG_PLEACE_FOR_CONCRETE, "Concrete can't be poured here.", true),
		N(MGNotifications2.NotificationTypes.CEMENT_MIXER_IN_SHOP_ACTIVE, "The mixer is at the concrete plant: fill it."),
		N(MGNotifications2.NotificationTypes.CEMENT_MIXER_IN_SHOP_START, "Filling the mixer with concrete."),
		N(MGNotifications2.NotificationTypes.CEMENT_MIXER_IN_SHOP_STOP, "The filling stopped."),
		N(MGNotifications2.NotificationTypes.CEMENT_MIXER_IN_SHOP_FULL, "The mixer is full."),
		N(MGNotifications2.NotificationTypes.CEMENT_MIXER_IN_SHOP_BUY_CONCRETE, "{0} l of concrete bought for {1} coins."),
		N(MGNotifications2.NotificationTypes.CEMENT_MIXER_EXIT_SHOP_ACTIVE, "The mixer left the concrete plant."),
		N(MGNotifications2.NotificationTypes.CEMENT_POMP_CONECTED, "The concrete pump is connected."),
		N(MGNotifications2.NotificationTypes.CEMENT_POMP_DISCONECTED, "The concrete pump is disconnected."),
		N(MGNotifications2.NotificationTypes.CRANE_CARGO_CONNECTED, "The cargo is hooked to the crane."),
		N(MGNotifications2.NotificationTypes.CRANE_CARGO_DISCONNECTED, "The cargo is unhooked."),
		N(MGNotifications2.NotificationTypes.CRANE_CARGO_IS_READY_DISCONNECT, "The cargo is in place and can be unhooked.", true),
		N(MGNotifications2.NotificationTypes.CRANE_TO_MOVING_MODE, "The crane is ready to drive."),
		N(MGNotifications2.NotificationTypes.CRANE_TO_WORKING_MODE, "The crane is ready to work."),
		N(MGNotifications2.NotificationTypes.EMPTY_SCOOP, "Empty the scoop first.", true),
		N(MGNotifications2.NotificationTypes.EXCAVATOR_WRONG_TOOL, "This tool doesn't fit the task.", true),
		N(MGNotifications2.NotificationTypes.FORKLIFT_CARGO_ISNT_SAFE, "The forklift's cargo isn't safe.", true),
		N(MGNotifications2.NotificationTypes.TRAILER_CONNECTED, "The trailer is connected."),
		N(MGNotifications2.NotificationTypes.TRAILER_DISCONNECTED, "The trailer is disconnected."),
		// construction sites
		N(MGNotifications2.NotificationTypes.CANT_SPAWN_PREFAB, "There is no free place for {0}.", true),
		N(MGNotifications2.NotificationTypes.END_BUILDING_REMOVE_VEHICLE, "The building is finished: move your vehicles off the site."),
		N(MGNotifications2.NotificationTypes.LOT_WAS_BOUGHT, "The lot was bought."),
		N(MGNotifications2.NotificationTypes.MATCHING_WALL_NOT_FOUND, "No matching wall was found.", true),
		N(MGNotifications2.NotificationTypes.MOVE_VEHICLES, "Move your vehicles out of the way.", true),
		N(MGNotifications2.NotificationTypes.TOO_HIGH_PREFAB_QUEUE, "Too many parts are waiting to be placed.", true),
		// achievements (AchievementsManager)
		N(MGNotifications2.NotificationTypes.ACHIEVEMENT, "Achievement unlocked: <ACHIEVEMENT>"),
	};

	/// <summary>
	/// Registers the notice assets under "Notifications/&lt;TYPE&gt;" unless they are there already.
	/// MGNotifications2 reads them once, when it is first used, so this must run before that.
	/// </summary>
	static void RegisterNotificationAssets()
	{
		// All-or-nothing guard: if even one NotificationObject already loads from "Notifications",
		// nothing is registered, so a repeated call adds no second set, and no missing types are
		// added either.
		if (Resources.LoadAll("Notifications", typeof(NotificationObject)).Length > 0)
			return;
		// One asset per s_Notices entry, in array order; a type listed twice would give two assets
		// with the same path.
		foreach (var notice in s_Notices)
		{
			// CreateInstance makes a fresh in-memory asset each time through the loop, so no entry
			// shares an object with another.
			var asset = ScriptableObject.CreateInstance<NotificationObject>();
			// The enum name is both the asset name and the last part of its path, so CANT_CLOSE is
			// registered as "Notifications/CANT_CLOSE".
			asset.name = notice.type.ToString();
			asset.notificationType = notice.type;
			asset.text = notice.text;
			asset.isTimeBlockable = notice.timeBlockable;
			// The icon is a blank named after the lower-cased type, e.g. CRANE_TO_MOVING_MODE
			// gives "notice_crane_to_moving_mode"; ToLowerInvariant keeps that name the same under
			// every culture.
			asset.icon = Blank("notice_" + notice.type.ToString().ToLowerInvariant());
			// Uses the same folder name that the guard at the top checks.
			Resources.Register("Notifications/" + asset.name, asset);
		}
	}

	// ---- HUD prefabs ----
	static GameObject s_NotificationRow, s_AchievementRow, s_TopBarTaskRow;

	/// <summary>A row of the pause panel's notice list (UIPause.notificationItemPrefab).</summary>
	static GameObject NotificationRowPrefab()
	{
		// Passing s_NotificationRow by ref lets Prefab read and write that field; the lambda holds
		// the build steps for the row.
		return Prefab(ref s_NotificationRow, () =>
		{
			// A null parent keeps the row outside the Canvas hierarchy.
			var row = Node("Notification", null);
			// The item keeps a reference to its one child label, created empty.
			row.AddComponent<UINotificationItem>().label = Label(row.transform, "Text", "");
			return row;
		});
	}

	/// <summary>A row of the company panel's achievements (UIProfilePanel.achievementPrefab).</summary>
	static GameObject AchievementRowPrefab()
	{
		return Prefab(ref s_AchievementRow, () =>
		{
			var row = Node("Achievement", null);
			// The animator lives on the row itself, beside UISingleAchievement, which receives it
			// below.
			var animator = row.AddComponent<Animator>();
			// Open until the "IsDone" trigger marks the row done.
			animator.runtimeAnimatorController = new RuntimeAnimatorController { name = "Achievement" };
			// Open is added first, before Done, and the transition that follows names both states.
			animator.runtimeAnimatorController.AddState("Open", 1f);
			animator.runtimeAnimatorController.AddState("Done", 1f);
			// In If mode the condition tests IsDone alone, so the 0f threshold plays no part.
			animator.runtimeAnimatorController.AddTransition("Open", "Done", "IsDone", AnimatorConditionMode.If, 0f);
			// UISingleAchievement gets references to the animator and the three child widgets
			// built next.
			var ui = row.AddComponent<UISingleAchievement>();
			ui.animator = animator;
			// The icon is an empty Image on its own "Icon" child.
			ui.icon = Node("Icon", row.transform).AddComponent<Image>();
			ui.achievementName = Label(row.transform, "Name", "");
			ui.achievementDescription = Label(row.transform, "Description", "");
			return row;
		});
	}

	/// <summary>A row of the top bar's task list (UITopBar.taskPrefab).</summary>
	static GameObject TopBarTaskPrefab()
	{
		return Prefab(ref s_TopBarTaskRow, () =>
		{
			var row = Node("Task", null);
			var task = row.AddComponent<UITopBarTask>();
			// The cast works only if Node gives the row a RectTransform; otherwise it throws
			// InvalidCastException while the prefab is built.
			task.taskItem = (RectTransform)row.transform;
			task.stageNumber = Label(row.transform, "Number", "");
			task.stageName = Label(row.transform, "Name", "");
			var circle = Node("Progress", row.transform);
			// The progress circle and its fill Image share the "Progress" child, so fillImage is
			// the circle's own Image.
			task.progressCircle = circle.AddComponent<UIProgressCircle>();
			task.progressCircle.fillImage = circle.AddComponent<Image>();
			// The Info child starts inactive; its ModalWindowUI, header and description are still
			// wired now, so they are in place when it is shown.
			var info = Node("Info", row.transform, false);
			task.modalWindowUI = info.AddComponent<ModalWindowUI>();
			task.modalWindowUI.header = Label(info.transform, "Header", "");
			task.modalWindowUI.description = Label(info.transform, "Description", "");
			return row;
		});
	}
}
