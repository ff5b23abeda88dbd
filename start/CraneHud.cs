// The cranes' side of "GameHUD": the Crane's controls in its steering container (a
// MachineSteeringSwitch between Drive and Work), the unpacked site crane's Work controls in its own
// (SteeringCotainer/StaticCrane), its Deliver button (Controls/Content/StaticCrane) and its delivery
// dialog "CraneDelivery" (UIDeliveryCrane) with the prefabs of its rows.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
	static GameObject s_CraneSiteRow, s_CraneBaseRow;

	static void BuildCraneHud(Transform canvas)
	{
		// Drive: WorkMode (ChangeMode +1), LegsOut (LegsFrontX, +1 unfolds), LegsDown (LegsFrontY, -1 lowers).
		// Work: DriveMode (ChangeMode -1, and back to Drive's legs), Hook, Rotate, Boom, Extend, Release.
		var container = canvas.Find("SteeringCotainer/Crane");
		var modes = container.gameObject.AddComponent<MachineSteeringSwitch>();
		modes.vehicle = "Crane";
		var drive = Node("Drive", container, false).transform;
		CraneButton(drive, "WorkMode", "Work mode", "ChangeMode", true);
		CraneSlider(drive, "LegsOut", "Legs out", "LegsFrontX");
		// -1 lowers: a value left at -1 while Work shows is dropped to 0 when Drive shows again.
		CraneSlider(drive, "LegsDown", "Legs down", "LegsFrontY").clamp01OnEnable = true;
		var work = Node("Work", container, false).transform;
		var driveMode = CraneButton(work, "DriveMode", "Drive mode", "ChangeMode", false);
		CraneWork(work);
		modes.items.Add(new MachineSteeringSwitch.MachineSteeringSwitchItem { name = "Drive", container = drive.gameObject, button = driveMode });
		modes.items.Add(new MachineSteeringSwitch.MachineSteeringSwitchItem { name = "Work", container = work.gameObject });

		// The dialog first: the Deliver button's SpawnStaticVehicle names it.
		var panel = Node("CraneDelivery", canvas, false);
		var delivery = panel.AddComponent<UIDeliveryCrane>();
		delivery.vehicleObject = s_StaticCraneObject;
		var content = Node("Content", panel.transform).transform;
		delivery.vehicleName = Label(content, "Title", "Deliver the site crane");
		delivery.scrollRect = content.gameObject.AddComponent<ScrollRect>();
		delivery.deliveryPlacesList = (RectTransform)Node("List", content).transform;
		delivery.scrollRect.content = delivery.deliveryPlacesList;
		// A hidden serialized field: the scene holds the list's ToggleGroup there.
		delivery.toggleGroup = delivery.deliveryPlacesList.gameObject.AddComponent<ToggleGroup>();
		delivery.deliveryPlaceItem = (RectTransform)Prefab(ref s_CraneSiteRow, () => CraneDeliveryRow("SiteRow", "")).transform;
		delivery.deliveryPlaceWarehouse = (RectTransform)Prefab(ref s_CraneBaseRow, () => CraneDeliveryRow("BaseRow", "Main base")).transform;
		delivery.deliveryCost = Label(content, "Cost", "0");
		delivery.confirmButton = BuyButton(content, "Confirm", "Confirm").GetComponent<Button>();
		MakeButton(content, "Close", "Close").onClick.AddPersistentListener(panel, "SetActive", false);

		// The site crane unpacked at a site: the Work controls alone.
		CraneWork(canvas.Find("SteeringCotainer/StaticCrane"));

		var place = Node("StaticCrane", canvas.Find("Controls/Content"));
		var spawn = place.AddComponent<SpawnStaticVehicle>();
		spawn.vehObj = s_StaticCraneObject;
		spawn.delCrane = delivery;
		spawn.isOn = Node("Packed", place.transform).AddComponent<Image>();
		spawn.isOff = Node("Unpacked", place.transform).AddComponent<Image>();
		MakeButton(place.transform, "Deliver", "Deliver the crane");
	}

	static void CraneWork(Transform work)
	{
		CraneSlider(work, "Hook", "Hook", "CraneHookMovement");
		CraneSlider(work, "Rotate", "Rotate", "ChasisRotation");
		CraneSlider(work, "Boom", "Boom", "ArmXRotation");
		CraneSlider(work, "Extend", "Extend", "ArmExtention");
		CraneButton(work, "Release", "Release", "DetachTheHook", true);
	}

	/// <summary>A press raises "SteeringEvent" NAME with +1 (-1 when not positive), the release 0.</summary>
	static Button CraneButton(Transform parent, string name, string label, string eventName, bool positive)
	{
		var button = MakeButton(parent, name, label);
		var input = button.gameObject.AddComponent<ButtonEvents>();
		input.eventName = eventName;
		input.isPositive = positive;
		button.onClick.AddPersistentListener(input, "KeyDown");
		button.onClick.AddPersistentListener(input, "KeyUp");
		return button;
	}

	/// <summary>A -1..1 slider raising "SteeringEvent" NAME with its value; it springs back to 0 when let go.</summary>
	static SliderEvents CraneSlider(Transform parent, string name, string label, string eventName)
	{
		var slider = MakeSlider(parent, name, label, -1f, 1f, 0f);
		var input = slider.gameObject.AddComponent<SliderEvents>();
		input.eventName = eventName;
		slider.gameObject.AddComponent<SliderBackToZero>();
		slider.onValueChanged.AddPersistentListener(input, "ValueChanged");
		return input;
	}

	/// <summary>A row of the crane dialog (UIDeliveryCraneItem): a toggle with the site's icon, name and description.</summary>
	static GameObject CraneDeliveryRow(string name, string placeName)
	{
		var row = Node(name, null);
		row.AddComponent<Image>();
		var item = row.AddComponent<UIDeliveryCraneItem>();
		item.toggleButton = row.AddComponent<Toggle>();
		item.placeIcon = Node("Icon", row.transform).AddComponent<Image>();
		item.placeName = Label(row.transform, "Name", placeName);
		item.placeDescription = Label(row.transform, "Description", "");
		item.selectedImage = Node("Selected", row.transform).AddComponent<Image>();
		return row;
	}
}
