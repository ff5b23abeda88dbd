/*
 * Shows a summary panel when EventsManager raises OnProjectFinished for a Plot or SpecialBuilding.
 * It fills the summary with the icon, name and description, counts up the profit and EXP totals,
 * builds profit and stats rows from the site's BuildingStats, and spawns the project's model for
 * the model viewer. Buttons wired in OnEnable move between the summary content, a details view, an
 * orbit camera view of the real building, and the game. ProjectFinished clears plot and plot2 and
 * sets at most one, and the later buttons read whichever is non-null. BackToGame, ViewBuilding and
 * BackFromView use camScript, which only ProjectFinished assigns.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UINotifications : MonoBehaviour
{
    [Header("Data")]
    public SpecialBuilding plot2;
    /// <summary>
    /// Set only when the finished site's runtime type is exactly Plot.
    /// </summary>
    public Plot plot;

    public float timeToView;
    /// <summary>
    /// Delay in seconds that HideCoroutine waits before hiding content.
    /// </summary>
    public float notificationDisplayTime = 10f;
    /// <summary>
    /// Length in seconds of both LeanTween count-ups started in ProjectFinished.
    /// </summary>
    public float timeToTweenPriceAndExp = 3f;

    [Header("Fields")]
    public GameObject content;
    public GameObject details;

    public Image projectIcon;
    public Text projectName;
    public Text projectDescription;
    public Button detailsButton;
    public Button sellButton;
    public Button contiuneButton;
    public Button contiuneButtonX;
    public Button viewButton;
    public Button detailsBack;
    public Text sellPrice;
    MgEventPlot nofitifactionsInstance;

    public RectTransform emptyProfitList;
    public RectTransform profitItemPrefab;
    public RectTransform profitContainer;
    public RectTransform emptyStatsList;
    public RectTransform statsItemPrefab;
    public RectTransform statsContainer;
    public UIText profitBox;
    public UIText expBox;
    public UIText profitBoxDetails;
    public UIText expBoxDetails;

    public UIText projectNameDetails;
    public Image projectIconDetails;
    /// <summary>
    /// Scratch values from the last ProjectFinished. ProjectFinished sets expTmp to the sum of exp
    /// over every MonoTask found under the project's prefab.
    /// </summary>
    ConstructionPhase[] phasesTmp;
    float profitTmp;
    float expTmp;
    MonoTask[] phasesTmpFromPrefab;

    public UIModelViewer modelViewer;
    public Transform modelViewerCamera;

    /// <summary>
    /// The model instance spawned for the viewer. It is destroyed before a new one is spawned and
    /// again in BackToGame, so at most one exists at a time.
    /// </summary>
    private GameObject lastDisplayedModel;

    private GameObject cam;

    private Transform tempTransCam;
    private Transform tempTransCamPosition;
    /// <summary>
    /// The game camera controller, taken from GameController in ProjectFinished. It stays null
    /// until a project finishes.
    /// </summary>
    private EVP.VehicleCameraController camScript;

    private Transform camPos;
    /// <summary>
    /// Canvas objects hidden while ViewBuilding orbits the building and shown again by
    /// BackFromView. Null entries are skipped both ways.
    /// </summary>
    public GameObject[] canvasChildToHide;

    public Button backFromViewButton;

    public GameObject backFromViewContainers;

    /// <summary>
    /// True from ViewBuilding until the next BackFromView. BackFromView does nothing unless it is
    /// set, so a second press cannot restore the camera twice.
    /// </summary>
    public bool backAvailable;

    public GameObject tmpTarget;
    public GameObject pref;
    public Image expFillSlider;
    public Text expText;
    public Text coinsValue;

    /// <summary>
    /// Orbit distance and max distance saved by ViewBuilding and put back by BackFromView. The
    /// values of 10 apply only if nothing has been saved yet.
    /// </summary>
    float prevDist = 10f, prevMaxDist = 10f;
    /// <summary>
    /// Subscribes to the finish, construction and coin events and wires each button.
    /// RemoveAllListeners runs first so repeated enables do not stack duplicate handlers. The sell
    /// button is hidden, and content stays hidden until a project finishes.
    /// </summary>
    void OnEnable()
    {
        EventsManager.OnProjectFinished += ProjectFinished;

        detailsButton.onClick.RemoveAllListeners();
        detailsButton.onClick.AddListener(() =>
        { ShowDetails(); });

        sellButton.gameObject.SetActive(false);

        contiuneButton.onClick.RemoveAllListeners();
        contiuneButton.onClick.AddListener(() =>
        { BackToGame(); });

        contiuneButtonX.onClick.RemoveAllListeners();
        contiuneButtonX.onClick.AddListener(() =>
        { BackToGame(); });

        detailsBack.onClick.RemoveAllListeners();
        detailsBack.onClick.AddListener(() =>
        { BackToContent(); });

        viewButton.onClick.RemoveAllListeners();
        viewButton.onClick.AddListener(() =>
        { ViewBuilding(); });

        backFromViewButton.onClick.RemoveAllListeners();
        backFromViewButton.onClick.AddListener(() =>
        { BackFromView(); });


        EventsManager.OnConstructionFinish += HandleBuildingPhaseEvent;
        MGPaymentSystem.OnCoinChange += CoinUpdate;

        content.SetActive(false);
    }

    /// <summary>
    /// Removes the handlers added in OnEnable. Then it destroys the viewer camera instance and the
    /// parent of the viewer's model if they still exist, and asks Unity to unload assets nothing
    /// references.
    /// </summary>
    void OnDisable()
    {
        EventsManager.OnProjectFinished -= ProjectFinished;
        
        if (modelViewer.model != null && modelViewer.model.parent.gameObject)
        {
            Object.Destroy(modelViewer.model.parent.gameObject);
        }
        if (modelViewer.cameraTransform != null && modelViewer.cameraTransform.gameObject)
        {
            Object.Destroy(modelViewer.cameraTransform.gameObject);
        }
        EventsManager.OnConstructionFinish -= HandleBuildingPhaseEvent;
        MGPaymentSystem.OnCoinChange -= CoinUpdate;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Fills the whole panel for the finished site. totalProfit is the sum of the stats.tasksIncome
    /// values. For example, incomes of 120 and 80 give 200, which profitBoxDetails shows at once
    /// and profitBox counts up to from 0.
    /// </summary>
    void ProjectFinished(OnMapArea eventPlot)
    {
       float totalProfit = 0;
        // Both fields are cleared first so FillInStats and ViewBuilding see only the current site.
        plot = null;
        plot2 = null;

        // The Plot check is an exact type comparison, so a subclass of Plot takes neither branch;
        // a multi-part contract takes the SpecialBuilding one. The panel is still shown by the
        // steps after the branches.
        if (eventPlot.GetType() == typeof(Plot))
        {
            plot = (Plot)eventPlot;

            if (plot != null)
            {
                projectIcon.sprite = Resources.Load<Sprite>("BuildingProjectIcons/" + plot.project.smallIcon);
                projectName.text = plot.project.projectName;
                projectDescription.text = plot.project.shortDescription;
                phasesTmp = plot.project.phases;
                // EXP comes from the MonoTask components on the plot's prefab, not from the
                // project's phases array.
                phasesTmpFromPrefab = plot.prefab.GetComponentsInChildren<MonoTask>();
                expTmp = 0;

                foreach (MonoTask newphase in phasesTmpFromPrefab)
                {
                    expTmp += newphase.exp;
                }

                int taskIncomeCount = eventPlot.stats.tasksIncome.Count;

                // The empty-list placeholder shows only when no task earned income.
                if (taskIncomeCount == 0)
                {
                    emptyProfitList.gameObject.SetActive(true);
                }
                else
                {
                    emptyProfitList.gameObject.SetActive(false);
                }

                foreach (string taskName in eventPlot.stats.tasksIncome.Keys)
                {
                    // One row per income entry is appended under profitContainer. BackToGame
                    // removes the rows through ClearProfitItem.
                    RectTransform item = (RectTransform)Instantiate(profitItemPrefab);
                    item.SetParent(profitContainer);
                    item.localScale = Vector3.one;
                    item.localPosition = Vector3.zero;
                    UIProfitItem itemData = item.GetComponent<UIProfitItem>();
                    itemData.label.text = taskName;
                    itemData.value.text = eventPlot.stats.tasksIncome[taskName].ToString();
                    totalProfit += eventPlot.stats.tasksIncome[taskName];
                }

                // Both tweens are attached to expBox's GameObject. This one writes profitBox and
                // floors each value, so 199.7 shows as 199.
                LeanTween.value(expBox.gameObject, 0, totalProfit, timeToTweenPriceAndExp).setOnUpdate((float val) =>
                {
                    profitBox.text = Mathf.FloorToInt(val).ToString();
                });

                LeanTween.value(expBox.gameObject, 0, expTmp, timeToTweenPriceAndExp).setOnUpdate((float val) =>
                {
                    expBox.text = Mathf.FloorToInt(val).ToString() + " EXP";
                });

                FillInStats(plot.stats);
                profitBoxDetails.text = totalProfit.ToString();
                expBoxDetails.text = expTmp.ToString() + " EXP";

                // A fixed label suffix is added to the project name for the details header.
                projectNameDetails.text = plot.project.projectName+ "：任务详情";
                projectIconDetails.sprite = SpritesAtlas.GetInstance().GetSprite(plot.project.iconAtlasName, plot.project.iconName);
                // Forces the game camera into SmoothFollow and records its current target and
                // fixed position.
                camScript = GameController.getInstance().cameraController;
                camScript.mode = EVP.VehicleCameraController.Mode.SmoothFollow;
                tempTransCam = camScript.target;
                tempTransCamPosition = camScript.targetFixedPosition;
                // The sell price comes from the plot's price for its current owned state.
                sellPrice.text = plot.GetPrice(plot.owned).ToString();


                // The viewer camera is instantiated once and reused by later notifications.
                if (modelViewer.cameraTransform == null)
                {
                    Transform camera = Instantiate(modelViewerCamera, Vector3.zero, Quaternion.identity) as Transform;
                    modelViewer.cameraTransform = camera;
                }
                if (lastDisplayedModel != null)
                {
                    Destroy(lastDisplayedModel);
                    lastDisplayedModel = null;
                }
                GameObject model = plot.project.GetModel();
                if (model)
                {
                    // The model is placed 100 units below the game camera's position. It is then
                    // moved to the ModelViewer layer along with every child.
                    Vector3 placeInSceneToken = GameController.getInstance().cameraController.transform.position - Vector3.up * 100;
                    lastDisplayedModel = (GameObject)Instantiate(model, placeInSceneToken, Quaternion.Euler(model.transform.rotation.x, -180f, model.transform.rotation.z));
                    // The model needs a ModelViewerCameraPosition somewhere beneath it, and that
                    // transform becomes the viewer's target. Without one, this line throws a
                    // NullReferenceException.
                    modelViewer.model = lastDisplayedModel.GetComponentInChildren<ModelViewerCameraPosition>().GetComponent<Transform>();
                    modelViewer.cameraTransform.rotation = modelViewer.model.GetComponent<Transform>().rotation;
                    // The clone, not the project's own settings object, receives the
                    // end-of-mission distance on the next line.
                    modelViewer.orbitSettings = (CameraOrbitSettings)plot.project.orbitSettings.Clone();
                    modelViewer.orbitSettings.distance = plot.project.endMissionModelDistans;
                    SetLayer(lastDisplayedModel, LayerMask.NameToLayer("ModelViewer"));
                }
                Resources.UnloadUnusedAssets();
            }
        }
        else if (eventPlot is SpecialBuilding)
        {
            // Mirrors the Plot branch, with two differences: EXP comes from project.GetPrefab(),
            // and sellPrice is not updated.
            plot2 = (SpecialBuilding)eventPlot;

            if (plot2 != null)
            {
                projectIcon.sprite = Resources.Load<Sprite>("BuildingProjectIcons/" + plot2.project.smallIcon);
                projectName.text = plot2.project.projectName;
                projectDescription.text = plot2.project.shortDescription;
                phasesTmp = plot2.project.phases;
                phasesTmpFromPrefab = plot2.project.GetPrefab().GetComponentsInChildren<MonoTask>();
                expTmp = 0;

                foreach (MonoTask newphase in phasesTmpFromPrefab)
                {
                    expTmp += newphase.exp;
                }

                int taskIncomeCount = eventPlot.stats.tasksIncome.Count;

                if (taskIncomeCount == 0)
                {
                    emptyProfitList.gameObject.SetActive(true);
                }
                else
                {
                    emptyProfitList.gameObject.SetActive(false);
                }

                foreach (string taskName in eventPlot.stats.tasksIncome.Keys)
                {
                    RectTransform item = (RectTransform)Instantiate(profitItemPrefab);
                    item.SetParent(profitContainer);
                    item.localScale = Vector3.one;
                    item.localPosition = Vector3.zero;
                    UIProfitItem itemData = item.GetComponent<UIProfitItem>();
                    itemData.label.text = taskName;
                    itemData.value.text = eventPlot.stats.tasksIncome[taskName].ToString();
                    totalProfit += eventPlot.stats.tasksIncome[taskName];
                }

                LeanTween.value(expBox.gameObject, 0, totalProfit, timeToTweenPriceAndExp).setOnUpdate((float val) =>
               {
                   profitBox.text = Mathf.FloorToInt(val).ToString();
               });

                LeanTween.value(expBox.gameObject, 0, expTmp, timeToTweenPriceAndExp).setOnUpdate((float val) =>
                {
                    expBox.text = Mathf.FloorToInt(val).ToString() + " EXP";
                });

                FillInStats(plot2.stats);
                profitBoxDetails.text = totalProfit.ToString();
                expBoxDetails.text = expTmp.ToString() + " EXP";

                projectNameDetails.text = plot2.project.projectName+ "：任务详情";

                projectIconDetails.sprite = SpritesAtlas.GetInstance().GetSprite(plot2.project.iconAtlasName, plot2.project.iconName);
                camScript = GameController.getInstance().cameraController;
                camScript.mode = EVP.VehicleCameraController.Mode.SmoothFollow;
                tempTransCam = camScript.target;
                tempTransCamPosition = camScript.targetFixedPosition;
                if (modelViewer.cameraTransform == null)
                {
                    Transform camera = Instantiate(modelViewerCamera, Vector3.zero, Quaternion.identity) as Transform;
                    modelViewer.cameraTransform = camera;
                }
                if (lastDisplayedModel != null)
                {
                    Destroy(lastDisplayedModel);
                    lastDisplayedModel = null;
                }
                GameObject model = plot2.project.GetModel();
                if (model)
                {
                    Vector3 placeInSceneToken = GameController.getInstance().cameraController.transform.position - Vector3.up * 100;
                    lastDisplayedModel = (GameObject)Instantiate(model, placeInSceneToken, Quaternion.Euler(model.transform.rotation.x, -180f, model.transform.rotation.z));
                    modelViewer.model = lastDisplayedModel.GetComponentInChildren<ModelViewerCameraPosition>().GetComponent<Transform>();
                    modelViewer.cameraTransform.rotation = modelViewer.model.GetComponent<Transform>().rotation;
                    modelViewer.orbitSettings = (CameraOrbitSettings)plot2.project.orbitSettings.Clone();
                    modelViewer.orbitSettings.distance = plot2.project.endMissionModelDistans;
                    SetLayer(lastDisplayedModel, LayerMask.NameToLayer("ModelViewer"));
                }
                Resources.UnloadUnusedAssets();
            }
        }
        // Runs whichever branch was taken, including neither. It refreshes the button visuals and
        // shows content. It then moves the panel to the second-to-last sibling; with 5 siblings
        // that is index 3, so only one sibling draws over it.
        sellButton.GetComponent<UIBuyButton>().Build();
        detailsButton.GetComponent<UIBuyButton>().Build();
        content.SetActive(true);
        gameObject.GetComponent<RectTransform>().SetSiblingIndex(transform.parent.childCount - 2);
        CoinUpdate();
        // The arguments are ignored by the handler. The call only refreshes the level bar and
        // label.
        HandleBuildingPhaseEvent(0, false, null);
    }

    IEnumerator HideCoroutine()
    {
        yield return new WaitForSeconds(notificationDisplayTime);
        HideContent();
    }

    void HideContent()
    {
        content.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the stats list. It first removes old rows, then adds fixed rows for dirt dug,
    /// cement, time and dirt rolled. Next come a header and one row per delivered product, then a
    /// header and one row per moneySpent entry.
    /// </summary>
    void FillInStats(BuildingStats stats)
    {
   
        int statsItemChildCount = statsContainer.childCount;

        // The loop stops at index 1, so the first child of statsContainer is kept. With 4
        // children, indices 3, 2 and 1 are destroyed.
        for (int i = statsItemChildCount - 1; i > 0; i--)
        {
            if (statsContainer.GetChild(i) != null)
                Destroy(statsContainer.GetChild(i).gameObject);
        }


        // With null stats, the list stays cleared and no rows are added.
        if (stats == null)
        {
            return;
        }

        RectTransform dirtDug = (RectTransform)Instantiate(statsItemPrefab);
        dirtDug.SetParent(statsContainer);
        dirtDug.localScale = Vector3.one;
        dirtDug.localPosition = Vector3.zero;
        UIStatsItem dirtDugItemData = dirtDug.GetComponent<UIStatsItem>();
        dirtDugItemData.label.text = "挖掘泥土：";
        // The value is divided by 1000 and formatted with "F", the culture's default fixed-point
        // decimals. In the invariant culture, 2500 becomes 2.50 t.
        dirtDugItemData.value.text = ((stats.dirtDug / 1000f)).ToString("F") + " t";


        RectTransform cementUsed = (RectTransform)Instantiate(statsItemPrefab);
        cementUsed.SetParent(statsContainer);
        cementUsed.localScale = Vector3.one;
        cementUsed.localPosition = Vector3.zero;
        UIStatsItem cementUsedItemData = cementUsed.GetComponent<UIStatsItem>();
        cementUsedItemData.label.text = "消耗水泥：";
        cementUsedItemData.value.text = stats.cementUsed.ToString("F") + " l";

        RectTransform timeSpent = (RectTransform)Instantiate(statsItemPrefab);
        timeSpent.SetParent(statsContainer);
        timeSpent.localScale = Vector3.one;
        timeSpent.localPosition = Vector3.zero;
        UIStatsItem timeSpentItemData = timeSpent.GetComponent<UIStatsItem>();
        timeSpentItemData.label.text = "耗时：";
        // Seconds are shown as hh:mm:ss through FormatTime.
        timeSpentItemData.value.text = FormatTime(stats.timeSpent);

        RectTransform dirtRolled = (RectTransform)Instantiate(statsItemPrefab);
        dirtRolled.SetParent(statsContainer);
        dirtRolled.localScale = Vector3.one;
        dirtRolled.localPosition = Vector3.zero;
        UIStatsItem dirtRolledItemData = dirtRolled.GetComponent<UIStatsItem>();
        dirtRolledItemData.label.text = "铲土：";
        dirtRolledItemData.value.text = ((stats.dirtRolled / 1000f)).ToString("F") + " t";




        RectTransform productsDeliveredInfo = (RectTransform)Instantiate(statsItemPrefab);
        productsDeliveredInfo.SetParent(statsContainer);
        productsDeliveredInfo.localScale = Vector3.one;
        productsDeliveredInfo.localPosition = Vector3.zero;
        UIStatsItem productsDeliveredInfoData = productsDeliveredInfo.GetComponent<UIStatsItem>();
        productsDeliveredInfoData.label.text = "产品交付:";
        // Header rows have an empty value, and their item rows follow beneath them.
        productsDeliveredInfoData.value.text = string.Empty;


        foreach (KeyValuePair<string, int> item in stats.productsDelivered)
        {
            RectTransform productDelivered = (RectTransform)Instantiate(statsItemPrefab);
            productDelivered.SetParent(statsContainer);
            productDelivered.localScale = Vector3.one;
            productDelivered.localPosition = Vector3.zero;
            UIStatsItem productDeliveredData = productDelivered.GetComponent<UIStatsItem>();
            productDeliveredData.label.text = item.Key;
            productDeliveredData.value.text = item.Value.ToString();
        }

        RectTransform moneyInfo = (RectTransform)Instantiate(statsItemPrefab);
        moneyInfo.SetParent(statsContainer);
        moneyInfo.localScale = Vector3.one;
        moneyInfo.localPosition = Vector3.zero;
        UIStatsItem moneyInfoData = moneyInfo.GetComponent<UIStatsItem>();
        moneyInfoData.label.text = "消耗资金：";
        moneyInfoData.value.text = string.Empty;

        // moneySpent is read from whichever site field is set, not from the stats argument. When
        // plot2 is null, this path needs plot to be set.
        if (plot2 != null)
        {
            foreach (KeyValuePair<string, int> item in plot2.stats.moneySpent)
            {
 

                RectTransform money = (RectTransform)Instantiate(statsItemPrefab);
                money.SetParent(statsContainer);
                money.localScale = Vector3.one;
                money.localPosition = Vector3.zero;
                UIStatsItem moneyData = money.GetComponent<UIStatsItem>();
                moneyData.label.text = item.Key;
                moneyData.value.text = item.Value.ToString() + " $";
            }
        }
        else
        {
            foreach (KeyValuePair<string, int> item in plot.stats.moneySpent)
            {
      

                RectTransform money = (RectTransform)Instantiate(statsItemPrefab);
                money.SetParent(statsContainer);
                money.localScale = Vector3.one;
                money.localPosition = Vector3.zero;
                UIStatsItem moneyData = money.GetComponent<UIStatsItem>();
                moneyData.label.text = item.Key;
                moneyData.value.text = item.Value.ToString() + " $";
            }
        }
    }

    /// <summary>
    /// Splits seconds into hours, minutes and seconds, so 3725 gives 01:02:05. Hours do not wrap,
    /// so 90000 gives 25:00:00.
    /// </summary>
    string FormatTime(int time)
    {
        return NiceTimeUnitFormat(time / 3600) + ":" + NiceTimeUnitFormat((time / 60) % 60) + ":" + NiceTimeUnitFormat(time % 60);
    }

    /// <summary>
    /// Values from 0 to 9 get a leading zero, so 7 gives 07 while 12 stays 12.
    /// </summary>
    string NiceTimeUnitFormat(int time)
    {
        if (time >= 10)
        {
            return time.ToString();
        }
        else
        {
            return "0" + time.ToString();
        }
    }

    /// <summary>
    /// Swaps content for the details view and resets the details button's Background scale to 1.
    /// </summary>
    void ShowDetails()
    {
        details.SetActive(true);
        detailsButton.gameObject.transform.FindChild("Background").GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        HideContent();
    }

    void SellPlot()
    {

        bool localOwned = false;
        
         PlotData localPlotData=null;   

        foreach (PlotData plotdata in GameController.getInstance().currentProfile.plots)
        {
            if (plotdata.plotObject == plot.plotObj)
            {
                localOwned = plotdata.owned;
                localPlotData = plotdata;
               
            }
        }

        int price = plot.GetPrice(plot.owned);
        if (plot.ClearPlotSite())
        {
           

            MGPaymentSystem.GetInstance().AddCoins(price, ref GameController.getInstance().currentProfile.profileData.coins);

            if (localPlotData != null)
            {
                localPlotData.owned = false;
            }

             plot.owned = false;
        }
        HideContent();
    }

    /// <summary>
    /// Closes the notification. It restores SmoothFollow, destroys the viewer model, hides content,
    /// and clears both lists so the next notification starts empty.
    /// </summary>
    void BackToGame()
    {
        camScript.mode = EVP.VehicleCameraController.Mode.SmoothFollow;
        contiuneButton.gameObject.transform.FindChild("Background").GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        if (lastDisplayedModel != null)
        {
            Destroy(lastDisplayedModel);
            lastDisplayedModel = null;
        }
        modelViewer.model = null;
        HideContent();
        ClearProfitItem();
        ClearStatItem();
    }

    /// <summary>
    /// Returns from details to the summary content.
    /// </summary>
    void BackToContent()
    {
        content.SetActive(true);
        details.SetActive(false);
    }

    /// <summary>
    /// Undoes ViewBuilding: it shows content and the hidden canvas objects, restores the saved
    /// orbit distances, and points the camera back at the current vehicle.
    /// </summary>
    void BackFromView()
    {
        if (backAvailable)
        {
            backAvailable = false;
            content.SetActive(true);
            backFromViewContainers.SetActive(false);
            for (int i = 0; i < canvasChildToHide.Length; i++)
            {
                if (canvasChildToHide[i] != null)
                {
                    canvasChildToHide[i].SetActive(true);
                }
            }
            camScript.mode = EVP.VehicleCameraController.Mode.SmoothFollow;
            camScript.orbitSettings.distance = prevDist;
            camScript.orbitSettings.maxDistance = prevMaxDist;

            camScript.ChangeTarget(GameController.getInstance().currentVehicle.transform);
        }
    }

    /// <summary>
    /// Saves the current orbit distances before overwriting them with the project's. It then
    /// switches the camera to MouseOrbit around the site's view transform and hides other UI until
    /// BackFromView.
    /// </summary>
    void ViewBuilding()
    {
        camScript.OnChange();
        prevDist = camScript.orbitSettings.distance;
        prevMaxDist = camScript.orbitSettings.maxDistance;
        camScript.mode = EVP.VehicleCameraController.Mode.MouseOrbit;
        backAvailable = true;
        camScript.mIsOrbitInitialized = true;
        for (int i = 0; i < canvasChildToHide.Length; i++)
        {
            if (canvasChildToHide[i] != null)
            {
                canvasChildToHide[i].SetActive(false);
            }
        }
        backFromViewContainers.SetActive(true);
        content.SetActive(false);
        viewButton.gameObject.transform.FindChild("Background").GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
        // plot is checked first. If it is null, plot2 must be set or this branch throws.
        if (plot != null)
        {
            camPos = plot.GetViewTransform();
            camScript.orbitSettings.distance = plot.project.orbitSettings.distance;
            camScript.orbitSettings.maxDistance = plot.project.orbitSettings.maxDistance;
            
            
        }
        else
        {
            camPos = plot2.GetViewTransform();

            camScript.orbitSettings.distance = plot2.project.orbitSettings.distance;
            camScript.orbitSettings.maxDistance = plot2.project.orbitSettings.maxDistance;

        }
        camScript.ChangeTarget(camPos);
    }


    /// <summary>
    /// The true argument includes inactive children, so hidden parts of the model also move to the
    /// layer.
    /// </summary>
    void SetLayer(GameObject go, int layerNumber)
    {
        foreach (Transform tr in go.GetComponentsInChildren<Transform>(true))
        {
            tr.gameObject.layer = layerNumber;
        }
    }

    /// <summary>
    /// Finds rows by their UIProfitItem component. Inactive rows are not included, because
    /// GetComponentsInChildren is called without true.
    /// </summary>
    public void ClearProfitItem()
    {
        UIProfitItem[] childs = profitContainer.GetComponentsInChildren<UIProfitItem>();

        foreach (UIProfitItem child in childs)
        {
            Destroy(child.transform.gameObject);
        }


    }

    /// <summary>
    /// Finds rows by their UIStatsItem component, which also removes the first child that
    /// FillInStats keeps if that child has one. Inactive rows are not included.
    /// </summary>
    public void ClearStatItem()
    {
        UIStatsItem[] childs = statsContainer.GetComponentsInChildren<UIStatsItem>();

        foreach (UIStatsItem child in childs)
        {
            Destroy(child.transform.gameObject);
        }




    }

    public void ViewRotation()
    {
        
    }

    /// <summary>
    /// Runs on every MGPaymentSystem.OnCoinChange and after each project finishes.
    /// </summary>
    void CoinUpdate()
    {
        coinsValue.text = GameController.getInstance().currentProfile.profileData.coins.ToString();
    }

    /// <summary>
    /// The parameters are unused. The bar fill and level label are read from the current profile.
    /// </summary>
    void HandleBuildingPhaseEvent(int val, bool val2, ConstructionTask task)
    {
        expFillSlider.fillAmount = GameController.getInstance().currentProfile.GetLevelFill();
        expText.text = GameController.getInstance().currentProfile.playerLevel.ToString() + " lvl";
    }
}
