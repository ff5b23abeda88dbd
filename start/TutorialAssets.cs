// The tutorial steps (TutorialManager.tutorials): step N at index N, one for each id the game's code
// triggers, each with its own name (the profile keeps its done flag by name) and one placeholder
// screen; the ids nothing triggers stay empty.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static readonly int[] s_TutorialIds = { 8, 10, 11, 12, 14, 15, 16, 17, 18, 19, 22, 23, 25, 26, 27, 28, 29, 31, 32, 33, 34 };

	static List<TutorialObject> Tutorials()
	{
		var list = new List<TutorialObject>(new TutorialObject[35]);
		foreach (int id in s_TutorialIds)
		{
			var step = ScriptableObject.CreateInstance<TutorialObject>();
			step.name = step.tutorialName = "Tutorial" + id;
			step.screens = new[] { new TutorialObject.TutorialScreen { num = 1, headerText = "Tutorial " + id, descriptionText = "Step " + id + " (placeholder)" } };
			list[id] = step;
		}
		return list;
	}
}
