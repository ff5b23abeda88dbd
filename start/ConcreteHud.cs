// The concrete machines' controls in "GameHUD": CementMixer/Cargo (UICementDistributor: the pour
// on and off, and the plant's Plant/Fill toggle it shows while the mixer stands at the plant) and
// CementPomp/Cargo (pours the connected mixer's concrete).
using UnityEngine;

public static partial class Scenes
{
	static void BuildConcreteHud(Transform canvas)
	{
		var mixer = canvas.Find("SteeringCotainer/CementMixer");
		var cargo = MakeButton(mixer, "Cargo", "Pour");
		var distributor = cargo.gameObject.AddComponent<UICementDistributor>();
		distributor.eventName = "Cargo";
		cargo.onClick.AddPersistentListener(distributor, "KeyDown");
		cargo.onClick.AddPersistentListener(distributor, "KeyUp");
		distributor.button = Node("Plant", mixer, false);
		distributor.toggle = MakeToggle(distributor.button.transform, "Fill", "Fill", false);
		distributor.toggle.onValueChanged.AddPersistentListener(distributor, "ToggleChanged");

		var pomp = MakeButton(canvas.Find("SteeringCotainer/CementPomp"), "Cargo", "Pour");
		var input = pomp.gameObject.AddComponent<ButtonEvents>();
		input.eventName = "Cargo";
		pomp.onClick.AddPersistentListener(input, "KeyDown");
		pomp.onClick.AddPersistentListener(input, "KeyUp");
	}
}
