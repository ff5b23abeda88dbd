/*
 * A single row in the top bar's task list. Each frame it divides completedTaskCounter (a
 * percentage) by taskCounter (100) to get stageProgress, for example 45 gives 0.45. The progress
 * circle is animated only while that fraction is above zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITopBarTask : MonoBehaviour {
	float taskCounter = 100;
	[Header("Data")]
	public ConstructionPhase phase;
	public RectTransform taskItem;
	public UIPanel panel;
	public Plot plot;
	public Button headerButton;
	public Text stageNumber;
	public float stageProgress;
	public float stageDelay;
	public Text stageName;
	public UIProgressCircle progressCircle;
	public LayoutElement tasksContainer;
	public RectTransform tasksList;
	public bool build;

	[Header("Fields")]
	public string expandedParam = "expand";

	public float completedTaskCounter;

	public ModalWindowUI modalWindowUI;

	public void Update() {
		stageProgress = completedTaskCounter / taskCounter;
		// At zero progress the circle is left as it was.
		if (stageProgress > 0) {
			progressCircle.Animate(stageProgress, stageDelay);
		}
	}
	public void UpdateCounter() {
	}
}
