// The game's row for one building site in the company panel (UIPanelCompany): its name and progress.
using UnityEngine;
using UnityEngine.UI;

public class UIBuildingItem : MonoBehaviour
{
	public Building dataObject;
	public Text buildingName;
	public Text buildingProgress;

	/// <summary>
	/// dataObject must be set first. Shows the project name (or the site's own name without a
	/// project) and the current task's progress.
	/// </summary>
	public void Refresh()
	{
		if (dataObject == null)
			return;
		if (buildingName != null)
			buildingName.text = dataObject.project != null ? dataObject.project.projectName : dataObject.name;
		if (buildingProgress != null)
			buildingProgress.text = dataObject.finished ? "100%" : ((int)(Mathf.Clamp01(dataObject.currentTaskDonePercentage) * 100)).ToString() + "%";
	}
}
