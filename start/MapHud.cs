// The map side of "GameHUD": the map camera, the input manager, the GPS route, the mini map, the
// map buttons and the panels "Map", "MapOld", "Projects", "LotDetails" and "ContractDetails", with
// the prefabs of their rows.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	/// <summary>Half the side of the square around the base that the map camera may show.</summary>
	const float MapHalfSize = 1500f;

	/// <summary>
	/// Builds the map side of the HUD: a downward orthographic camera above the base, an input
	/// manager, the GPS route objects, then the new map, mini map, old map and the three detail
	/// panels. The new map and the mini map are cross-linked after both exist. The map button opens
	/// the new map through the ScreenManager, while the old map is opened by its own SetOpen.
	/// Finally the five panels join the ScreenManager's panel list that BuildHud started.
	/// </summary>
	static void BuildMapHud(Transform canvas, ScreenManager screens)
	{
		// The camera the map and the mini map look through (MapNavigation finds it by name).
		var cameraObject = new GameObject("MapCamera");
		// 1700 units straight above the base.
		cameraObject.transform.position = s_BasePosition + Vector3.up * 1700f;
		// A pitch of 90 degrees points the camera straight down, so the map shows the ground in
		// plan view.
		cameraObject.transform.eulerAngles = new Vector3(90f, 0f, 0f);
		var mapCamera = cameraObject.AddComponent<Camera>();
		mapCamera.orthographic = true;
		// An orthographic size of 75 is half the view height, so the camera shows 150 world units
		// top to bottom.
		mapCamera.orthographicSize = 75f;
		// The Rigidbody has gravity switched off, so physics does not pull the camera down from
		// its height.
		cameraObject.AddComponent<Rigidbody>().useGravity = false;

		// The old map's zoom reads the "Scroll" axis through it.
		new GameObject("MGInputManager").AddComponent<MGInputManager>();

		// The GPS route to the tracked site.
		var gps = new GameObject("Gps");
		var navigation = gps.AddComponent<MapNavigation>();
		// A 1 × 1 texture for the route line.
		navigation.lineTexture = new Texture2D(1, 1);
		// Both route pointers start inactive under "Gps".
		navigation.startPointer = Node("StartPointer", gps.transform, false);
		navigation.endPointer = Node("EndPointer", gps.transform, false);
		navigation.calculating = Label(gps.transform, "Calculating", "Calculating the route...").gameObject;
		// The "Calculating..." label is hidden until the route is being worked out.
		navigation.calculating.SetActive(false);

		// The map camera is passed in so the panel renders through it.
		var map = BuildMap(canvas, screens, mapCamera);
		var miniMap = Node("MiniMap", canvas);
		var small = miniMap.AddComponent<UISmallMap>();
		// The mini map points at the full map, and the next lines give the map the mini map's
		// rect, so each can reach the other.
		small.normalMap = map;
		small.north = (RectTransform)Node("North", miniMap.transform).transform;
		map.smallMap = (RectTransform)miniMap.transform;

		var mapOld = BuildMapOld(canvas, screens);
		var projects = BuildProjects(canvas, screens);
		var lotDetails = BuildLotDetails(canvas, screens);
		var contractDetails = BuildContractDetails(canvas, screens);

		MakeButton(canvas, "MapButton", "Map").onClick.AddPersistentListener(screens, "CloseAndOpenPanel", map);
		// Unlike the map button, this calls SetOpen on the old map directly instead of going
		// through the ScreenManager.
		MakeButton(canvas, "OldMapButton", "Old map").onClick.AddPersistentListener(mapOld, "SetOpen");

		// These five panels join the four that BuildHud adds to the same list.
		screens.panels.AddRange(new UIPanel[] { map, mapOld, projects, lotDetails, contractDetails });
	}

	/// <summary>Sets a private [SerializeField] field, as the scene file does.</summary>
	static void Serialized(object target, string field, object value)
	{
		// Reflection looks the field up on the target's runtime type as a non-public instance
		// field. A name that doesn't match makes GetField return null, and SetValue then throws
		// NullReferenceException; a value of the wrong type makes SetValue throw
		// ArgumentException.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// Like MakeButton, but with a UIButton component: Image first, then UIButton, then a "Label"
	/// child.
	/// </summary>
	static Button MakeUIButton(Transform parent, string name, string label)
	{
		var go = Node(name, parent);
		go.AddComponent<Image>();
		var b = go.AddComponent<UIButton>();
		Label(go.transform, "Label", label);
		return b;
	}

	/// <summary>
	/// Adds UIButtonData to a plain button and points it at that same object's Button, with a
	/// "Price" label under the button for the cost.
	/// </summary>
	static UIButtonData PricedButton(Transform parent, string name, string label)
	{
		var data = MakeButton(parent, name, label).gameObject.AddComponent<UIButtonData>();
		data.button = data.GetComponent<Button>();
		data.price = Label(data.transform, "Price", "");
		return data;
	}

	// ---- the map: a row per map icon, filters, zoom ----
	static UIMap BuildMap(Transform canvas, ScreenManager screens, Camera mapCamera)
	{
		// The map panel starts hidden; UIMap receives the camera, bounds, rows, filters and zoom
		// widgets below.
		var panel = Node("Map", canvas, false);
		var map = panel.AddComponent<UIMap>();
		map.panelName = "Map";
		map.renderTextureCam = mapCamera;
		// The map is bounded to a square 2 × MapHalfSize = 3000 units wide around the base: with a
		// base x of 200, minX is -1300 and maxX 1700. Z gets the same bounds.
		map.const_minX = s_BasePosition.x - MapHalfSize;
		map.const_maxX = s_BasePosition.x + MapHalfSize;
		map.const_minZ = s_BasePosition.z - MapHalfSize;
		map.const_maxZ = s_BasePosition.z + MapHalfSize;
		var content = Node("Content", panel.transform, false);
		map.normalMap = (RectTransform)content.transform;
		// The show/hide Animator sits on the content, not on the panel root.
		map.showHideAnimator = content.AddComponent<Animator>();

		var filters = Node("Filters", content.transform).transform;
		// Each filter toggle starts on and covers exactly one icon type, and holds references to
		// its Toggle and the map.
		UIMapFilter Filter(string name, MapIconPoint.MapIconType type)
		{
			var filter = MakeToggle(filters, name, name, true).gameObject.AddComponent<UIMapFilter>();
			filter.types = new[] { type };
			filter.toggle = filter.GetComponent<Toggle>();
			filter.map = map;
			return filter;
		}
		// Three filters in a fixed order: lots, contracts, vehicles.
		map.filters = new[] { Filter("Lots", MapIconPoint.MapIconType.PLOT), Filter("Contracts", MapIconPoint.MapIconType.CONTRACT), Filter("Vehicles", MapIconPoint.MapIconType.VEHICLE) };

		var list = Node("List", content.transform);
		// allowSwitchOff lets the rows' toggles be all off, while still allowing at most one on.
		list.AddComponent<ToggleGroup>().allowSwitchOff = true;
		map.itemsList = (RectTransform)list.transform;
		// The ScrollRect sits on the content and scrolls the item list beneath it.
		map.scrollRect = content.AddComponent<ScrollRect>();
		map.scrollRect.content = map.itemsList;
		// Each row kind has its own static field; the builders are passed as method groups.
		map.lotItem = (RectTransform)Prefab(ref s_LotItem, BuildLotItem).transform;
		map.contractItem = (RectTransform)Prefab(ref s_ContractItem, BuildContractItem).transform;
		map.vehicleItem = (RectTransform)Prefab(ref s_VehicleItem, BuildVehicleItem).transform;

		// Zoom and close call UIMap methods directly; close uses the map's own ClosePanel, not the
		// ScreenManager's.
		MakeButton(content.transform, "ZoomIn", "+").onClick.AddPersistentListener(map, "ZoomIn");
		MakeButton(content.transform, "ZoomOut", "-").onClick.AddPersistentListener(map, "ZoomOut");
		MakeButton(content.transform, "Close", "Close").onClick.AddPersistentListener(map, "ClosePanel");
		return map;
	}

	static GameObject s_LotItem, s_ContractItem, s_VehicleItem;

	/// <summary>The row's toggle, its headline (name, icon, the tracking button UIMap looks up by path) and description.</summary>
	static T MapRow<T>(string name) where T : MapItem
	{
		// A parentless root with an Image, the MapItem subtype T and a Toggle, all on the same
		// object.
		var row = Node(name, null);
		row.AddComponent<Image>();
		var item = row.AddComponent<T>();
		item.toggle = row.AddComponent<Toggle>();
		// "Headline" groups the icon and name; the row builders below add to it by finding this
		// name.
		var headline = Node("Headline", row.transform).transform;
		item.icon = Node("Icon", headline).AddComponent<Image>();
		item.headerText = Label(headline, "Name", "");
		// label and headerText are the same "Name" text, not two separate labels.
		item.label = item.headerText;
		item.descriptionText = Label(row.transform, "Description", "");
		return item;
	}

	static GameObject BuildLotItem()
	{
		var lot = MapRow<MapItemLot>("LotItem");
		var row = lot.transform;
		// Found by the name "Headline", so that child must keep its name.
		lot.trackingButton = MakeButton(row.Find("Headline"), "TrackingButton", "Track");
		// The locked marker starts hidden.
		lot.lockedIcon = Label(row.Find("Headline"), "Locked", "Locked").gameObject;
		lot.lockedIcon.SetActive(false);
		// Buy, sell, sell-with-building and details are all priced buttons, each with its own
		// "Price" label.
		lot.buyLotButton = PricedButton(row, "Buy", "Buy");
		lot.sellLotButton = PricedButton(row, "Sell", "Sell");
		lot.sellLotAndBuildingButton = PricedButton(row, "SellWithBuilding", "Sell with the building");
		lot.detailsButton = PricedButton(row, "Details", "Details");
		lot.chooseProjectButton = MakeButton(row, "ChooseProject", "Choose a project");
		// The finished marker starts hidden, like the locked one.
		lot.finishedBuilding = Label(row, "Finished", "Finished").gameObject;
		lot.finishedBuilding.SetActive(false);
		return lot.gameObject;
	}

	static GameObject BuildContractItem()
	{
		var contract = MapRow<MapItemContract>("ContractItem");
		// The contract row's track button also sits under Headline, with a details button under
		// the row root.
		contract.trackingButton = MakeButton(contract.transform.Find("Headline"), "TrackingButton", "Track");
		contract.detailsButton = MakeButton(contract.transform, "Details", "Details");
		return contract.gameObject;
	}

	static GameObject BuildVehicleItem()
	{
		var vehicle = MapRow<MapItemVehicle>("VehicleItem");
		var row = vehicle.transform;
		// The "Details" child holds a LayoutElement plus the fuel and cargo blocks.
		var details = Node("Details", row);
		vehicle.detailsInfo = details.AddComponent<LayoutElement>();
		vehicle.fuelContainer = Node("Fuel", details.transform);
		vehicle.fuelAmount = Label(vehicle.fuelContainer.transform, "Amount", "");
		vehicle.cargoContainer = Node("Cargo", details.transform);
		vehicle.cargoValue = Label(vehicle.cargoContainer.transform, "Value", "");
		// The enter button's label is made here and kept in enterButtonLabel.
		vehicle.enterButton = MakeButton(row, "Enter", null);
		vehicle.enterButtonLabel = Label(vehicle.enterButton.transform, "Label", "");
		return vehicle.gameObject;
	}

	// ---- the old map: a tile per area, trackable project rows, zoom ----
	static UIMapOld BuildMapOld(Transform canvas, ScreenManager screens)
	{
		// The Animator is added to the root before UIMapOld, on the same object.
		var panel = Node("MapOld", canvas, false);
		panel.AddComponent<Animator>();
		var map = panel.AddComponent<UIMapOld>();
		map.panelName = "MapOld";
		var content = Node("Content", panel.transform, false).transform;

		var scroll = Node("Scroll", content);
		((RectTransform)scroll.transform).sizeDelta = new Vector2(1024f, 768f);
		var scrollRect = scroll.AddComponent<ScrollRect>();
		var image = Node("Map", scroll.transform);
		image.AddComponent<Image>().sprite = Blank("old_map");
		var imageRect = (RectTransform)image.transform;
		imageRect.sizeDelta = new Vector2(2048f, 2048f);
		scrollRect.content = imageRect;
		// Makes a marker object placed at local (x, y) under its parent.
		Transform Corner(Transform parent, string name, float x, float y)
		{
			var t = Node(name, parent).transform;
			t.localPosition = new Vector3(x, y, 0f);
			return t;
		}
		// ScrollRectZoom compares the scroll area's corners with the content's corners to fit and
		// scale.
		var zoom = scroll.AddComponent<ScrollRectZoom>();
		zoom.toCompare = (RectTransform)scroll.transform;
		zoom.objectToScale = Node("Zoom", scroll.transform).transform;
		// The viewport corners sit at half its size, ±512 and ±384, matching 1024 × 768 around its
		// centre.
		zoom.scrollRectUpRight = Corner(scroll.transform, "UpRight", 512f, 384f);
		zoom.scrollRectDownLeft = Corner(scroll.transform, "DownLeft", -512f, -384f);
		// The content corners sit at ±1024, half of the 2048 image side.
		zoom.contentUpRight = Corner(image.transform, "UpRight", 1024f, 1024f);
		zoom.contentDownLeft = Corner(image.transform, "DownLeft", -1024f, -1024f);
		// The map can be scaled up to twice its size.
		zoom.maxScale = 2f;

		// The area tiles, player arrow and signs are children of the image, so they move and scale
		// with it.
		var plots = Node("Plots", image.transform).transform;
		var arrow = Node("PlayerArrow", image.transform);
		arrow.AddComponent<Image>().sprite = Blank("player_arrow");
		// The tracking and destination signs start hidden.
		var tracking = Node("TrackingSign", image.transform, false);
		tracking.AddComponent<Image>().sprite = Blank("tracking_sign");
		var destination = Node("DestinationSign", image.transform, false);
		destination.AddComponent<Image>().sprite = Blank("destination_sign");

		// These fields are non-public, so they are set through reflection by name; each string
		// must match a field declared on UIMapOld.
		Serialized(map, "scrollRect", scrollRect);
		Serialized(map, "plotsParent", plots);
		Serialized(map, "playerArrow", (RectTransform)arrow.transform);
		Serialized(map, "trackingSign", tracking.transform);
		Serialized(map, "destinationSign", (RectTransform)destination.transform);
		Serialized(map, "trackableProjectsParent", Node("Projects", content).transform);
		// vehiclesParent and otherParent are public and start hidden, so they are set directly.
		map.vehiclesParent = (RectTransform)Node("Vehicles", content, false).transform;
		map.otherParent = (RectTransform)Node("Other", content, false).transform;
		Serialized(map, "minimapNorth", Node("North", content).transform);
		Serialized(map, "minimapTarget", Node("Target", content).transform);

		// The tile and project prefabs go into private fields; the row and icon prefabs into
		// public ones.
		Serialized(map, "plotPrefab", (RectTransform)Prefab(ref s_MapPlot, BuildMapPlot).transform);
		Serialized(map, "trackableProjectPrefab", (RectTransform)Prefab(ref s_TrackableProject, BuildTrackableProject).transform);
		map.mapItemPrefab = (RectTransform)Prefab(ref s_OldMapItem, () =>
		{
			var row = Node("Item", null);
			var item = row.AddComponent<UIMapItem>();
			item.itemIcon = Node("Icon", row.transform).AddComponent<Image>();
			item.itemName = Label(row.transform, "Name", "");
			return row;
		}).transform;
		map.mapIconPrefab = Prefab(ref s_OldMapIcon, () =>
		{
			var icon = Node("Icon", null);
			icon.AddComponent<Image>();
			return icon;
		}).transform;

		MakeButton(content, "Close", "Close").onClick.AddPersistentListener(screens, "ClosePanel");
		return map;
	}

	static GameObject s_MapPlot, s_TrackableProject, s_OldMapItem, s_OldMapIcon;

	/// <summary>An area's tile on the old map (UIMapPlot); its buttons are wired by UIMapPlot.Build.</summary>
	static GameObject BuildMapPlot()
	{
		var tile = Node("Plot", null);
		tile.AddComponent<Image>();
		tile.AddComponent<Animator>();
		var plot = tile.AddComponent<UIMapPlot>();
		// The colour of an owned area's tile.
		plot.ownedColor = Color.green;
		plot.plotIcon = Node("Icon", tile.transform).AddComponent<Image>();
		plot.plotName = Label(tile.transform, "Name", "");
		plot.plotShortDescription = Label(tile.transform, "Size", "");
		plot.tooltip = Node("Tooltip", tile.transform, false);
		// The tooltip is its own scale reference.
		plot.tooltipScaleReference = plot.tooltip.transform;
		plot.plotDescription = Label(plot.tooltip.transform, "Description", "");
		plot.buyButton = MakeButton(tile.transform, "Buy", "Buy");
		// UIBuyButton on the buy button holds its "Price" label.
		plot.buyButton.gameObject.AddComponent<UIBuyButton>().price = Label(plot.buyButton.transform, "Price", "");
		plot.sellButton = MakeButton(tile.transform, "Sell", "Sell");
		plot.infoButton = MakeButton(tile.transform, "Info", null);
		plot.infoButtonIcon = Node("Icon", plot.infoButton.transform).AddComponent<Image>();
		plot.projectButton = MakeButton(tile.transform, "Project", "Choose a project");
		// Shown by UIMapPlot.Build on owned areas only.
		var track = MakeButton(tile.transform, "Tracking", null);
		track.gameObject.SetActive(false);
		// A tracking press calls SelectProject on the tile's UIMapPlot.
		track.onClick.AddPersistentListener(plot, "SelectProject");
		Serialized(plot, "trackingButton", track.gameObject);
		var on = Label(track.transform, "On", "Tracked").gameObject;
		// "On" starts hidden and "Off" visible, so a tile starts untracked.
		on.SetActive(false);
		Serialized(plot, "trackingIconOn", on);
		Serialized(plot, "trackingIconOff", Label(track.transform, "Off", "Track").gameObject);
		return tile;
	}

	/// <summary>A row of the old map's project list (UIMapTrackableProject).</summary>
	static GameObject BuildTrackableProject()
	{
		// Same tracking layout as the tile, but set through public fields instead of reflection.
		var row = Node("Project", null);
		var project = row.AddComponent<UIMapTrackableProject>();
		project.itemIcon = Node("Icon", row.transform).AddComponent<Image>();
		project.itemName = Label(row.transform, "Name", "");
		var track = MakeButton(row.transform, "Tracking", null);
		track.onClick.AddPersistentListener(project, "SelectProject");
		// The tracking icon is the Image on the button itself.
		project.trackingIcon = track.GetComponent<Image>();
		project.trackingIconOn = Label(track.transform, "On", "Tracked").gameObject;
		// Starts untracked: "On" hidden, "Off" visible.
		project.trackingIconOn.SetActive(false);
		project.trackingIconOff = Label(track.transform, "Off", "Track").gameObject;
		return row;
	}

	// ---- the projects panel: the projects a lot can take, their stages and required vehicles ----
	static UIAvailableProjects BuildProjects(Transform canvas, ScreenManager screens)
	{
		var panel = Node("Projects", canvas, false);
		var ui = panel.AddComponent<UIAvailableProjects>();
		ui.panelName = "Projects";
		// The same project list source as the lot panel, from SiteProjects.
		ui.buildProjectsList = SiteProjects();
		var content = Node("Content", panel.transform, false).transform;

		var lot = Node("Lot", content).transform;
		ui.lotIcon = Node("Icon", lot).AddComponent<Image>();
		ui.lotName = Label(lot, "Name", "");
		ui.lotSize = Label(lot, "Size", "");
		var list = Node("List", content);
		// The project rows are grouped so that at most one is selected, and none is also allowed.
		ui.projectsListContainer = list.AddComponent<ToggleGroup>();
		ui.projectsListContainer.allowSwitchOff = true;
		// Each project row carries an Image, Animator, Toggle and UILotProjectLeftItem, with a
		// hidden lock marker.
		ui.projectItem = (RectTransform)Prefab(ref s_ProjectItem, () =>
		{
			var row = Node("ProjectItem", null);
			row.AddComponent<Image>();
			row.AddComponent<Animator>();
			row.AddComponent<Toggle>();
			var item = row.AddComponent<UILotProjectLeftItem>();
			item.projectIcon = Node("Icon", row.transform).AddComponent<Image>();
			item.lockIcon = Node("Lock", row.transform, false);
			return row;
		}).transform;

		var project = Node("Project", content).transform;
		ui.projectName = Label(project, "Name", "");
		ui.projectShortDescription = Label(project, "Description", "");
		ui.projectPredictedValueIcon = Label(project, "Value", "");
		ui.projectDescription = Label(project, "Details", "");
		// Builds the stage, vehicle, product and preview children and writes them straight into
		// the panel's fields through the out parameters.
		FillProjectDetails(content, out ui.stagesContainer, out ui.requiredTechnologiesContainer, out ui.requiredProductsContainer, out ui.modelViewer);
		// The stage, vehicle, product and camera prefabs use the same static fields as the lot
		// panel, so both panels get the same prefab objects.
		ui.stageItem = (RectTransform)StagePrefab().transform;
		ui.technologyItem = (RectTransform)RequiredVehiclePrefab().transform;
		ui.productItem = (RectTransform)ProjectProductPrefab().transform;
		ui.modelViewerCamera = ModelViewerCameraPrefab().transform;

		// Previous and next step through the projects.
		MakeButton(content, "Previous", "<").onClick.AddPersistentListener(ui, "PrevItem");
		MakeButton(content, "Next", ">").onClick.AddPersistentListener(ui, "NextItem");
		// UIAvailableProjects wires Build itself when it is enabled.
		ui.buildButton = MakeUIButton(content, "Build", "Build");
		MakeButton(content, "Back", "Back").onClick.AddPersistentListener(screens, "Back");
		return ui;
	}

	/// <summary>
	/// All four out parameters are assigned, as C# requires, in the order stages, vehicles,
	/// products, preview.
	/// </summary>
	static void FillProjectDetails(Transform content, out RectTransform stages, out RectTransform vehicles, out RectTransform products, out UIModelViewer viewer)
	{
		stages = (RectTransform)Node("Stages", content).transform;
		vehicles = (RectTransform)Node("Vehicles", content).transform;
		products = (RectTransform)Node("Products", content).transform;
		var preview = Node("Preview", content);
		// The preview shows through a RawImage, and its modelDisplay is the preview's own rect.
		preview.AddComponent<RawImage>();
		viewer = preview.AddComponent<UIModelViewer>();
		viewer.modelDisplay = (RectTransform)preview.transform;
	}

	// ---- the lot panel: the project on an owned lot ----
	static UILotDetails BuildLotDetails(Transform canvas, ScreenManager screens)
	{
		var panel = Node("LotDetails", canvas, false);
		var ui = panel.AddComponent<UILotDetails>();
		ui.panelName = "LotDetails";
		// Built like the projects panel, without a list or a model switcher.
		ui.buildProjectsList = SiteProjects();
		var content = Node("Content", panel.transform, false).transform;
		ui.lotIcon = Node("Icon", content).AddComponent<Image>();
		ui.lotName = Label(content, "Name", "");
		ui.lotSize = Label(content, "Size", "");
		ui.projectName = Label(content, "Project", "");
		ui.projectShortDescription = Label(content, "Description", "");
		ui.projectPredictedValueIcon = Label(content, "Value", "");
		ui.projectDescription = Label(content, "Details", "");
		FillProjectDetails(content, out ui.stagesContainer, out ui.requiredTechnologiesContainer, out ui.requiredProductsContainer, out ui.modelViewer);
		ui.stageItem = (RectTransform)StagePrefab().transform;
		ui.technologyItem = (RectTransform)RequiredVehiclePrefab().transform;
		ui.productItem = (RectTransform)ProjectProductPrefab().transform;
		ui.modelViewerCamera = ModelViewerCameraPrefab().transform;
		// Plot.CanSell is false, so UILotDetails keeps this hidden.
		ui.sellButton = MakeButton(content, "Sell", "Sell the lot");
		// A click calls SellLot on the lot panel.
		ui.sellButton.onClick.AddPersistentListener(ui, "SellLot");
		MakeButton(content, "Back", "Back").onClick.AddPersistentListener(screens, "Back");
		return ui;
	}

	// ---- the contract panel ----
	static UIContractDetails BuildContractDetails(Transform canvas, ScreenManager screens)
	{
		var panel = Node("ContractDetails", canvas, false);
		var ui = panel.AddComponent<UIContractDetails>();
		ui.panelName = "ContractDetails";
		// Plain white and red colours for the panel.
		ui.white = Color.white;
		ui.red = Color.red;
		var content = Node("Content", panel.transform, false).transform;
		ui.contractName = Label(content, "Name", "");
		ui.contractDescription = Label(content, "Description", "");
		ui.predictedValueText = Label(content, "Value", "");
		var level = Node("Level", content).transform;
		// A single level icon.
		ui.expColors = new[] { Node("Icon", level).AddComponent<Image>() };
		// One UIText object is both requiredLevel and the only item of UITexts.
		var levelText = Node("Required", level).AddComponent<UIText>();
		ui.requiredLevel = levelText;
		ui.UITexts = new UIText[] { levelText };
		ui.stagesContainer = (RectTransform)Node("Tasks", content).transform;
		// The same task row prefab that StagePrefab uses for its tasks.
		ui.stageItemPrefab = (RectTransform)StageTaskPrefab().transform;
		ui.technologiesContainer = (RectTransform)Node("Vehicles", content).transform;
		// The third panel to use s_RequiredVehicle, after the projects and lot panels.
		ui.technologyItemPrefab = (RectTransform)RequiredVehiclePrefab().transform;
		// UIContractDetails wires TakeJob itself when it is enabled.
		ui.takeJobButton = MakeButton(content, "TakeJob", "Take the job");
		// Back returns through the ScreenManager, like the other detail panels.
		MakeButton(content, "Back", "Back").onClick.AddPersistentListener(screens, "Back");
		return ui;
	}

	// ---- rows shared by the project panels ----
	static GameObject s_ProjectItem, s_Stage, s_StageTask, s_RequiredVehicle, s_ProjectProduct, s_ModelViewerCamera;

	/// <summary>A stage of a project (ProjectStage) with its task rows.</summary>
	static GameObject StagePrefab()
	{
		// A stage header with number, name and tick, a progress circle, and a tasks block holding
		// a list.
		return Prefab(ref s_Stage, () =>
		{
			var row = Node("Stage", null);
			var stage = row.AddComponent<ProjectStage>();
			stage.animator = row.AddComponent<Animator>();
			stage.headerButton = MakeButton(row.transform, "Header", null);
			stage.stageNumber = Label(stage.headerButton.transform, "Number", "");
			stage.stageName = Label(stage.headerButton.transform, "Name", "");
			stage.headerTick = Node("Tick", stage.headerButton.transform);
			var circle = Node("Progress", row.transform);
			stage.progressCircle = circle.AddComponent<UIProgressCircle>();
			stage.progressCircle.fillImage = circle.AddComponent<Image>();
			var tasks = Node("Tasks", row.transform);
			// The tasks block's LayoutElement is kept as tasksContainer.
			stage.tasksContainer = tasks.AddComponent<LayoutElement>();
			stage.tasksList = (RectTransform)Node("List", tasks.transform).transform;
			// The stage's task rows share s_StageTask with the contract panel.
			stage.taskItem = (RectTransform)StageTaskPrefab().transform;
			return row;
		});
	}

	/// <summary>A task of a stage (UIProjectStageTaskItem).</summary>
	static GameObject StageTaskPrefab()
	{
		return Prefab(ref s_StageTask, () =>
		{
			var row = Node("Task", null);
			var task = row.AddComponent<UIProjectStageTaskItem>();
			task.label = Label(row.transform, "Name", "");
			// Three state labels, next, current and done, all hidden at start.
			task.nextTask = Label(row.transform, "Next", "next").gameObject;
			task.currentTask = Label(row.transform, "Current", "current").gameObject;
			task.doneTask = Label(row.transform, "Done", "done").gameObject;
			task.nextTask.SetActive(false);
			task.currentTask.SetActive(false);
			task.doneTask.SetActive(false);
			return row;
		});
	}

	/// <summary>A vehicle type a project needs (UIRequiredTechnology).</summary>
	static GameObject RequiredVehiclePrefab()
	{
		return Prefab(ref s_RequiredVehicle, () =>
		{
			var row = Node("Vehicle", null);
			var vehicle = row.AddComponent<UIRequiredTechnology>();
			vehicle.icon = Node("Icon", row.transform).AddComponent<Image>();
			vehicle.vehicleCategoryName = Label(row.transform, "Name", "");
			// Two hidden dots on each vehicle row.
			vehicle.dots = new[] { Node("Dot1", row.transform, false), Node("Dot2", row.transform, false) };
			// The "Not owned" label is kept as storeIcon.
			vehicle.storeIcon = Label(row.transform, "NotOwned", "Not owned").gameObject;
			return row;
		});
	}

	/// <summary>A product a project needs delivered (UIProjectProductItem).</summary>
	static GameObject ProjectProductPrefab()
	{
		return Prefab(ref s_ProjectProduct, () =>
		{
			var row = Node("Product", null);
			var product = row.AddComponent<UIProjectProductItem>();
			product.icon = Node("Icon", row.transform).AddComponent<Image>();
			product.productName = Label(row.transform, "Name", "");
			product.amount = Label(row.transform, "Amount", "");
			product.price = Label(row.transform, "Price", "");
			return row;
		});
	}

	/// <summary>The camera that films a project's model for the preview (UIModelViewer).</summary>
	static GameObject ModelViewerCameraPrefab()
	{
		return Prefab(ref s_ModelViewerCamera, () =>
		{
			// A bare GameObject with a Camera, made without Node.
			var go = new GameObject("ModelViewerCamera");
			go.AddComponent<Camera>();
			return go;
		});
	}
}
