using UnityEngine;
using UnityEngine.UI;
using Mg.Events;
public class TextUpdater : MonoBehaviour
{
	public Text percentage;
	public Text taskName;
	public string eventName;
	MgEventIntFloatTask eventInstance;

	/// <summary>
	/// Paired with OnDisable so a disabled updater gets no progress events. The selected site's task
	/// shows at once, as the top bar does, since its progress may have been sent before this loaded.
	/// </summary>
	void OnEnable(){
		EventsManager.OnConstructionProgress += UpdateText;
		OnMapArea area = GameController.getInstance().currentSelectedConsruction;
		if (area != null && area.building != null && area.building.currentTask != null) {
			UpdateText(area.building.constructionID, area.building.currentTaskDonePercentage, area.building.currentTask.scriptableObject);
		}
	}

	void OnDisable(){
		EventsManager.OnConstructionProgress -= UpdateText;
	}


	void UpdateText (int i, float f, ConstructionTask ct)
	{
		// f is a 0–1 fraction truncated to whole percent, so 0.999 shows 99%.
		percentage.text = ((int)(f * 100)) + "%";
		if (ct != null && taskName.text != ct.taskName) {
			taskName.text = ct.taskName;
		}
	}
}
