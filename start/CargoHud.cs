// The GameHUD's cargo controls, in the steering containers BuildSteerings made: the Flatbed's Steer,
// the Forklift's Fork and Tilt (sliders with SliderEvents and SliderBackToZero, keys too), and the
// SemiTractor's Unhitch and Ramp toggles and the tool vehicle's Release (a press raises
// "SteeringEvent").
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
	static void BuildCargoHud(Transform canvas)
	{
		var steerings = canvas.Find("SteeringCotainer");
		ControlSlider(steerings.Find("Flatbed"), "Steer", "SteerX", "RightArrow", "LeftArrow");
		ControlSlider(steerings.Find("Forklift"), "Fork", "armMovement", "R", "F");
		ControlSlider(steerings.Find("Forklift"), "Tilt", "armRotation", "G", "T");
		PressEvent(steerings.Find("SemiTractor/DisconectButton"), "TrailerDisconect");
		PressEvent(steerings.Find("SemiTractor/RampButton"), "TrailerRampOpenCloses");
		// The tool vehicle's release (the held load first, then the tool); its next tool is Excavator/ChangeTool.
		PressEvent(steerings.Find("Excavator/Working/ReleaseToolButton/Button"), "Disconnect");
	}

	/// <summary>A -1..1 slider that raises "SteeringEvent" NAME with its value (keys ±1) and springs back to 0 when let go.</summary>
	static Slider ControlSlider(Transform parent, string name, string eventName, string keyPositive, string keyNegative)
	{
		var slider = MakeSlider(parent, name, name, -1f, 1f, 0f);
		var events = slider.gameObject.AddComponent<SliderEvents>();
		events.eventName = eventName;
		events.keyPositive = keyPositive;
		events.keyNegative = keyNegative;
		slider.gameObject.AddComponent<SliderBackToZero>();
		slider.onValueChanged.AddPersistentListener(events, "ValueChanged");
		return slider;
	}

	/// <summary>A press on a toggle raises "SteeringEvent" NAME 1 (an EventTrigger to ButtonEvents.KeyDown).</summary>
	static void PressEvent(Transform toggle, string eventName)
	{
		var input = toggle.gameObject.AddComponent<ButtonEvents>();
		input.eventName = eventName;
		var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
		entry.callback.AddPersistentListener(input, "KeyDown");
		toggle.gameObject.AddComponent<EventTrigger>().triggers.Add(entry);
	}
}
