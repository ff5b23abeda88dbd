/*
 * Fills the detail panel for one building project and lets the player take the job. Build lays out
 * one pooled label per task of the phases that are shown, adds up those phases' prices for the
 * predicted value, and fills pooled required-technology labels from vehicleTypes. It colours the
 * level indicators, and enables the take-job button only when the player's level and every
 * technology requirement are met. TakeJob finds the SpecialBuilding that carries this project,
 * resets all map markers, makes it the tracked construction and shows its quest markers. If the
 * level requirement holds, it then claims the building through the icon point from the last Build
 * and goes back one screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIContractDetails : UIPanel
{
	public BuildingProject buildingProject;
	public RectTransform technologyItemPrefab;
	public RectTransform stageItemPrefab;
	public Button takeJobButton;
	public RectTransform technologiesContainer;
	public RectTransform stagesContainer;
	public Image[] expColors;
	public UIText[] UITexts;
	public Color white;
	public Color red;
	public Text contractName;
	public Text contractDescription;
	public Text predictedValueText;
	public Text requiredLevel;
	/// <summary>
	/// Both label pools only grow; labels are reused across Build calls and the extras are switched
	/// off.
	/// </summary>
	private List<RectTransform> stageLabelsPool;
	private List<RectTransform> reqTechLabelsPool;
	private MapIconPoint iconPoint;
	public SpecialBuilding specBuilding;
	/// <summary>
	/// Re-adding the listener on each enable after clearing keeps exactly one TakeJob handler on
	/// the button.
	/// </summary>
	void OnEnable()
	{
		takeJobButton.onClick.RemoveAllListeners();
		takeJobButton.onClick.AddListener(() => {
			TakeJob();
		});
	}
	/// <summary>
	/// Reuses the last project and icon point; it does nothing until the two-argument overload has
	/// stored a non-null project.
	/// </summary>
	public override void Build()
	{
		if(buildingProject!=null)
		{
			Build(buildingProject, iconPoint);
		}
	}
	public void Build(BuildingProject currentBuildingProject, MapIconPoint currentIconPoint)
	{
		if(currentBuildingProject==null) return;
		if(TutorialUI.GetInstance()!=null){
			TutorialUI.GetInstance().CloseMasks();
		}
		buildingProject = currentBuildingProject;
		this.iconPoint = currentIconPoint;
		// Reset to empty on every call; the technology labels further down are driven by its
		// contents.
		vehicleTypes = new Dictionary<VehicleType, VehicleObject.VehicleLevel>();
		int profit = 0;
		RectTransform parent = stagesContainer;
		int i=0;
		// newSize is the total task count over all phases, e.g. phases with 2, 0 and 3 tasks give
		// 5.
		int newSize = 0;
		if(buildingProject.phases!=null){
			for (int tempIterator5 = 0; tempIterator5 < buildingProject.phases.Length; tempIterator5++)
			{
				if(buildingProject.phases[tempIterator5].tasks!=null)
				{
					newSize += buildingProject.phases[tempIterator5].tasks.Count;
				}
			}
		}
		if(stageLabelsPool ==null){
			stageLabelsPool = new List<RectTransform>();
		}
		// The pool is filled up to the total task count. New labels start inactive and the pool
		// never shrinks.
		if(buildingProject.phases!=null && stageLabelsPool.Count < newSize)
		{
			int missing =  newSize - stageLabelsPool.Count;
			for(int k=0; k<missing; k++){
				RectTransform newTrans = Instantiate(stageItemPrefab);
				if(newTrans!=null)
				{
					newTrans.SetParent(parent);
					newTrans.localPosition = Vector3.zero;
					newTrans.localScale = Vector3.one;
					newTrans.gameObject.SetActive(false);
					stageLabelsPool.Add(newTrans);
				}
			}
		}
		int countMax= 0;
		if(buildingProject.phases!=null){
			for (int j = 0; j < buildingProject.phases.Length; j++)
			{
				// This compares the phase index with the total task count. With task counts 1, 0,
				// 0 the total is 1, so phases 1 and 2 take the else branch and hide the label at
				// countMax without advancing it.
				if(j < newSize)
				{
					int tasksCount = buildingProject.phases[j].tasks != null ? buildingProject.phases[j].tasks.Count : 0;
					bool hideProject = true;
					// With terrain types respected, a phase is hidden only when none of its tasks
					// has an active plot type. A phase with no tasks is therefore hidden too. With
					// ignoreTerrainType set, no phase is hidden.
					if(!buildingProject.ignoreTerrainType){
						for(int l=0; l<tasksCount; l++){
							if(buildingProject.phases[j].tasks.Count > l){
								if(buildingProject.phases[j].tasks[l].activePlotTypes != PlotObject.ParcelType.None){
									hideProject = false;
								}
							}
						}
						// A hidden phase hides the next pool label and is skipped; once the pool
						// is used up, it ends the phase loop.
						if(hideProject){
							if(countMax < stageLabelsPool.Count){
								if(stageLabelsPool[countMax] != null)
								{
									stageLabelsPool[countMax].gameObject.SetActive(false);
									countMax++;
								}
								continue;
							}
							break;
						}
					}
					// Each task takes the next pool label and its three state markers start off.
					// countMax advances only when the label has a UIProjectStageTaskItem, so a
					// label without one stays active and is handed to the next task.
					for(int z=0; z<tasksCount; z++){
						if(countMax>=stageLabelsPool.Count){
							break;
						}
						stageLabelsPool[countMax].gameObject.SetActive(true);
						UIProjectStageTaskItem tInfo =stageLabelsPool[countMax].GetComponent<UIProjectStageTaskItem>();
						if(tInfo != null)
						{
							tInfo.panel = this;
							tInfo.task = buildingProject.phases[j].tasks[z];
							tInfo.Build();

							tInfo.nextTask.SetActive(false);
							tInfo.currentTask.SetActive(false);
							tInfo.doneTask.SetActive(false);
							countMax++;
						}
						if(countMax>=stageLabelsPool.Count){
							break;
						}
					}
					// Only phases that were not skipped as hidden add to the profit, and each
					// price is cast to int before it is added.
					profit += (int) buildingProject.phases[j].price;
				}
				else
				{
					if(countMax<stageLabelsPool.Count && stageLabelsPool[countMax] != null)
					{
						stageLabelsPool[countMax].gameObject.SetActive(false);
					}
				}
			}
		}

		if(GameController.getInstance().environmentConfiguration != null)
		{
			// When no environment configuration exists, the previous predicted value text stays as
			// it was.
			predictedValueText.text = (profit * GameController.getInstance().environmentConfiguration.buildingCompletionBonusPercent).ToString();
		}
		int count = technologiesContainer.childCount;

		if(reqTechLabelsPool ==null){
			reqTechLabelsPool = new List<RectTransform>();
		}
		// New technology labels are not switched off when they are created; the loop below
		// deactivates every pooled label before the needed ones are turned back on.
		if(reqTechLabelsPool.Count < vehicleTypes.Count)
		{
			int missing =  vehicleTypes.Count - reqTechLabelsPool.Count;
			for(int k=0; k<missing; k++){
				RectTransform newTrans = Instantiate(technologyItemPrefab);
				newTrans.SetParent(technologiesContainer);
				newTrans.localScale = Vector3.one;
				reqTechLabelsPool.Add(newTrans);
			}
		}
		bool possess = true;
		for(int f=0; f<reqTechLabelsPool.Count; f++){
			if(reqTechLabelsPool[f] != null)
			{
				reqTechLabelsPool[f].gameObject.SetActive(false);
			}
		}
		int cont2 = 0;
		// Null keys are skipped, and the label index advances only for labels that carry
		// UIRequiredTechnology. A single technology the player lacks clears possess.
		foreach(KeyValuePair<VehicleType, VehicleObject.VehicleLevel> key in vehicleTypes) {

			if(key.Key != null)
			{
				reqTechLabelsPool[cont2].gameObject.SetActive(true);
				UIRequiredTechnology techInfo = reqTechLabelsPool[cont2].GetComponent<UIRequiredTechnology>();
				if(techInfo != null)
				{
					techInfo.vehicleType = key.Key;
					techInfo.vehicleLevel = (int) key.Value;
					techInfo.transform.localPosition = Vector3.zero;
					techInfo.Build();
					if(!techInfo.possess) possess = false;
					cont2++;
				}
			}
		}

		int levelRequired = buildingProject.requiredExp;
		if(contractName != null)
		{
			contractName.text = buildingProject.missionName;
		}
		contractDescription.text = buildingProject.shortDescription;
		requiredLevel.text = buildingProject.requiredExp.ToString();

		// Indicators turn white when requiredExp is at most the player level and red otherwise,
		// e.g. a requirement of 5 at level 4 gives red.
		if(expColors != null){
			foreach (Image item in expColors) {
				if(item!=null){
					if(buildingProject.requiredExp <= GameController.getInstance().currentProfile.playerLevel ){
						item.color = white;
					}
					else{
						item.color = red;
					}
				}
			}
		}
		if(UITexts != null){
			foreach (UIText item in UITexts) {
				if(item!=null){
					if(buildingProject.requiredExp <= GameController.getInstance().currentProfile.playerLevel ){
						item.color = white;
					}
					else{
						item.color = red;
					}
				}
			}
		}
		// The take-job button needs both the level requirement and every listed technology.
		if(buildingProject.requiredExp <= GameController.getInstance().currentProfile.playerLevel && possess && takeJobButton != null)
		{
			takeJobButton.GetComponent<Button>().interactable = true;
		}
		else{
			takeJobButton.GetComponent<Button>().interactable = false;
		}
	}
	void TakeJob()
	{
		SpecialBuilding[] specialBuildings;
		specialBuildings = FindObjectsOfType<SpecialBuilding>();
		if(specialBuildings!=null){
			for (int i = 0; i < specialBuildings.Length; i++) {
				// The first SpecialBuilding whose project matches wins. If none matches,
				// specBuilding keeps whatever value the field already held.
				if(specialBuildings[i] != null && specialBuildings[i].project == this.buildingProject)
				{
					specBuilding = specialBuildings[i];
					break;
				}
			}
		}
		// Every task marker and target marker on the map is switched off before the new selection
		// is marked.
		MapIconPoint[] iconPoints = FindObjectsOfType<MapIconPoint>();
		for(int i = 0; i < iconPoints.Length; i++)
		{
			MeshRenderer rendIcon = null;
			if(iconPoints[i].curretnTask != null)
			{
				rendIcon = iconPoints[i].curretnTask.GetComponent<MeshRenderer>();
				rendIcon.enabled = false;
			}

			if(iconPoints[i].currentTargetRend != null)
			{
				iconPoints[i].currentTargetRend.enabled = false;
			}


		}

		Transform temObj;
		// The target marker of the construction that was selected before this call is switched
		// back on here, before the selection changes.
		if(GameController.getInstance().currentSelectedConsruction != null)
		{
			temObj = GameController.getInstance().currentSelectedConsruction.gameObject.transform.FindChild("IconContainer/NewMapIcon");
			if(temObj)
			{
				var iconController = temObj.GetComponent<MapIconPoint>();
				if(iconController != null && iconController.currentTargetRend != null)
				{
					iconController.currentTargetRend.enabled =true;
				}
			}
		}
		// The selection and the tracking display are both pointed at the found building, which may
		// be null.
		GameController.getInstance().SelectConstruction(specBuilding);
		UIMapEvents.GetInstance().ChangeTrackingProject(specBuilding, false);

		temObj = null;
		if(specBuilding != null)
			temObj = specBuilding.gameObject.transform.FindChild("IconContainer");
		if(temObj)
		{
			var iconController = temObj.GetComponent<MapIconPoint>();
			if(iconController != null && iconController.currentTargetRend != null)
			{
				iconController.currentTargetRend.enabled =true;
			}
		}
		if(specBuilding != null)
		{
			if(specBuilding.questTarget != null)
			{
				if(specBuilding.questTarget.GetComponent<SpecialBuilding>()!=null)
				{
					var iconController = specBuilding.GetComponentInChildren<MapIconPoint>();
					if(iconController!=null)
					{
						if(iconController.curretnTask != null)
						{
							var rendIcon = iconController.curretnTask.GetComponent<MeshRenderer>();
                            if (rendIcon)
							{
								rendIcon.enabled = true;
							}
						}
					}
				}
				else if(specBuilding.questTarget.GetComponent<EVP.VehicleController>() != null)
				{
					var vehPrefab = specBuilding.building.questTarget.GetComponent<Vehicle>();
					Mesh iconMesh = null;
					if(vehPrefab)
					{
						iconMesh = vehPrefab.iconMesh;
					}
					if(iconPoints != null)
					{
						for(int i = 0; i < iconPoints.Length; i++)
						{
							if(iconPoints[i])
							{
								if(iconPoints[i].mesh == iconMesh)
								{
									if(iconPoints[i].curretnTask != null)
									{
										var rendIcon = iconPoints[i].curretnTask.GetComponent<MeshRenderer>();
										if(rendIcon)
										{
											rendIcon.enabled = true;
										}
									}
								}
							}
						}
					}
				}
			}
		}
		// Claiming uses the icon point stored by the last Build, not the SpecialBuilding found
		// above. It marks that building owned, rebuilds this panel, refreshes the icon and
		// navigates back.
		if(buildingProject.requiredExp <= GameController.getInstance().currentProfile.playerLevel )
		{
			TutorialManager.GetInstance().TriggerTutorial(10, true);
			iconPoint.specialBuilding.owned = true;
			iconPoint.specialBuilding.Claim();
			this.Build();
			iconPoint.Refresh();
			ScreenManager.GetInstance().Back ();
		}

	}
}
