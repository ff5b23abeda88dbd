// The site side of "GameHUD": the finish summary "ProjectFinished" (UINotifications) with the prefabs
// of its rows, the task progress line "Progress" (TextUpdater) and the code's debug panel "Debug"
// (DebugModeActivator).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static void BuildSiteHud(Transform canvas)
	{
		BuildProjectFinished(canvas);

		var progress = Node("Progress", canvas).AddComponent<TextUpdater>();
		progress.taskName = Label(progress.transform, "Name", "");
		progress.percentage = Label(progress.transform, "Percent", "");

		var debug = Node("Debug", canvas).AddComponent<DebugModeActivator>();
		MakeButton(debug.transform, "Debug", "Debug").onClick.AddPersistentListener(debug, "DebugMode");
		debug.buttons = Node("Buttons", debug.transform);
		MakeButton(debug.buttons.transform, "Skip", "Skip").onClick.AddPersistentListener(debug, "SkipTask");
		foreach (var handler in new[] { "AddMoney", "SaveGame", "AddCement", "RestartTutorial", "NextTutorial", "Panic" })
			MakeButton(debug.buttons.transform, handler, handler).onClick.AddPersistentListener(debug, handler);
	}

	/// <summary>A button with the "Background" child that UINotifications resets after a click.</summary>
	static Button BackgroundButton(Transform parent, string name, string label)
	{
		var button = MakeButton(parent, name, label);
		Node("Background", button.transform);
		return button;
	}

	// ---- the finish summary: a row per task income, the total, EXP; Details: the stats rows ----
	static void BuildProjectFinished(Transform canvas)
	{
		var panel = Node("ProjectFinished", canvas);
		var ui = panel.AddComponent<UINotifications>();

		var content = Node("Content", panel.transform);
		ui.content = content;
		ui.projectIcon = Node("Icon", content.transform).AddComponent<Image>();
		ui.projectName = Label(content.transform, "Name", "");
		ui.projectDescription = Label(content.transform, "Description", "");
		ui.profitContainer = (RectTransform)Node("Profits", content.transform).transform;
		ui.emptyProfitList = (RectTransform)Label(ui.profitContainer, "Empty", "No income").transform;
		ui.profitItemPrefab = (RectTransform)Prefab(ref s_ProfitRow, () =>
		{
			var row = Node("Profit", null);
			var item = row.AddComponent<UIProfitItem>();
			item.label = Label(row.transform, "Task", "");
			item.value = Label(row.transform, "Value", "");
			return row;
		}).transform;
		ui.profitBox = Node("Total", content.transform).AddComponent<UIText>();
		ui.expBox = Node("Exp", content.transform).AddComponent<UIText>();
		var level = Node("Level", content.transform).transform;
		ui.expText = Label(level, "Text", "");
		ui.expFillSlider = Node("Fill", level).AddComponent<Image>();
		ui.coinsValue = Label(content.transform, "Coins", "");
		var preview = Node("Preview", content.transform);
		preview.AddComponent<RawImage>();
		ui.modelViewer = preview.AddComponent<UIModelViewer>();
		ui.modelViewer.modelDisplay = (RectTransform)preview.transform;
		ui.modelViewerCamera = ModelViewerCameraPrefab().transform;
		// UINotifications wires these itself when it is enabled (and hides Sell).
		ui.detailsButton = BackgroundButton(content.transform, "Details", "Details");
		ui.detailsButton.gameObject.AddComponent<UIBuyButton>();
		var sell = BuyButton(content.transform, "Sell", "Sell");
		ui.sellButton = sell.GetComponent<Button>();
		ui.sellPrice = sell.price;
		ui.viewButton = BackgroundButton(content.transform, "View", "View");
		ui.contiuneButton = BackgroundButton(content.transform, "Continue", "Continue");
		ui.contiuneButtonX = MakeButton(content.transform, "Close", "X");

		ui.details = Node("Details", panel.transform, false);
		ui.projectNameDetails = Node("Name", ui.details.transform).AddComponent<UIText>();
		ui.projectIconDetails = Node("Icon", ui.details.transform).AddComponent<Image>();
		ui.statsContainer = (RectTransform)Node("Stats", ui.details.transform).transform;
		// The first child of the list stays when the rows are rebuilt; nothing shows it.
		ui.emptyStatsList = (RectTransform)Label(ui.statsContainer, "Empty", "No stats").transform;
		ui.emptyStatsList.gameObject.SetActive(false);
		ui.statsItemPrefab = (RectTransform)Prefab(ref s_StatsRow, () =>
		{
			var row = Node("Stat", null);
			var item = row.AddComponent<UIStatsItem>();
			item.label = Label(row.transform, "Label", "");
			item.value = Label(row.transform, "Value", "");
			return row;
		}).transform;
		ui.profitBoxDetails = Node("Total", ui.details.transform).AddComponent<UIText>();
		ui.expBoxDetails = Node("Exp", ui.details.transform).AddComponent<UIText>();
		ui.detailsBack = MakeButton(ui.details.transform, "Back", "Back");

		// Viewing the building hides the game's controls and shows the way back.
		ui.backFromViewContainers = Node("BackFromView", panel.transform, false);
		ui.backFromViewButton = MakeButton(ui.backFromViewContainers.transform, "Back", "Back");
		ui.canvasChildToHide = new[] { canvas.Find("TopBar").gameObject, canvas.Find("Controls").gameObject, canvas.Find("SteeringCotainer").gameObject, canvas.Find("MiniMap").gameObject };
	}

	static GameObject s_ProfitRow, s_StatsRow;
}
