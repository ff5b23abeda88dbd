/*
 * Builds the map panel by turning world X/Z positions into 2048-unit map coordinates measured from
 * a centre point. Map-area markers come from a pool that grows but is never destroyed. Vehicle and
 * store entries and their markers are rebuilt on each BuildPanel. The panel tracks one plot by
 * moving tracking and destination signs onto it and centring the view through ScrollRectZoom.
 * isOpen, set by SetOpen, Middle and SetClose, decides whether UpdatePlayerPos pans the map toward
 * the player arrow or resets its rotation. ShowItems then reveals one category of markers at a
 * time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIMapOld : UIPanel
{
    [SerializeField]
    [Header("Data")]
    private RectTransform plotPrefab;
    [SerializeField]
    private RectTransform trackableProjectPrefab;
    public RectTransform mapItemPrefab;
    public Transform mapIconPrefab;

    [SerializeField]
    private RectTransform playerArrow;

    //parents
    [SerializeField]
    private Transform plotsParent;

    [SerializeField]
    private Transform trackableProjectsParent;

    public RectTransform vehiclesParent;

    public RectTransform otherParent;

    //fields
    [SerializeField]
    [Header("Fields")]
    private Vector3 mapWorldPiviot = new Vector3(-9, 0, -10);
    /// <summary>
    /// World extent on X and Z that is stretched over 2048 map units; the Y value is not read by
    /// the mapping.
    /// </summary>
    [SerializeField]
    private Vector3 mapWorldSize = new Vector3(5000f, 0f, 5000f);
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private Transform minimapNorth;
    [SerializeField]
    private Transform trackingSign;
    [SerializeField]
    private RectTransform destinationSign;
    /// <summary>
    /// Fraction of the arrow's offset that the closed map closes per second when panning toward the
    /// player.
    /// </summary>
    public float targetingSpeed = 1;
    public float mapRotatingSpeed = 1;
    [SerializeField]
    private Transform minimapTarget;
    public float minimapScaleFactor = 2;

    //data
    private Transform playerPos;
    /// <summary>
    /// Trackable project entries; CreateProject adds them, and BuildPanel hides them and empties
    /// the list.
    /// </summary>
    private List<UIMapTrackableProject> plotsList = new List<UIMapTrackableProject>();
    private List<UIMapItem> vehiclesList = new List<UIMapItem>();
    private List<UIMapItem> otherList = new List<UIMapItem>();
    private List<Plot> plots = new List<Plot>();
    private List<QuestArea> questAreas = new List<QuestArea>();
    /// <summary>
    /// Found once and cached, so Place objects created later are not picked up while the array is
    /// set.
    /// </summary>
    private Place[] other;
    /// <summary>
    /// Plot markers reused across builds; the pool only grows and is matched to map areas by index.
    /// </summary>
    private List<RectTransform> plotRectTranPool = null;
    private List<OnMapArea> areas = new List<OnMapArea>();
    /// <summary>
    /// Time of the most recent Middle toggle.
    /// </summary>
    private float lastStateChange = -1;
    /// <summary>
    /// World point that maps to the map origin: the CenterOfTheMap object if found, otherwise the
    /// GameController's position.
    /// </summary>
    private Vector3 worldCenterOffset;
    private GameObject com;
    /// <summary>
    /// When false, UpdatePlayerPos pans the map toward the player arrow; when true, it resets the
    /// content's rotation.
    /// </summary>
    private bool isOpen = false;
    private Plot currentTrackingPlot;

    #region implementation

    private void Awake()
    {
        var plotParentCount = plotsParent.childCount;

        com = GameObject.Find("CenterOfTheMap");

        if (com != null)
        {
            worldCenterOffset = com.transform.position;
        }
        else
        {
            worldCenterOffset = GameController.getInstance().transform.position;
        }
        // Clears any children already under plotsParent so that plot markers come only from
        // BuildPanel.
        for (int i = plotParentCount - 1; i >= 0; i--)
        {
            Destroy(plotsParent.GetChild(i).gameObject);
        }

    }

    private void OnEnable()
    {
        if (other == null)
        {
            other = FindObjectsOfType<Place>();
        }
        if (plotRectTranPool == null)
        {
            plotRectTranPool = new List<RectTransform>();
        }
        // com stays null when no centre object was found earlier, so the lookup is retried on each
        // enable until one exists.
        if (com == null)
        {
            com = GameObject.Find("CenterOfTheMap");
            if (com != null)
            {
                worldCenterOffset = com.transform.position;
            }
            else
            {
                worldCenterOffset = GameController.getInstance().transform.position;
            }
        }
        BuildPanel();
        // Stops scroll inertia and returns the content to its origin after the rebuild.
        scrollRect.velocity = Vector2.zero;
        scrollRect.content.anchoredPosition = Vector2.zero;

    }

    private void OnDisable()
    {
    }

    public void SetOpen()
    {
        ScreenManager.GetInstance().CloseAndOpenPanel(this);
        isOpen = true;
        // SetOpen clamps dragging at the content edges, while Middle switches to Elastic.
        scrollRect.movementType = ScrollRect.MovementType.Clamped;
        scrollRect.GetComponent<ScrollRectZoom>().Recalculate();
    }
    public void Middle()
    {
        lastStateChange = Time.time;
        // Recalculate refits the scale on both branches; zoom input is enabled only in the open
        // state.
        isOpen = !isOpen;
        scrollRect.GetComponent<ScrollRectZoom>().Recalculate();
        if (isOpen)
        {
            scrollRect.GetComponent<ScrollRectZoom>().enabled = true;
            scrollRect.movementType = ScrollRect.MovementType.Elastic;
        }
        else
        {
            scrollRect.GetComponent<ScrollRectZoom>().enabled = false;
        }
    }

    public void SetClose()
    {
        scrollRect.GetComponent<ScrollRectZoom>().Recalculate();
        ScreenManager.GetInstance().CloseAndOpenPanel(this);
        GetComponent<Animator>().SetBool("Open", false);
        isOpen = false;
    }

    public void Recalculate()
    {
        scrollRect.StopMovement();
        scrollRect.GetComponent<ScrollRectZoom>().Recalculate();
    }

    public void Update()
    {
    }

    public void BuildPanel()
    {
        // Scales world offsets onto the 2048-unit map: with the 5000 default each factor is
        // 0.4096, so a point 1000 units east of the centre lands at x 409.6.
        Vector2 positionFactor = new Vector2(2048 / mapWorldSize.x, 2048 / mapWorldSize.z);
        var nn = plotsList.Count;
        // Project entries are hidden, not destroyed, before the list is emptied; vehicle and store
        // entries below are destroyed together with their markers and rebuilt.
        for (int i = nn - 1; i >= 0; i--)
        {
            if (plotsList[i].itemMapObject != null)
            {
                plotsList[i].itemMapObject.gameObject.SetActive(false);
            }
            if (plotsList[i] != null)
            {
                plotsList[i].gameObject.SetActive(false);
            }
        }
        if (plotsList == null)
        {
            plotsList = new List<UIMapTrackableProject>();
        }
        else
        {
            plotsList.Clear();
        }
        nn = vehiclesList.Count;
        for (int i = nn - 1; i >= 0; i--)
        {
            Destroy(vehiclesList[i].itemMapObject.gameObject);
            Destroy(vehiclesList[i].gameObject);
        }
        if (vehiclesList == null)
        {
            vehiclesList = new List<UIMapItem>();
        }
        else
        {
            vehiclesList.Clear();
        }
        nn = otherList.Count;
        for (int i = nn - 1; i >= 0; i--)
        {
            Destroy(otherList[i].itemMapObject.gameObject);
            Destroy(otherList[i].gameObject);
        }
        if (otherList == null)
        {
            otherList = new List<UIMapItem>();
        }
        else
        {
            otherList.Clear();
        }

        areas = GameController.getInstance().onMapAreaList;
        // Grows the pool to the area count; each new marker is bound to the area at its own index
        // (the pool count before adding) and gets a back-reference to this map.
        if (plotRectTranPool.Count < areas.Count)
        {
            var generateCount = areas.Count - plotRectTranPool.Count;
            for (int i = 0; i < generateCount; i++)
            {
                var temp = Instantiate(plotPrefab) as RectTransform;
                temp.SetParent(plotsParent);
                temp.GetComponent<UIMapPlot>().area = areas[plotRectTranPool.Count];
                temp.localScale = Vector3.one;
                temp.localPosition = Vector3.zero;
                temp.GetComponent<UIMapPlot>().map = this;
                plotRectTranPool.Add(temp);
            }
        }
        // Every pooled marker is re-enabled, placed from areas[i] and rebuilt, so the area list
        // must be at least as long as the pool.
        for (int i = 0; i < plotRectTranPool.Count; i++)
        {
            var temp = plotRectTranPool[i];
            temp.gameObject.SetActive(true);
            Vector2 position = Vector2.zero;
            position = new Vector2((areas[i].transform.position.x - worldCenterOffset.x) * positionFactor.x, (areas[i].transform.position.z - worldCenterOffset.z) * positionFactor.y);

            temp.anchoredPosition = position;
            temp.GetComponent<UIMapPlot>().Build();

        }
        // The Vector2 factor widens to a Vector3 with zero Z; only x and y are read.
        UpdatePlayerPos(positionFactor);
        var vl = GameController.getInstance().vehiclesList;
        // Each vehicle gets a named list entry under vehiclesParent and a hidden icon marker under
        // plotsParent, linked through itemMapObject; ShowItems with "vehicles" reveals the
        // markers.
        for (int i = 0; i < vl.Count; i++)
        {
            var temp = Instantiate(mapItemPrefab) as RectTransform;
            temp.SetParent(vehiclesParent);
            temp.GetComponent<RectTransform>().localScale = Vector3.one;
            temp.GetComponent<UIMapItem>().itemName.text = vl[i].vehicleObject.vehicleName;
            vehiclesList.Add(temp.GetComponent<UIMapItem>());
            var temp1 = Instantiate(mapIconPrefab) as RectTransform;
            temp1.SetParent(plotsParent);
            temp1.GetComponent<RectTransform>().localScale = Vector3.one;
            Vector2 position = new Vector2((vl[i].transform.position.x - worldCenterOffset.x) * positionFactor.x, (vl[i].transform.position.z - worldCenterOffset.z) * positionFactor.y);
            temp1.anchoredPosition = position;
            temp1.GetComponent<Image>().sprite = SpritesAtlas.GetInstance().GetSprite(vl[i].vehicleObject.vehicleType.iconAtlasName, vl[i].vehicleObject.vehicleType.iconName);
            temp.GetComponent<UIMapItem>().itemMapObject = temp1;
            temp1.gameObject.SetActive(false);
        }
        if (other == null)
        {
            other = FindObjectsOfType<Place>();
        }
        // Stores follow the vehicle pattern, with one Resources sprite used for both the list icon
        // and the marker.
        for (int i = 0; i < other.Length; i++)
        {
            var temp = Instantiate(mapItemPrefab) as RectTransform;
            temp.SetParent(otherParent);
            temp.GetComponent<RectTransform>().localScale = Vector3.one;
            temp.GetComponent<UIMapItem>().itemName.text = other[i].productsStore.storeName;
            temp.GetComponent<UIMapItem>().itemIcon.sprite = Resources.Load<Sprite>("StoreIcons/" + other[i].productsStore.storeIcon);
            otherList.Add(temp.GetComponent<UIMapItem>());
            var temp1 = Instantiate(mapIconPrefab) as RectTransform;
            temp1.SetParent(plotsParent);
            temp1.GetComponent<RectTransform>().localScale = Vector3.one;
            Vector2 position = new Vector2((other[i].transform.position.x - worldCenterOffset.x) * positionFactor.x, (other[i].transform.position.z - worldCenterOffset.z) * positionFactor.y);
            temp1.anchoredPosition = position;
            temp1.GetComponent<Image>().sprite = Resources.Load<Sprite>("StoreIcons/" + other[i].productsStore.storeIcon);
            temp.GetComponent<UIMapItem>().itemMapObject = temp1;
            temp1.gameObject.SetActive(false);
        }

    }
    /// <summary>
    /// The first entry created while nothing is tracked selects itself before it joins plotsList;
    /// that reaches SelectProject(Plot, bool) only when trackableProjectsParent sits under this
    /// panel.
    /// </summary>
    public UIMapTrackableProject CreateProject(UIMapPlot p)
    {
        var temp = Instantiate(trackableProjectPrefab) as RectTransform;
        temp.SetParent(trackableProjectsParent);
        temp.localPosition = Vector3.zero;
        temp.GetComponent<UIMapTrackableProject>().plot = p;
        temp.GetComponent<UIMapTrackableProject>().Build();
        if (currentTrackingPlot == null)
        {
            temp.GetComponent<UIMapTrackableProject>().SelectProject();
        }
        plotsList.Add(temp.GetComponent<UIMapTrackableProject>());
        return temp.GetComponent<UIMapTrackableProject>();

    }

    /// <summary>
    /// Places the destination sign at the tracked plot's quest target using the same mapping; with
    /// no tracked plot or target, the sign stays where it was.
    /// </summary>
    void RefreshDestinationSignPos(Vector2 posFactor)
    {
        if (currentTrackingPlot != null && currentTrackingPlot.questTarget != null)
        {
            destinationSign.anchoredPosition = new Vector2((currentTrackingPlot.questTarget.position.x - worldCenterOffset.x) * posFactor.x, (currentTrackingPlot.questTarget.position.z - worldCenterOffset.z) * posFactor.y);
        }
    }

    /// <summary>
    /// With b true and a new plot, finds the marker whose area is p and moves the tracking sign
    /// onto it, then centres the view and deselects the previous plot's entries; if no marker
    /// matches, nothing changes. With b false, tracking is cleared and both signs are hidden.
    /// </summary>
    public void SelectProject(Plot p, bool b)
    {
        if (b)
        {
            if (p != currentTrackingPlot)
            {
                var plotCount = plotsParent.childCount;
                for (int i = 0; i < plotCount; i++)
                {
                    UIMapPlot temp = plotsParent.GetChild(i).GetComponent<UIMapPlot>();
                    if (temp != null)
                    {
                        if (temp.area == p)
                        {
                            trackingSign.gameObject.SetActive(true);
                            trackingSign.SetParent(temp.transform);
                            // As first sibling, the sign draws before the marker's other children
                            // and so appears behind them.
                            trackingSign.SetAsFirstSibling();
                            trackingSign.localPosition = Vector3.zero;

                            destinationSign.gameObject.SetActive(true);

                            // LookAt does nothing while the zoom component is disabled, as it is
                            // after Middle closes the map.
                            scrollRect.GetComponent<ScrollRectZoom>().LookAt(trackingSign);

                            // Runs before currentTrackingPlot is replaced, so it still holds the
                            // previous plot.
                            if (currentTrackingPlot != null)
                            {
                                var pCount = trackableProjectsParent.childCount;
                                for (int j = 0; j < pCount; j++)
                                {
                                    UIMapTrackableProject ump = trackableProjectsParent.GetChild(j).GetComponent<UIMapTrackableProject>();
                                    if (ump != null)
                                    {
                                        if (ump.plot.area == currentTrackingPlot)
                                        {
                                            ump.isSelected = false;
                                            ump.plot.isSelected = false;
                                        }
                                    }
                                }

                            }
                            currentTrackingPlot = p;
                            RefreshDestinationSignPos(new Vector2(2048 / mapWorldSize.x, 2048 / mapWorldSize.z));
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            currentTrackingPlot = null;
            destinationSign.gameObject.SetActive(false);
            trackingSign.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Shows the arrow at the current vehicle's mapped position; with no GameController or vehicle,
    /// the arrow is left as it was.
    /// </summary>
    public void UpdatePlayerPos(Vector3 posFactor)
    {
        //get player transform
        if (GameController.getInstance() != null)
        {
            if (GameController.getInstance().currentVehicle != null)
            {
                playerPos = GameController.getInstance().currentVehicle.transform;
            }
            else
            {
                playerPos = null;
            }
        }
        else
        {
            playerPos = null;
        }

        if (playerPos != null)
        {
            var scale = scrollRect.content.transform.localScale;
            // The inverse of the content scale keeps the arrow's size steady while the map zooms:
            // at content scale 2 the arrow is scaled by 0.5.
            playerArrow.localScale = new Vector3(1f / scale.x, 1f / scale.y, 1f / scale.z);
            playerArrow.gameObject.SetActive(true);
            playerArrow.anchoredPosition = new Vector2((playerPos.position.x - worldCenterOffset.x) * posFactor.x, (playerPos.position.z - worldCenterOffset.z) * posFactor.y);
            // World yaw turns clockwise seen from above while a UI Z rotation turns
            // counter-clockwise, hence the negation.
            playerArrow.localEulerAngles = Vector3.forward * -playerPos.eulerAngles.y;

            if (!isOpen)
            {
                // Moves the content by the arrow-to-viewport offset times targetingSpeed and frame
                // time: a 100-unit offset at speed 1 and 0.02 s moves it 2 units, easing toward
                // the player.
                scrollRect.content.position += new Vector3(scrollRect.transform.position.x - playerArrow.transform.position.x, scrollRect.transform.position.y - playerArrow.transform.position.y, 0) * targetingSpeed * Time.deltaTime;
            }
            else
            {
                scrollRect.content.eulerAngles = Vector3.zero;
            }

        }
    }
    #endregion

    /// <summary>
    /// Hides every marker first, then shows one category's parent and markers. An unknown type
    /// leaves all markers hidden and the parents unchanged, and IsOpen is set in every case.
    /// </summary>
    public void ShowItems(string type)
    {
        foreach (UIMapTrackableProject p in plotsList)
        {
            if (p.plot != null)
            {
                p.plot.gameObject.SetActive(false);
            }
        }
        foreach (UIMapItem p in vehiclesList)
        {
            if (p.itemMapObject != null)
            {
                p.itemMapObject.gameObject.SetActive(false);
            }
        }

        foreach (UIMapItem p in otherList)
        {
            if (p.itemMapObject != null)
            {
                p.itemMapObject.gameObject.SetActive(false);
            }
        }
        switch (type)
        {
            case "projects":
            trackableProjectsParent.gameObject.SetActive(true);
            vehiclesParent.gameObject.SetActive(false);
            otherParent.gameObject.SetActive(false);
            foreach (UIMapTrackableProject p in plotsList)
            {
                if (p.plot != null)
                {
                    p.plot.gameObject.SetActive(true);
                }
            }

            break;
            case "vehicles":
            trackableProjectsParent.gameObject.SetActive(false);
            vehiclesParent.gameObject.SetActive(true);
            otherParent.gameObject.SetActive(false);
            foreach (UIMapItem p in vehiclesList)
            {
                if (p.itemMapObject != null)
                {
                    p.itemMapObject.gameObject.SetActive(true);
                }
            }

            break;
            case "other":
            trackableProjectsParent.gameObject.SetActive(false);
            vehiclesParent.gameObject.SetActive(false);
            otherParent.gameObject.SetActive(true);
            foreach (UIMapItem p in otherList)
            {
                if (p.itemMapObject != null)
                {
                    p.itemMapObject.gameObject.SetActive(true);
                }
            }

            break;
        }
        gameObject.GetComponent<Animator>().SetBool("IsOpen", true);
    }
    public override void Build()
    {

    }
}
