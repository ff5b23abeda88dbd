/*
 * A Unity UI panel that shows one land plot: its name, size and icon, plus the building project
 * assigned to it. When the panel is enabled it subscribes to the "LotProjectsSelectItem" event
 * and, if a plot is set, fills itself through BuildPanel, which hands the plot's project to
 * DisplayProjectData. DisplayProjectData can also run straight from the event. It reuses pooled
 * stage and technology labels, recreates the product rows, and swaps in a 3D preview model drawn
 * by a separate model-viewer camera. Disabling the panel destroys that preview and camera and
 * unsubscribes. SellLot clears the plot, pays the seller and navigates back.
 */
using MadLevelManager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UILotDetails : UIPanel
{
    [Header("Data")]
    public Plot plot;
    public BuildingProjectsList buildProjectsList;
    public RectTransform projectItem;
    public RectTransform stageItem;
    public VehiclesList vehiclesList;
    public Transform modelViewerCamera;
    public RectTransform scrollDivider;

    [Header("Fields")]
    public Text lotName;
    public Text lotSize;
    public Image lotIcon;
    public Text projectName;
    public Text projectShortDescription;
    public Text projectPredictedValueIcon;
    public Text projectDescription;

    public RectTransform stagesContainer;
    public Button sellButton;
    public GameObject activePanel;
    public GameObject inactivePanel;
    public UIModelViewer modelViewer;
    public RectTransform scollbarContainer;
    public Scrollbar scrollbar;
    public Image slider;

    /// <summary>
    /// Stage and technology labels are kept in pools that only grow. Each call shows the first N
    /// labels needed and hides the rest, rather than destroying and recreating them.
    /// </summary>
    private List<BuildingProject> buildingProjects = new List<BuildingProject>();
    private int selectedProjectIndex = 0;
    private BuildingProject currentBuildingProject;
    /// <summary>
    /// The instantiated preview model. It is destroyed before the next one is created, so only one
    /// exists at a time.
    /// </summary>
    private GameObject lastDisplayedModel;

    [Header("New Fields")]
    public RectTransform technologyItem;
    public RectTransform productItem;
    public RectTransform requiredTechnologiesContainer;
    public RectTransform requiredProductsContainer;
    public Button buildButton;
    public Queue<RectTransform> unusedLabelsPool;
    public Queue<RectTransform> usedLabelsPool;
    List<RectTransform> stageLabelsPool;
    List<RectTransform> reqTechLabelsPool;



    void OnEnable()
    {
        // The pools are created lazily because OnEnable can run again each time the panel is
        // reopened, and the existing labels must survive that.
        if (stageLabelsPool == null)
            stageLabelsPool = new List<RectTransform>();
        if (reqTechLabelsPool == null)
            reqTechLabelsPool = new List<RectTransform>();

        // Selecting a project elsewhere fires this event, so the panel redraws for that project.
        // The matching removal in OnDisable keeps a disabled panel from reacting.
        MgEvents<MgEventBuildingProject>.instance["LotProjectsSelectItem"] += DisplayProjectData;
        sellButton.gameObject.SetActive(false);

        if (plot != null)
        {
            BuildPanel();
        }
    }


    /// <summary>
    /// Awake runs before the first OnEnable. It clears any placeholder children from both
    /// containers so the pools start empty and hold every label the containers contain.
    /// </summary>
    void Awake()
    {
        RectTransform container = stagesContainer.GetComponent<RectTransform>();
        int childCount = container.childCount;
        for (int i = childCount - 1; i >= 0; i--)
            Destroy(container.GetChild(i).gameObject);

        UIRequiredTechnology[] items = requiredTechnologiesContainer.GetComponentsInChildren<UIRequiredTechnology>();
        foreach (UIRequiredTechnology item in items)
        {
            Destroy(item.gameObject);
        }
    }

    void OnDisable()
    {
        // Destroy last displayed model if such exists and if Model Viewer screen gets disabled by any way (button press etc.)
        if (modelViewer.model != null && modelViewer.model.parent.gameObject)
        {
            Destroy(modelViewer.model.parent.gameObject);
        }
        // The viewer camera is destroyed too. DisplayProjectData then recreates it on the next
        // showing, because the cameraTransform reference reads as null afterwards.
        if (modelViewer.cameraTransform != null && modelViewer.cameraTransform.gameObject)
        {
            Destroy(modelViewer.cameraTransform.gameObject);
        }
        MgEvents<MgEventBuildingProject>.instance["LotProjectsSelectItem"] -= DisplayProjectData;
    }

    public void BuildPanel()
    {
        //populate content
        lotName.text = plot.plotObj.parcelName;
        // Shows the raw size with a "sq m" suffix and no space, e.g. 250 becomes "250sq m".
        lotSize.text = plot.plotObj.parcelSize + "sq m";
        // The icon is loaded by name from Resources/LotTypeIcons.
        lotIcon.sprite = Resources.Load<Sprite>("LotTypeIcons/" + plot.plotObj.plotIcon);
        DisplayProjectData(plot.project);
    }

    public void DisplayProjectData(BuildingProject buildingProject)
    {
        currentBuildingProject = buildingProject;
        // This dictionary is cleared on every call. Later, one technology label is shown for each
        // entry it holds at that point.
        vehicleTypes = new Dictionary<VehicleType, VehicleObject.VehicleLevel>();
        int price = 0;
        RectTransform stagesContainerRect = stagesContainer.GetComponent <RectTransform>();
        int index = 0;

        // create stage labels (if number is not enough)
        if (stageLabelsPool == null)
        {
            stageLabelsPool = new List<RectTransform>();
        }

        // The pool is only topped up. With 5 phases and 3 pooled labels, 2 are created and start
        // hidden.
        if (stageLabelsPool.Count < buildingProject.phases.Length)
        {
            int count = buildingProject.phases.Length - stageLabelsPool.Count;
            for (int i = 0; i < count; i++)
            {
                RectTransform newStageLabel = Instantiate<RectTransform>(stageItem);
                newStageLabel.SetParent(stagesContainerRect);
                // New labels are parented into the layout container and given unit scale so they
                // are not distorted by the parent's transform.
                newStageLabel.GetComponent<RectTransform>().localPosition = Vector3.one;
                newStageLabel.GetComponent<RectTransform>().localScale = Vector3.one;
                newStageLabel.gameObject.SetActive(false);

                stageLabelsPool.Add(newStageLabel);
            }
        }

        // setup stage labels
        int currentStageNumber = 1; // only stages with non empty tasks ( are not "fake" )
        for (int labelIndex = 0; labelIndex < stageLabelsPool.Count; labelIndex++)
        {
            if (labelIndex < buildingProject.phases.Length)
            {
                // check if stage is empty ( has no tasks for this terrain type )
                int stageTasksCount = buildingProject.phases[labelIndex].tasks.Count;
                bool isEmptyStage = true;
                if (!buildingProject.ignoreTerrainType )
                {
                    for (int j = 0; j < stageTasksCount; j++)
                    {
                        if ((buildingProject.phases[labelIndex].tasks[j].activePlotTypes & this.plot.terrainType) != 0)
                        {
                            isEmptyStage = false;
                        }
                    }
                    if (isEmptyStage)
                    {
                        // disable empty stage label
                        stageLabelsPool[labelIndex].gameObject.SetActive(false);
                        // An empty stage adds nothing to the numbering or the price. Example: with
                        // phases A, B, C where B is empty, the labels read 1 and 2, and the price
                        // is A + C.
                        continue;
                    }
                }

                // setup stage label
                stageLabelsPool[labelIndex].gameObject.SetActive(true);
                ProjectStage stageLabel = stageLabelsPool[labelIndex].GetComponent<ProjectStage>();
                stageLabel.phase = buildingProject.phases[labelIndex];
                stageLabel.stageDelay = index * 0.5f;
                stageLabel.stageNumber.text = (index + 1).ToString();

                // Passing the panel lets the stage label refer back to it. Clicks are turned off
                // because this view only displays data.
                stageLabel.panel = this;
                stageLabel.isClickable = false;

                stageLabel.Build();

                // After Build, the label's number is overwritten with the count of visible stages,
                // so gaps left by hidden stages do not appear.
                stageLabel.stageNumber.text = currentStageNumber.ToString();
                currentStageNumber++;

                // Each phase price is truncated to an int before it is added, so fractions are
                // dropped per phase, not from the total.
                price += (int) buildingProject.phases[labelIndex].price;
            } else
            {
                // disable all other stage labels, because we have more label slots, then it's required
                stageLabelsPool[labelIndex].gameObject.SetActive(false);
            }
        }

        //Add required technologies
        int childCount = requiredTechnologiesContainer.childCount;

        // create technology labels (if number is not enough)
        if (reqTechLabelsPool == null)
        {
            reqTechLabelsPool = new List<RectTransform>();
        }
        // Technology labels grow the same way as stage labels, up to the number of entries in
        // vehicleTypes.
        if (reqTechLabelsPool.Count < vehicleTypes.Count)
        {
            int count = vehicleTypes.Count - reqTechLabelsPool.Count;
            for (int i = 0; i < count; i++)
            {
                RectTransform reqTechLabel = Instantiate<RectTransform>(technologyItem);
                    reqTechLabel.SetParent(requiredTechnologiesContainer);
                    reqTechLabel.GetComponent<RectTransform>().localScale = Vector3.one;

                reqTechLabelsPool.Add(reqTechLabel);
            }
        }

        // setup technology labels
        bool isProjectAvailable = true; //it's available unless user doesn't have some needed vehicle levels
        // Every technology label is hidden first. Then only as many as there are entries are shown
        // again, in dictionary order.
        for (int index2 = 0; index2 < reqTechLabelsPool.Count; index2++)
        {
            reqTechLabelsPool[index2].gameObject.SetActive(false);
        }

        int vehicleIndex = 0;
        foreach (KeyValuePair<VehicleType, VehicleObject.VehicleLevel> entry in vehicleTypes)
        {
            reqTechLabelsPool[vehicleIndex].gameObject.SetActive(true);
            UIRequiredTechnology item = reqTechLabelsPool[vehicleIndex].GetComponent<UIRequiredTechnology>();
            item.vehicleType = entry.Key;
            item.vehicleLevel = (int)entry.Value;
            item.transform.localPosition = Vector3.zero;

            item.Build();

            // A single requirement the player does not possess marks the project as unavailable.
            if (!item.possess)
            {
                isProjectAvailable = false;
            }
            vehicleIndex++;
        }

        //Check if model viewer camera exists. If not - create it
        if (modelViewer.cameraTransform == null)
        {
            Transform viewerCamera = Instantiate(modelViewerCamera, Vector3.zero, Quaternion.identity) as Transform;
            modelViewer.cameraTransform = viewerCamera;
        }

        //Destroy last model if has any
        if (lastDisplayedModel != null)
        {
            Destroy(lastDisplayedModel);
            lastDisplayedModel = null;
        }
        //Create new model viewer
        GameObject go = buildingProject.GetModel();
        if (go)
        {
            // The model is placed 100 units below the main camera's position, away from the play
            // area.
            Vector3 targetPosition = GameController.getInstance().cameraController.transform.position - Vector3.up * 100;
            lastDisplayedModel = Instantiate(go, targetPosition, Quaternion.Euler(go.transform.rotation.x, -180, go.transform.rotation.z));
            // The viewer orbits around the child marked with ModelViewerCameraPosition. A model
            // without that component would fail here.
            modelViewer.model = lastDisplayedModel.GetComponentInChildren<ModelViewerCameraPosition>().GetComponent<Transform>();
            // The orbit settings are cloned so the viewer can change them without altering the
            // project's own settings.
            modelViewer.orbitSettings = (CameraOrbitSettings) buildingProject.orbitSettings.Clone();
            // The layer is set on every descendant, inactive ones included, so the viewer camera
            // can render just this model.
            SetLayer(lastDisplayedModel, LayerMask.NameToLayer("ModelViewer"));
        }

        projectName.text = buildingProject.missionName;
        projectShortDescription.text = buildingProject.shortDescription;
        projectPredictedValueIcon.text = price.ToString();

        //Remove previous product items
        UIProjectProductItem[] items = requiredProductsContainer.GetComponentsInChildren<UIProjectProductItem>();
        foreach (UIProjectProductItem item in items)
        {
            Destroy(item.gameObject);
        }

        //Add required products
        ConstructionPhase[] phases = currentBuildingProject.phases;
        int totalCoinsPrice = 0;
        int totalGemsPrice = 0;
        string amount = string.Empty;
        string producer = string.Empty;
        string productName = string.Empty;

        int totalPopulationPrice = 0;

        //Select the products tab
        UIAvailableProjectsTab[] a = GetComponentsInChildren<UIAvailableProjectsTab>();

        // Every tab is deselected first and then only the PRODUCT tab is selected, so the product
        // list is always the one showing.
        foreach (UIAvailableProjectsTab b in a)
        {
            b.ValueChanged(false);
            if (b.type == UIAvailableProjectsTab.AvailableProjectsTabType.PRODUCT)
            {
                b.ValueChanged(true);
            }
        }

        //Instantiate new delivery items
        for (int j = 0; j < currentBuildingProject.deliveryProducts.Count; j++)
        {
            Product product = currentBuildingProject.deliveryProducts[j].prod;

            RectTransform requiredProduct = Instantiate<RectTransform>(productItem);
            requiredProduct.SetParent(requiredProductsContainer);
            requiredProduct.localScale = Vector3.one;
            requiredProduct.localPosition = Vector3.zero;

            UIProjectProductItem productItem1 = requiredProduct.GetComponent<UIProjectProductItem>();
            productItem1.productName.text = product.productName;
            productItem1.icon.sprite = SpritesAtlas.GetInstance().GetSprite(product.iconAtlasName, product.iconName);
            productItem1.price.text = product.coinPrice.ToString();
            // The amount and unit are joined with no space, e.g. 20 and "kg" become "20kg".
            productItem1.amount.text = currentBuildingProject.deliveryProducts[j].amount + product.unit;
        }
    }

    void SetLayer(GameObject go, int layerNumber)
    {
        // Passing true includes inactive children, so objects enabled later also render on this
        // layer.
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = layerNumber;
        }
    }

    IEnumerator DelayRefresh()
    {
        // This coroutine only waits half a second and does nothing afterwards.
        yield return new WaitForSeconds(0.5f);
    }

    public void SellLot()
    {
        bool owned = false;
        PlotData data = null;
        // Finds the profile entry for this plot by matching plot objects. If several match, the
        // last one wins. If none match, the plot counts as not owned.
        foreach (PlotData plotData in GameController.getInstance().currentProfile.plots)
        {
            if (plotData.plotObject == plot.plotObj)
            {
                owned = plotData.owned;
                data = plotData;
            }
        }

        // The price is read before the site is cleared, because it depends on ownership.
        int sellPrice = plot.GetPrice(owned);

        // Coins are paid and ownership reset only when clearing succeeds. The panel navigates back
        // either way.
        if (plot.ClearPlotSite())
        {
            MGPaymentSystem.GetInstance().AddCoins(sellPrice, ref GameController.getInstance().currentProfile.profileData.coins);
            if (data != null)
                data.owned = false;

            plot.owned = false;
            plot.project = null;
        }

        ScreenManager.GetInstance().Back();
    }

    /// <summary>
    /// Left empty because this panel fills itself through BuildPanel, which OnEnable calls.
    /// </summary>
    public override void Build()
    { }
}
