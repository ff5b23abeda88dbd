/*
 * Lists the building projects that fit a plot, shows the selected one in detail and starts its
 * construction. BuildPanel fills a toggle list with the projects whose parcel type overlaps the
 * plot's, and shows the entry at selectedProjectIndex. DisplayProjectData is reached directly or
 * through the LotProjectsSelectItem event, which OnEnable subscribes to and which NextItem and
 * PrevItem raise; it fills the stage, vehicle and product sections and spawns a 3D preview.
 * BuildProject starts the current project on the plot, updates the map markers and goes back one
 * screen. OnDisable destroys the preview model and camera and unsubscribes from the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIAvailableProjects : UIPanel
{
	/// <summary>
	/// Holds the projects that passed the parcel-type filter in the last BuildPanel, in list order;
	/// selectedProjectIndex points into this list, and NextItem and PrevItem read from it.
	/// </summary>
	private List<BuildingProject> buildingProjects = new List<BuildingProject>();

	[Header("Data")]
	public Plot plot;

	public BuildingProjectsList buildProjectsList;

	public RectTransform projectItem;

	public RectTransform stageItem;

	public RectTransform technologyItem;

	public RectTransform productItem;

	public VehiclesList vehiclesList;

	public Transform modelViewerCamera;

	public RectTransform scrollDivider;

	[Header("Fields")]
	public ToggleGroup projectsListContainer;

	public Text lotName;

	public Text lotSize;

	public Image lotIcon;

	public Text projectName;

	public Text projectShortDescription;

	public Text projectPredictedValueIcon;

	public Text projectDescription;

	public RectTransform stagesContainer;

	public RectTransform requiredTechnologiesContainer;

	public RectTransform requiredProductsContainer;

	public Button buildButton;

	public GameObject activePanel;

	public GameObject inactivePanel;

	public UIModelViewer modelViewer;

	private int selectedProjectIndex;

	private BuildingProject currentBuildingProject;

	/// <summary>
	/// Preview instance spawned by DisplayProjectData; each new selection destroys it before
	/// spawning the next one.
	/// </summary>
	private GameObject lastDisplayedModel;

	public Queue<RectTransform> unusedLabelsPool;

	public Queue<RectTransform> usedLabelsPool;

	/// <summary>
	/// Stage and required-vehicle labels are pooled: DisplayProjectData adds items only when a
	/// project needs more than already exist, and it hides any surplus instead of destroying it.
	/// </summary>
	private List<RectTransform> stageLabelsPool;

	private List<RectTransform> reqTechLabelsPool;

	private void OnEnable()
	{
		if (stageLabelsPool == null)
		{
			stageLabelsPool = new List<RectTransform>();
		}
		if (reqTechLabelsPool == null)
		{
			reqTechLabelsPool = new List<RectTransform>();
		}
		// Paired with the removal in OnDisable, so the handler is registered once per enable.
		MgEvents<MgEventBuildingProject>.instance["LotProjectsSelectItem"] += DisplayProjectData;
		// Clearing first keeps repeated enables from stacking extra BuildProject calls onto a
		// single click.
		buildButton.onClick.RemoveAllListeners();
		buildButton.onClick.AddListener(delegate
		{
			BuildProject();
		});
		// With no plot assigned, the list is left as it was.
		if (!(plot == null))
		{
			BuildPanel();
		}
	}

	/// <summary>
	/// Removes whatever stage and required-vehicle children the containers hold before anything is
	/// displayed, so the pools start empty and only pooled items end up in those containers.
	/// </summary>
	private void Awake()
	{
		RectTransform component = stagesContainer.GetComponent<RectTransform>();
		int childCount = component.childCount;
		for (int i = childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(component.GetChild(i).gameObject);
		}
		UIRequiredTechnology[] componentsInChildren = requiredTechnologiesContainer.GetComponentsInChildren<UIRequiredTechnology>();
		foreach (UIRequiredTechnology uIRequiredTechnology in componentsInChildren)
		{
			UnityEngine.Object.Destroy(uIRequiredTechnology.gameObject);
		}
	}

	private void OnDisable()
	{
		// Destroys the preview's parent object and the spawned viewer camera; the destroyed camera
		// then compares equal to null, so the next DisplayProjectData instantiates a new one.
		if (modelViewer.model != null && modelViewer.model.parent.gameObject)
		{
			UnityEngine.Object.Destroy(modelViewer.model.parent.gameObject);
		}
		if (modelViewer.cameraTransform != null && modelViewer.cameraTransform.gameObject)
		{
			UnityEngine.Object.Destroy(modelViewer.cameraTransform.gameObject);
		}
		MgEvents<MgEventBuildingProject>.instance["LotProjectsSelectItem"] -= DisplayProjectData;
	}

	/// <summary>
	/// Rebuilds the project list from scratch. Unity defers Destroy to the end of the frame, so the
	/// old toggles briefly remain alongside the new ones.
	/// </summary>
	public void BuildPanel()
	{
		buildingProjects = new List<BuildingProject>();
		RectTransform component = projectsListContainer.GetComponent<RectTransform>();
		int childCount = component.childCount;
		for (int i = childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(component.GetChild(i).gameObject);
		}
		int projectIndex = 0;
		foreach (BuildingProject item in buildProjectsList.list)
		{
			// A project is listed when it shares at least one parcel-type bit with the plot; for
			// example, a plot value of 0b0110 and a project value of 0b0100 give 0b0100, which is
			// non-zero.
			if ((plot.plotObj.parcelType & item.parcelType) != 0L)
			{
				RectTransform rectTransform = UnityEngine.Object.Instantiate(projectItem);
				rectTransform.SetParent(component);
				rectTransform.localScale = Vector3.one;
				rectTransform.localPosition = Vector3.zero;
				rectTransform.GetComponent<Toggle>().group = projectsListContainer;
				UILotProjectLeftItem component2 = rectTransform.GetComponent<UILotProjectLeftItem>();
				component2.buildingProject = item;
				// projectIndex counts only listed projects, so selectedProjectIndex refers to a
				// position in buildingProjects, not in buildProjectsList.list.
				if (selectedProjectIndex == projectIndex)
				{
					component2.SetStatus(true);
					DisplayProjectData(item);
				}
				else
				{
					component2.SetStatus(false);
				}
				component2.Build();
				projectIndex++;
				buildingProjects.Add(item);
			}
		}
		lotName.text = plot.plotObj.parcelName;
		// No space is inserted, so a size of 250 shows as "250sq m".
		lotSize.text = plot.plotObj.parcelSize + "sq m";
		lotIcon.sprite = Resources.Load<Sprite>("LotTypeIcons/" + plot.plotObj.plotIcon);
	}

	/// <summary>
	/// Shows one project's details and records it as the project that BuildProject will start. If
	/// stagesContainer is missing, it returns early, after vehicleTypes has already been reset.
	/// </summary>
	public void DisplayProjectData(BuildingProject buildingProject)
	{
		currentBuildingProject = buildingProject;
		vehicleTypes = new Dictionary<VehicleType, VehicleObject.VehicleLevel>();
		int predictedValue = 0;
		if (stagesContainer == null)
		{
			return;
		}
		RectTransform rectTransform = stagesContainer;
		int stageIndex = 0;
		if (stageLabelsPool == null)
		{
			stageLabelsPool = new List<RectTransform>();
		}
		// Grows the stage pool to the number of phases; new items start inactive and are shown
		// below only for stages that pass the terrain check.
		if (stageLabelsPool.Count < buildingProject.phases.Length)
		{
			int missingStageLabels = buildingProject.phases.Length - stageLabelsPool.Count;
			for (int i = 0; i < missingStageLabels; i++)
			{
				RectTransform rectTransform2 = UnityEngine.Object.Instantiate(stageItem);
				if (rectTransform2)
				{
					rectTransform2.SetParent(rectTransform);
					rectTransform2.localPosition = Vector3.one;
					rectTransform2.localScale = Vector3.one;
					rectTransform2.gameObject.SetActive(false);
					stageLabelsPool.Add(rectTransform2);
				}
			}
		}
		// Counts only the stages that are shown, so hidden ones leave no gap in the numbering;
		// this value overwrites the label text set just before Build.
		int visibleStageNumber = 1;
		for (int j = 0; j < stageLabelsPool.Count; j++)
		{
			if (!(stageLabelsPool[j] == null))
			{
				if (buildingProject.phases != null && j < buildingProject.phases.Length)
				{
					int count = buildingProject.phases[j].tasks.Count;
					bool hiddenOnTerrain = true;
					// A stage is shown when ignoreTerrainType is set, or when any of its tasks
					// shares an activePlotTypes bit with the plot's terrainType; unless terrain is
					// ignored, a stage with no tasks is hidden.
					if (!buildingProject.ignoreTerrainType)
					{
						for (int k = 0; k < count; k++)
						{
							if ((buildingProject.phases[j].tasks[k].activePlotTypes & plot.terrainType) != 0L)
							{
								hiddenOnTerrain = false;
							}
						}
						if (hiddenOnTerrain)
						{
							stageLabelsPool[j].gameObject.SetActive(false);
							continue;
						}
					}
					stageLabelsPool[j].gameObject.SetActive(true);
					if (stageLabelsPool[j])
					{
						ProjectStage component = stageLabelsPool[j].GetComponent<ProjectStage>();
						if (component)
						{
							component.phase = buildingProject.phases[j];
							component.stageDelay = (float)stageIndex * 0.5f;
							component.stageNumber.text = (stageIndex + 1).ToString();
							component.panel = this;
							component.isClickable = false;
							component.Build();
							component.stageNumber.text = visibleStageNumber.ToString();
							visibleStageNumber++;
						}
					}
					// The predicted value sums the prices of shown stages only, each truncated to
					// int; with phase prices 100, 200 and 300 and the second stage hidden, the
					// total is 400.
					predictedValue += (int)buildingProject.phases[j].price;
				}
				else
				{
					// Pool items beyond this project's phase count are hidden rather than
					// destroyed, so larger projects can reuse them.
					stageLabelsPool[j].gameObject.SetActive(false);
				}
			}
		}
		if (reqTechLabelsPool == null)
		{
			reqTechLabelsPool = new List<RectTransform>();
		}
		// Grows the required-vehicle pool to the number of entries in vehicleTypes; without a
		// technologyItem prefab, nothing is added.
		if (reqTechLabelsPool.Count < vehicleTypes.Count)
		{
			int missingTechLabels = vehicleTypes.Count - reqTechLabelsPool.Count;
			if (technologyItem)
			{
				for (int l = 0; l < missingTechLabels; l++)
				{
					RectTransform rectTransform3 = UnityEngine.Object.Instantiate(technologyItem);
					if (rectTransform3)
					{
						rectTransform3.SetParent(requiredTechnologiesContainer);
						rectTransform3.localScale = Vector3.one;
						reqTechLabelsPool.Add(rectTransform3);
					}
				}
			}
		}
		bool allVehiclesOwned = true;
		// Every vehicle label is hidden first; then one is shown for each vehicleTypes entry, in
		// dictionary enumeration order.
		for (int m = 0; m < reqTechLabelsPool.Count; m++)
		{
			reqTechLabelsPool[m].gameObject.SetActive(false);
		}
		int techLabelIndex = 0;
		foreach (KeyValuePair<VehicleType, VehicleObject.VehicleLevel> vehicleType in vehicleTypes)
		{
			if (reqTechLabelsPool[techLabelIndex] != null)
			{
				reqTechLabelsPool[techLabelIndex].gameObject.SetActive(true);
				UIRequiredTechnology component2 = reqTechLabelsPool[techLabelIndex].GetComponent<UIRequiredTechnology>();
				if (component2)
				{
					component2.vehicleType = vehicleType.Key;
					component2.vehicleLevel = (int)vehicleType.Value;
					component2.transform.localPosition = Vector3.zero;
					component2.Build();
					// Any required vehicle that is not possessed clears allVehiclesOwned, which
					// makes the build button non-interactable below.
					if (!component2.possess)
					{
						allVehiclesOwned = false;
					}
				}
			}
			techLabelIndex++;
		}
		if (buildButton)
		{
			UIButton component3 = buildButton.GetComponent<UIButton>();
			if (component3)
			{
				component3.interactable = allVehiclesOwned;
			}
			UIBuyButton component4 = buildButton.GetComponent<UIBuyButton>();
			if (component4)
			{
				component4.Build();
			}
		}
		// The viewer camera is created once and reused until OnDisable destroys it.
		if (modelViewer.cameraTransform == null)
		{
			Transform transform = UnityEngine.Object.Instantiate(modelViewerCamera, Vector3.zero, Quaternion.identity) as Transform;
			modelViewer.cameraTransform = transform;
		}
		if (lastDisplayedModel != null)
		{
			UnityEngine.Object.Destroy(lastDisplayedModel);
			lastDisplayedModel = null;
		}
		GameObject model = buildingProject.GetModel();
		ModelViewerCameraPosition modelViewerCameraPosition = null;
		if (model)
		{
			// The preview is placed 100 units below the game camera's current position and is then
			// moved onto the ModelViewer layer.
			Vector3 position = GameController.getInstance().cameraController.transform.position - Vector3.up * 100f;
			lastDisplayedModel = UnityEngine.Object.Instantiate(model, position, Quaternion.Euler(model.transform.rotation.x, -180f, model.transform.rotation.z));
			if (lastDisplayedModel != null)
			{
				modelViewerCameraPosition = lastDisplayedModel.GetComponentInChildren<ModelViewerCameraPosition>();
				if (modelViewerCameraPosition != null && modelViewer != null)
				{
					modelViewer.model = modelViewerCameraPosition.GetComponent<Transform>();
				}
			}
			modelViewer.orbitSettings = (CameraOrbitSettings)buildingProject.orbitSettings.Clone();
			if (lastDisplayedModel != null)
			{
				SetLayer(lastDisplayedModel, LayerMask.NameToLayer("ModelViewer"));
			}
			// DelayRefresh only waits half a second and does nothing after that.
			StartCoroutine("DelayRefresh");
		}
		projectName.text = buildingProject.missionName;
		projectShortDescription.text = buildingProject.shortDescription;
		projectPredictedValueIcon.text = predictedValue.ToString();
		// Previous product rows are destroyed before new ones are added; GetComponentsInChildren
		// runs before the new rows are instantiated, so it finds only the old ones.
		if (requiredProductsContainer != null)
		{
			UIProjectProductItem[] componentsInChildren = requiredProductsContainer.GetComponentsInChildren<UIProjectProductItem>();
			if (componentsInChildren != null)
			{
				UIProjectProductItem[] array = componentsInChildren;
				foreach (UIProjectProductItem uIProjectProductItem in array)
				{
					if (uIProjectProductItem)
					{
						UnityEngine.Object.Destroy(uIProjectProductItem.gameObject);
					}
				}
			}
		}
		UIAvailableProjectsTab[] componentsInChildren2 = GetComponentsInChildren<UIAvailableProjectsTab>();
		if (componentsInChildren2 != null)
		{
			UIAvailableProjectsTab[] array2 = componentsInChildren2;
			foreach (UIAvailableProjectsTab uIAvailableProjectsTab in array2)
			{
				if (uIAvailableProjectsTab)
				{
					// Turns every tab off, then back on only for the STAGE tab, so each new
					// selection opens on the stages tab.
					uIAvailableProjectsTab.ValueChanged(false);
					if (uIAvailableProjectsTab.type == UIAvailableProjectsTab.AvailableProjectsTabType.STAGE)
					{
						uIAvailableProjectsTab.ValueChanged(true);
					}
				}
			}
		}
		// Adds one row per delivery product and skips entries that have no Product.
		if (currentBuildingProject != null && currentBuildingProject.deliveryProducts != null)
		{
			for (int productIndex = 0; productIndex < currentBuildingProject.deliveryProducts.Count; productIndex++)
			{
				Product prod = currentBuildingProject.deliveryProducts[productIndex].prod;
				if (prod)
				{
					RectTransform rectTransform4 = UnityEngine.Object.Instantiate(productItem);
					if (rectTransform4)
					{
						rectTransform4.SetParent(requiredProductsContainer);
						rectTransform4.localScale = Vector3.one;
						rectTransform4.localPosition = Vector3.zero;
						UIProjectProductItem component5 = rectTransform4.GetComponent<UIProjectProductItem>();
						if (component5)
						{
							component5.productName.text = prod.productName;
							component5.icon.sprite = SpritesAtlas.GetInstance().GetSprite(prod.iconAtlasName, prod.iconName);
							component5.price.text = prod.coinPrice.ToString();
							Text amount = component5.amount;
							Mission.RequiredProducts requiredProducts = currentBuildingProject.deliveryProducts[productIndex];
							// Amount and unit are joined with no space, so 5 and "t" give "5t".
							amount.text = requiredProducts.amount + prod.unit;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sets the layer on the object and on every descendant, inactive ones included, because a
	/// layer set on a parent does not pass to its children.
	/// </summary>
	private void SetLayer(GameObject go, int layerNumber)
	{
		if (go == null)
		{
			return;
		}
		Transform[] componentsInChildren = go.GetComponentsInChildren<Transform>(includeInactive: true);
		Transform[] array = componentsInChildren;
		foreach (Transform transform in array)
		{
			transform.gameObject.layer = layerNumber;
		}
	}

	/// <summary>
	/// Starts currentBuildingProject on the plot and returns to the previous screen;
	/// DisplayProjectData must have run first so that currentBuildingProject is set.
	/// </summary>
	private void BuildProject()
	{
		List<Plot> parcelsList = GameController.getInstance().parcelsList;
		MapIconPoint[] array = UnityEngine.Object.FindObjectsOfType<MapIconPoint>();
		// Hides the task and target markers of every map icon first, so only the markers enabled
		// below stay visible.
		for (int i = 0; i < array.Length; i++)
		{
			array[i].curretnTask.GetComponent<MeshRenderer>().enabled = false;
			array[i].currentTarget.GetComponent<MeshRenderer>().enabled = false;
		}
		foreach (Plot item in parcelsList)
		{
			// Acts on each plot in parcelsList whose plotObj is the same object as this panel's
			// plot.
			if (!(item.plotObj != plot.plotObj))
			{
				Plot parcel = item;
				BuildingProject buildingProject = currentBuildingProject;
				ProfileData profileData = GameController.getInstance().currentProfile.profileData;
				int constructionsStarted;
				// The old counter value goes to Init and the profile keeps the incremented value;
				// for example, a count of 4 passes 4 and stores 5.
				profileData.constructionsStarted = (constructionsStarted = profileData.constructionsStarted) + 1;
				parcel.Init(buildingProject, constructionsStarted, false);
				// Through the IconContainer/NewMapIcon child path, the previously selected
				// construction's icon loses its target marker and swaps its choose-project button
				// for a details button.
				if (GameController.getInstance().currentSelectedConsruction)
				{
					GameController.getInstance().currentSelectedConsruction.gameObject.transform.FindChild("IconContainer/NewMapIcon").GetComponent<MapIconPoint>().currentTarget.GetComponent<MeshRenderer>().enabled = false;
					GameController.getInstance().currentSelectedConsruction.gameObject.transform.FindChild("IconContainer/NewMapIcon").GetComponent<MapIconPoint>().listItem.GetComponent<MapItemLot>().chooseProjectButton.gameObject.SetActive(value: false);
					GameController.getInstance().currentSelectedConsruction.gameObject.transform.FindChild("IconContainer/NewMapIcon").GetComponent<MapIconPoint>().listItem.GetComponent<MapItemLot>().detailsButton.gameObject.SetActive(value: true);
				}
				// This plot is selected as the construction only after the old selection's icon
				// has been updated above.
				GameController.getInstance().SelectConstruction(plot);
				if (plot.IconPoint)
				{
					plot.IconPoint.currentTarget.GetComponent<MeshRenderer>().enabled = true;
				}
				TutorialManager.GetInstance().TriggerTutorial(27, false, true);
				// The quest marker goes on the plot's own icon when the quest target sits under a
				// Plot. When the target is a vehicle, it goes on every map icon whose mesh equals
				// that vehicle's iconMesh.
				if (plot.building)
				{
					if (plot.building.questTarget.GetComponentInParent<Plot>())
					{
						plot.IconPoint.curretnTask.GetComponent<MeshRenderer>().enabled = true;
					}
					else if (plot.building.questTarget.GetComponent<EVP.VehicleController>())
					{
						Mesh iconMesh = plot.building.questTarget.GetComponent<Vehicle>().iconMesh;
						MapIconPoint[] array2 = array;
						foreach (MapIconPoint mapIconPoint in array2)
						{
							if (mapIconPoint.mesh == iconMesh)
							{
								mapIconPoint.curretnTask.GetComponent<MeshRenderer>().enabled = true;
							}
						}
					}
				}
			}
		}
		ScreenManager.GetInstance().Back();
	}

	/// <summary>
	/// Steps to the next listed project and wraps past the end, so with three projects index 2
	/// becomes 0. The selection is raised as the LotProjectsSelectItem event rather than shown
	/// directly, so every listener updates. With no listed projects, the list indexer throws.
	/// </summary>
	public void NextItem()
	{
		selectedProjectIndex++;
		if (selectedProjectIndex >= buildingProjects.Count)
		{
			selectedProjectIndex = 0;
		}
		BuildingProject buildingProject = buildingProjects[selectedProjectIndex];
		MgEvents<MgEventBuildingProject>.instance["LotProjectsSelectItem"].Run(buildingProject);
	}

	/// <summary>
	/// Mirror of NextItem: index 0 wraps to the last project, which is index 2 when there are
	/// three.
	/// </summary>
	public void PrevItem()
	{
		selectedProjectIndex--;
		if (selectedProjectIndex < 0)
		{
			selectedProjectIndex = buildingProjects.Count - 1;
		}
		BuildingProject buildingProject = buildingProjects[selectedProjectIndex];
		MgEvents<MgEventBuildingProject>.instance["LotProjectsSelectItem"].Run(buildingProject);
	}

	private IEnumerator DelayRefresh()
	{
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Left empty; the panel's content comes from BuildPanel and DisplayProjectData.
	/// </summary>
	public override void Build()
	{
	}
}
