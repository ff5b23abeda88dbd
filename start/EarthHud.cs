// The earthworks' side of "GameHUD": the Excavator's Working/Bucket and Rotation levers and its ChangeTool button,
// the DumpTruck's Tipper lever, in the steering containers BuildSteerings made.
using UnityEngine;

public static partial class Scenes
{
	static void BuildEarthHud(Transform canvas)
	{
		var steerings = canvas.Find("SteeringCotainer");
		EarthLever(steerings.Find("Excavator/Working"), "Bucket", "Bucket");
		EarthLever(steerings.Find("Excavator/Working"), "Rotation", "Rotation");
		// A press raises "SteeringEvent" DisconnectTool, which switches the tool (any value does).
		var change = MakeButton(steerings.Find("Excavator"), "ChangeTool", "Change tool");
		var input = change.gameObject.AddComponent<ButtonEvents>();
		input.eventName = "DisconnectTool";
		change.onClick.AddPersistentListener(input, "KeyDown");
		EarthLever(steerings.Find("DumpTruck"), "Tipper", "Tipper");
	}

	/// <summary>A -1..1 lever whose value goes out as "SteeringEvent" NAME.</summary>
	static void EarthLever(Transform parent, string name, string eventName)
	{
		var slider = MakeSlider(parent, name, name, -1f, 1f, 0f);
		var events = slider.gameObject.AddComponent<SliderEvents>();
		events.eventName = eventName;
		slider.onValueChanged.AddPersistentListener(events, "ValueChanged");
	}
}
