/*
 * Runs one construction site through an ordered queue of child task components. Init matches each
 * task in the project's phases to a child MonoTask and queues it. NextTask pays for the task just
 * closed and dequeues the next active one. When nothing active is left, the project or the quest
 * finishes. Progress reports from tasks update the done fraction, raise events and schedule
 * NextTaskDelayed, which waits until the next task can start, fades the screen and then advances.
 * Delivery tasks are also kept in their own list so their products can be spawned, hidden, shown,
 * counted and turned back into warehouse stock, and LoadData replays saved progress by ending
 * tasks until the saved one is current.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Unity adds a BuildingSaveData component whenever this one is added, so one always sits beside
/// it.
/// </summary>
[RequireComponent(typeof(BuildingSaveData))]
public class Building : MonoBehaviour
{
    /// <summary>
    /// Identifies this site in events. Awake replaces a value of -1 with the next value of the
    /// shared currID counter, and LoadingCoroutine overwrites it with the saved ID.
    /// </summary>
    [HideInInspector]
    public int constructionID;

    /// <summary>
    /// When false, task, delivery and finish events are not sent. Preview and loading switch it off
    /// for their duration, and CallFinishedEvent switches it on again for the last part of a
    /// multi-part contract.
    /// </summary>
    public bool sendEvents = true;

    /// <summary>
    /// Static counter shared by every Building. Awake takes a value from it and increments it,
    /// while Start passes its current value to Init without incrementing it.
    /// </summary>
    public static int currID = 0;
    /// <summary>
    /// Set by the project or quest finish path. After that, NextTask returns at once.
    /// </summary>
    [HideInInspector]
    public bool finished;
    /// <summary>
    /// The phase object at index currentPhase, kept in step with it by NextTask and
    /// LoadingCoroutine.
    /// </summary>
    [HideInInspector]
    public ConstructionPhase currentPhaseStep;
    /// <summary>
    /// Progress of the current task. The setter clamps to 0–100, yet the writers here store a 0–1
    /// fraction: JobProgress and DeliveryProgress clamp to 0–1 first. GetPrice multiplies it by the
    /// phase price as a fraction.
    /// </summary>
    private float _currentTaskDonePercentage = 0;
    public float currentTaskDonePercentage
    {
        get { return _currentTaskDonePercentage; }
        set { _currentTaskDonePercentage = Mathf.Clamp(value, 0, 100); }
    }

    [HideInInspector]
    [Header("Building Data")]
    public bool isActive=true;

    [HideInInspector]
    public bool isPreview = false;

    /// <summary>
    /// Radius in world units around the building. FindVerts keeps ground vertices within it, and
    /// RefreshQuestTarget uses twice this value as the navigation stop distance for targets close
    /// to the site.
    /// </summary>
    public float size = 15.2f;
    
    /// <summary>
    /// Number of skips taken. SkipTask raises it and LoadingCoroutine restores it from save data.
    /// </summary>
    public byte skipsUsed = 0;
    public byte skipLimits = 1;
    public float skippingPenaltyMultiplier = 1.3f;

    /// <summary>
    /// Delivered count per product, recreated empty by each Init. DeliveryProgress updates it from
    /// the delivery task's deliveredAmount, and RefreshStats copies it into stats keyed by product
    /// name.
    /// </summary>
    public Dictionary<Product, int> products;

    /// <summary>
    /// Chooses the end path when the queue runs dry: the quest finish when true, the project finish
    /// otherwise.
    /// </summary>
    [HideInInspector]
    public bool questField = false;

    public BuildingProject project;

    public PlotObject.ParcelType parcelType;

    /// <summary>
    /// Init adds each phase price times the area's district multiplier to this value and never
    /// resets it. For example, phases priced 100 and 200 with a multiplier of 1.5 give 150 + 300 =
    /// 450.
    /// </summary>
    [HideInInspector]
    public int predictedValue;

    /// <summary>
    /// InitDeliveryTask adds, for each delivery product, the required amount times the coin price.
    /// </summary>
    [HideInInspector]
    public float predictedExpenses;

    /// <summary>
    /// Found among the children in Awake. The UnchangeLayers overloads revert its changes.
    /// </summary>
    private ChangeVehicleLayer layerChanger;

    [Header("Tasks Data")]
    public List<MonoTask> allTasks;
    public Queue<MonoTask> tasks;

    /// <summary>
    /// Scriptable definitions of closed tasks. finishedBuildTasks holds the matching components,
    /// and deliveryTasks is the delivery subset of allTasks, filled by Init.
    /// </summary>
    public HashSet<ConstructionTask> finishedConstrTasks;
    public List<MonoTask> finishedBuildTasks;
    public List<MonoTask> deliveryTasks;
    public MonoTask currentTask;

    /// <summary>
    /// Set when this building is one part of a multi-part contract. It changes how vertices are
    /// found, how percentages are updated, whether an empty queue finishes the site, and how a
    /// loaded site ends.
    /// </summary>
    [HideInInspector]
    public SpecialBuildingPart sb;

    public OnMapArea area;
    [HideInInspector]
    public float heapsLeftByPlayer;
    public bool setup = false;

    /// <summary>
    /// Text that CheckTutorial looks for inside delivery task names.
    /// </summary>
    private string Sawmill = "awmill";

    /// <summary>
    /// Count of queued tasks marked skippable, raised by the two terrain-aware Init overloads.
    /// </summary>
    private byte skippableTasks;


    /// <summary>
    /// Index into project.phases. It only moves forward, in NextTask and LoadingCoroutine.
    /// </summary>
    [HideInInspector]
    public int currentPhase;

    public BuildingGround ground;
    /// <summary>
    /// Indices into ground.verts, stored as ushort and filled by FindVerts.
    /// </summary>
    public HashSet<ushort> buildingVerts;

    [HideInInspector]
    public int skillDigging, skillTransporting, skillRolling, skillPickingUp, skillCementFilling;

    [HideInInspector]
    public bool inited;

    public Transform questTarget;

    /// <summary>
    /// Stamped when Init finishes. GetCurrentBuildingStats adds the seconds elapsed since this
    /// moment to the saved timeSpent.
    /// </summary>
    public System.DateTime saveTimestamp;

    public bool hasCraneBeenDelivered = false;

    /// <summary>
    /// Loose products gathered by ReturnProducts from around the site.
    /// </summary>
    private HashSet<DragableProduct> dProducts;


    /// <summary>
    /// loading is set when LoadData starts restoring. Together with loaded being false and inited
    /// being true, it makes NextTask refuse to advance until the saved task is in place.
    /// </summary>
    public bool loading = false;

    public bool loaded = false;

    /// <summary>
    /// Statistics
    /// </summary>
    public BuildingStats stats;
    public BuildingStats tmpStats;
    #region Awake & setup
    /// <summary>
    /// Assigns an ID if the field is still -1, allocates the task collections unless Setup has
    /// already run, and caches the layer changer and ground from the children. questTarget starts
    /// as this building's own transform.
    /// </summary>
    public void Awake()
    {
        questTarget = this.transform;
        if (constructionID == -1)
            constructionID = currID++;
        if (!setup)
        {
            Setup();
        }

        layerChanger = this.GetComponentInChildren<ChangeVehicleLayer>();

        if (ground == null)
        {
            ground = GetComponentInChildren<BuildingGround>();
        }
    }

    /// <summary>
    /// Allocates fresh task collections and finds the owning area. Calling it again would drop
    /// tasks already collected, which is why Awake and each Init call it only when setup is false.
    /// </summary>
    public void Setup()
    {
        allTasks = new List<MonoTask>();
        tasks = new Queue<MonoTask>();

        finishedConstrTasks = new HashSet<ConstructionTask>();

        finishedBuildTasks = new List<MonoTask>();

        deliveryTasks = new List<MonoTask>();

        area = GetComponentInParent<OnMapArea>();
        setup = true;
    }

    /// <summary>
    /// Collects the indices of ground vertices within size of the building. The building position
    /// is first converted into the ground's local space so it is compared in the same space as
    /// verts. With size 15.2, a vertex 10 units away is kept and one 16 units away is not. Nothing
    /// changes if no ground is found.
    /// </summary>
    public void FindVerts()
    {
        if (ground == null)
        {
            ground = GetComponentInChildren<BuildingGround>();

            if (ground == null)
                return;
        }

        if (buildingVerts == null)
            buildingVerts = new HashSet<ushort>();
        else
            buildingVerts.Clear();

        var bPoint = ground.transform.InverseTransformPoint(this.transform.position);

        ushort vertsLength = (ushort)ground.verts.Length;

        for (ushort id = 0; id < vertsLength; id++)
        {
            if (Vector3.Distance(bPoint, ground.verts[id]) <= size)
            {
                buildingVerts.Add(id);
            }
        }
    }
    #endregion

    #region Init
    /// <summary>
    /// Builds the queue for a site. For each phase it first adds the district-scaled price, then
    /// maps each task of the phase to a child MonoTask whose scriptableObject matches and whose
    /// queue number equals how many copies of that task were already accepted. A task listed twice
    /// therefore maps to queue 0 and then queue 1. Tasks whose plot types miss the area's terrain
    /// are dropped unless the phase or the project ignores terrain.
    /// </summary>
    public void Init(PlotObject.ParcelType parcelType, BuildingProject proj, int constructionID, bool isPreview)
    {
        if (!setup)
            Setup();

        if (area == null)
            area = GetComponentInParent<OnMapArea>();

        products = new Dictionary<Product, int>();

        this.isPreview = isPreview;

        var tmpTasks = new List<MonoTask>(GetComponentsInChildren<MonoTask>());
        this.parcelType = parcelType;

        MonoTask tmpTask = null;

        this.project = proj;
        foreach (var phase in project.phases)//wykonaj wszystkie zadania budowerzkie
        {
            if (area != null)
                predictedValue += (int)(phase.price * area.district.multiplier);

            foreach (var ct in phase.tasks)
            {
                // Bitwise test: the task stays only if its activePlotTypes share a flag with the
                // area's terrainType. With no area, the test is skipped and the task stays.
                if (area != null && !phase.ignoreTerrainRequirements && !proj.ignoreTerrainType && (ct.activePlotTypes & area.terrainType) == 0)//jezeli to nie obszar budowlany to pomin
                    continue;

                // Counts copies of this task accepted so far. On its third listing, for example,
                // two copies are already in allTasks, so the child with queue 2 is chosen.
                int queue = allTasks.FindAll(n => n.scriptableObject == ct).Count;


                if (ct is ConstructionDeliveryTask)
                    tmpTask = tmpTasks.Find(n => n.scriptableObject == ct && (n.scriptableObject as ConstructionDeliveryTask).productSource == (ct as ConstructionDeliveryTask).productSource && queue == n.queue);
                else
                    tmpTask = tmpTasks.Find(n => n.scriptableObject == ct && n.queue == queue);

                // A listed task with no matching child is left out of the queue without any
                // report.
                if (tmpTask == null)
                {
                    continue;
                }

                if (isPreview)
                    tmpTask.PrepareToPreview();
               
                // Activated before queuing, because NextTask and CanStartNextTask pass over queued
                // tasks whose IsActive is false.
                tmpTask.IsActive = true;
                tasks.Enqueue(tmpTask);
                allTasks.Add(tmpTask);

                tmpTask.build = this;

                if (tmpTask.skippable)
                    skippableTasks++;

                // Deliveries are set up here, not when they become current, so their stock and
                // predicted expenses exist from the start and they can finish early through
                // EndDelivery.
                if (ct is ConstructionDeliveryTask)
                {
                    deliveryTasks.Add(tmpTask);

                    InitDeliveryTask(tmpTask, ct as ConstructionDeliveryTask);
                }


            }
        }

        FinishInit();
    }

    /// <summary>
    /// Same queue building as the overload above, without preview preparation. Here the terrain
    /// test compares task plot types with the given parcelType instead of the area's terrain.
    /// </summary>
    public void Init(PlotObject.ParcelType parcelType, BuildingProject proj)
    {
        if (!setup)
            Setup();

        if (area == null)
            area = GetComponentInParent<OnMapArea>();

        products = new Dictionary<Product, int>();

        var tmpTasks = new List<MonoTask>(GetComponentsInChildren<MonoTask>());
        this.parcelType = parcelType;

        this.project = proj;

        int queue = 0;

        MonoTask tmpTask;

        foreach (var phase in project.phases)//wykonaj wszystkie zadania budowerzkie
        {
            if (area != null)
                predictedValue += (int)(phase.price * area.district.multiplier);

            foreach (var ct in phase.tasks)
            {
                // The same queue-number rule: the count of earlier accepted copies of this
                // scriptable task selects the child.
                queue = allTasks.FindAll(n => n.scriptableObject == ct).Count;

                tmpTask = tmpTasks.Find(n => n.scriptableObject == ct && n.queue == queue);

                if (tmpTask == null)
                    continue;

                if (!phase.ignoreTerrainRequirements && !proj.ignoreTerrainType && (ct.activePlotTypes & parcelType) == 0)//jezeli to nie obszar budowlany to pomin
                    continue;

                tasks.Enqueue(tmpTask);

                allTasks.Add(tmpTask);

                tmpTask.IsActive = true;
                tmpTask.build = this;

                if (tmpTask.skippable)
                    skippableTasks++;

                if (ct is ConstructionDeliveryTask)
                {
                    deliveryTasks.Add(tmpTask);

                    InitDeliveryTask(tmpTask, ct as ConstructionDeliveryTask);
                }
            }
        }

        FinishInit();
    }

    /// <summary>
    /// Quest setup. Tasks of completedPhases are initialised and ended at once, without entering
    /// the queue, so the site shows them as done. Tasks of phases are then queued. Matching takes
    /// the first child with the same scriptable object, ignoring queue numbers. No terrain filter,
    /// predicted value or skippable count applies here.
    /// </summary>
    public void Init(QuestProject proj)
    {
        if (!setup)
            Setup();

        if (area == null)
            area = GetComponentInParent<OnMapArea>();

        products = new Dictionary<Product, int>();

        var tmpTasks = new List<MonoTask>(GetComponentsInChildren<MonoTask>());
        this.project = proj;

        MonoTask tmpTask;

        foreach (var phase in proj.completedPhases)
        {
            foreach (var ct in phase.tasks)
            {
                tmpTask = tmpTasks.Find(n => n.scriptableObject == ct);
              
                if (tmpTask != null)
                {
                    tmpTask.Init(true);
                    tmpTask.End(false);
                } 
            }
        }

        foreach (var phase in proj.phases)//wykonaj wszystkie zadania budowerzkie
        {
            foreach (var ct in phase.tasks)
            {
                tmpTask = tmpTasks.Find(n => n.scriptableObject == ct);
              
                if (tmpTask != null)
                {
                    tasks.Enqueue(tmpTask);
                    allTasks.Add(tmpTask);
                    tmpTask.IsActive = true;
                    tmpTask.build = this;

                    if (ct is ConstructionDeliveryTask)
                    {
                        deliveryTasks.Add(tmpTask);

                        InitDeliveryTask(tmpTask, ct as ConstructionDeliveryTask);
                    }
                }
            }
        }

        FinishInit();
    }

    /// <summary>
    /// Copies the delivery definition into the child's ProductDeliveryTask: the product list,
    /// zero-filled delivered and used counters of the same length, the source store, and required
    /// amounts taken from the project. It then sets spawn points, initialises the task and adds
    /// required times coin price to predictedExpenses. For example, 20 pieces at 3 coins plus 5 at
    /// 10 coins add 110.
    /// </summary>
    private void InitDeliveryTask(MonoTask tmpTask, ConstructionDeliveryTask ct)
    {
        var dt = (tmpTask.task as ProductDeliveryTask);

        dt.products = new List<Product>(ct.products);
        dt.requiredAmount = new int[dt.products.Count];
        dt.deliveredAmount = new int[dt.products.Count];
        dt.usedAmount = new int[dt.products.Count];
        dt.store = ct.productSource;

        for (int i = 0; i < dt.products.Count; i++)
        {
            dt.requiredAmount[i] = project.GetProductRequiredAmount(dt.products[i]);
        }


        dt.SetSpawnpoints();

        tmpTask.Init(false);

        if (tmpTask.task != null && dt.products != null && dt.products.Count > 0)
        {
            for (int i = 0; i < dt.products.Count; i++)
            {
                predictedExpenses += dt.requiredAmount[i] * dt.products[i].coinPrice;
            }
        }
    }



    /// <summary>
    /// Shared ending of every Init. It finds vertices for contract parts, starts fresh stats, and
    /// registers and selects the area as a current construction. Then it calls NextTask; on a fresh
    /// site currentTask is null, so that call only dequeues the first task. inited is set after
    /// that call, so NextTask's loading guard cannot block this first step. Finally it starts the
    /// quest target refresh and stamps the time.
    /// </summary>
    void FinishInit()
    {
        if (sb != null)
            FindVerts();


        stats = new BuildingStats();
        stats.moneySpent = new Dictionary<string, int>();
        stats.productsDelivered = new Dictionary<string, int>();
        if (stats.tasksIncome == null)
            stats.tasksIncome = new Dictionary<string, int>();

        GameController.getInstance().currentConsructions.Add(area);
        GameController.getInstance().SelectConstruction(area);

        NextTask(false);

        inited = true;

        StartCoroutine("RefreshQuestTarget");

        saveTimestamp = System.DateTime.Now;

        loaded = true;
    }

    #endregion

    #region ReturnProducts
    /// <summary>
    /// Asks each delivery task that lists the product to destroy that amount. A task listing the
    /// product twice is asked twice.
    /// </summary>
    public void DestroyResources(Product product, int amount)
    {
        ProductDeliveryTask tmpTask;
        for (int i = 0; i < deliveryTasks.Count; i++)
        {
            if (deliveryTasks[i] != null && deliveryTasks[i].task != null && deliveryTasks[i].task is ProductDeliveryTask)
            {
                tmpTask = deliveryTasks[i].task as ProductDeliveryTask;

                if (tmpTask.products != null)
                {
                    for (int j = 0; j < tmpTask.products.Count; j++)
                    {
                        if (tmpTask.products[j] == product)
                        {
                            tmpTask.DestroyProduct(product, amount);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys every spawned product object held in each delivery task's setOfProducts, then
    /// resets that task.
    /// </summary>
    public void DestroyInactiveResources()
    {
        ProductDeliveryTask tmpTask;
        for (int i = 0; i < deliveryTasks.Count; i++)
        {
            if (deliveryTasks[i].task != null && deliveryTasks[i].task is ProductDeliveryTask)
            {
                tmpTask = deliveryTasks[i].task as ProductDeliveryTask;
            
                if (tmpTask.setOfProducts != null)
                {
                    int count = tmpTask.setOfProducts.Count;
                    for (int j = 0; j < count; j++)
                    {
                        if (tmpTask.setOfProducts[j] != null)
                            GameObject.Destroy(tmpTask.setOfProducts[j].gameObject);
                    }

                    tmpTask.ResetTask(null);
                }
            }
        }
    }

    /// <summary>
    /// Asks each delivery task that lists the product to spawn that amount of it.
    /// </summary>
    public void SpawnProducts(Product product, int amount)
    {
        foreach (var deliveryTask in deliveryTasks)
        {
            if (deliveryTask.task is ProductDeliveryTask)
            {
                ProductDeliveryTask dt = deliveryTask.task as ProductDeliveryTask;

                for (int i = 0; i < dt.products.Count; i++)
                {
                    if (dt.products[i] == product)
                        dt.SpawnObjects(product, amount);
                }
            }
        }
    }

    /// <summary>
    /// Raises DeliveryTaskFinished when finished, otherwise DeliveryTaskProgress with the progress
    /// clamped to 0–1. Each event is looked up by name and skipped if it is not registered.
    /// </summary>
    void CallDeliveryEvent(ConstructionTask ct, float progress, bool isFinished)
    {
        if (sendEvents && MgEventSystem.instance != null)
        {
            if (isFinished)
            {
                if (MgEvents<MgEventIntBoolTask>.instance["DeliveryTaskFinished"] != null)
                    MgEvents<MgEventIntBoolTask>.instance["DeliveryTaskFinished"].Run(constructionID, isFinished, ct);
            }
            else if (MgEvents<MgEventIntFloatTask>.instance["DeliveryTaskProgress"] != null)
            {
                MgEvents<MgEventIntFloatTask>.instance["DeliveryTaskProgress"].Run(constructionID, Mathf.Clamp01(progress), ct);
            }
        }
    }

    /// <summary>
    /// Reports progress or completion through EventsManager, with progress clamped to 0–1. It then
    /// asks the contract part, or a special building area, to recompute its overall percentage;
    /// that update runs even when sendEvents is false.
    /// </summary>
    void CallTaskEvent(MonoTask ct, float progress, bool isFinished)
    {
        if (sendEvents && ct != null && ct.scriptableObject != null && EventsManager.GetInstance() != null)
        {
            if (isFinished)
                EventsManager.GetInstance().ConstructionFinishFun(constructionID, isFinished, ct.scriptableObject);
            else
                EventsManager.GetInstance().ConstructionProgressFun(constructionID, Mathf.Clamp01(progress), ct.scriptableObject);
        }

        if (sb != null)
            sb.UpdatePercentage();
        else if (area != null && area is SpecialBuilding)
            (area as SpecialBuilding).UpdatePercentage();
    }

    /// <summary>
    /// Pays a bonus equal to a share of all task income so far. A percent above 1 is read as a
    /// percentage, so 10 and 0.1 both mean a tenth. For example, incomes of 300 and 150 at 0.1 give
    /// (int)(45 + 0.5) = 45. The bonus is added to the profile's stored revenue total, checked
    /// against the earn_money achievement, credited as coins and recorded in tasksIncome under a
    /// fixed key.
    /// </summary>
    int RewardPlayer(float percent)
    {
        if (percent > 1f)
            percent /= 100f;

        int reward = 0;
        foreach (var taskName in stats.tasksIncome.Keys)
        {
            reward += stats.tasksIncome[taskName];
        }

        reward = (int)(reward * percent + 0.5f);

        int tmpMoney = PlayerPrefs.GetInt(GameController.getInstance().currentProfile.profileID + "revenue", 0);
        tmpMoney += reward;

        PlayerPrefs.SetInt(GameController.getInstance().currentProfile.profileID + "revenue", tmpMoney);

        AchievementsManager.GetInstance().CheckAchievement("earn_money", tmpMoney);

        MGPaymentSystem.GetInstance().AddCoins(reward, ref GameController.getInstance().currentProfile.profileData.coins);

        stats.tasksIncome.Add("建造奖金", reward);

        return reward;
    }

    /// <summary>
    /// Ends the project. It stops the quest target refresh, turns loose products back into
    /// warehouse stock, stops navigation to this site unless the player chose a custom target,
    /// stores a stats snapshot on the area and marks the building finished. After that come
    /// analytics, tutorials, a possible rating prompt, the completion bonus, the ProjectFinished
    /// events and the finished building.
    /// </summary>
    public void CallFinishedEvent()
    {
        StopCoroutine("RefreshQuestTarget");

        ReturnProducts();

        if (area == null)
            area = GetComponentInParent<OnMapArea>();

        if (GameController.getInstance().currentSelectedConsruction == area && MapNavigation.GetInstance() != null && !MapNavigation.GetInstance().isCustomTarget)
            MapNavigation.GetInstance().StopNavigation();

        // The snapshot includes the time since saveTimestamp plus the current task's dug dirt or
        // received cement.
        stats = GetCurrentBuildingStats();
        area.stats = stats;

        finished = true;

        // A part of a multi-part contract ends the contract only as its last part done, and then
        // sends the contract's events (a part at work sends none).
        if (sb != null)
        {
            if (!(area as BigSpecialBuildingManager).PartsFinished(this))
                return;
            sendEvents = true;
        }

        MGAnalytics.getInstance().LogEvent("Building", "Finished", name, 1L);

        TutorialManager.GetInstance().TriggerTutorial(34, false, false);
        TutorialManager.GetInstance().TriggerTutorial(23, false, false);
        TutorialManager.GetInstance().TriggerTutorial(22, false, true);

        if (GameController.getInstance().isGUILoaded && Rate.getInstance() != null)
            Rate.getInstance().checkRate();

        // Pays a tenth of the recorded task income as a completion bonus.
        RewardPlayer(0.1f);

        if (sendEvents)
        {
            if (EventsManager.GetInstance() != null)
                EventsManager.GetInstance().ProjectFinished(area);

            if (MgEventSystem.instance != null && MgEvents<MgEventPlot>.instance["ProjectFinished"] != null)
                MgEvents<MgEventPlot>.instance["ProjectFinished"].Run(area as Plot);
        }

        // The casts call each area kind's own SpawnFinishedBuilding. Any other area uses the base
        // call.
        if (area != null)
        {
            if (area is SpecialBuilding)
                (area as SpecialBuilding).SpawnFinishedBuilding(false);
            else if (area is Plot)
                (area as Plot).SpawnFinishedBuilding(false);
            else if (area is QuestArea)
                (area as QuestArea).SpawnFinishedBuilding(false);
            else
                area.SpawnFinishedBuilding(false);

            area.DespawnStaticVehicle();
        }
    }

    /// <summary>
    /// Reverts the layer changes made by the child ChangeVehicleLayer, if there is one.
    /// </summary>
    public void UnchangeLayers()
    {
        if (layerChanger != null)
            layerChanger.RevertAllChanges();
    }

    /// <summary>
    /// Reverts only the changes made for the given vehicle.
    /// </summary>
    public void UnchangeLayers(Vehicle v)
    {
        layerChanger.RevertAllChanges(v);
    }

    /// <summary>
    /// Quest counterpart of CallFinishedEvent. It removes the quest from the active list, marks the
    /// building finished, raises QuestFinished, tells every queued task the quest ended and lets
    /// the quest area finish. It pays no bonus and spawns no building itself.
    /// </summary>
    void CallQuestFinishedEvent()
    {
        if (area != null && area is QuestArea)
            GameController.getInstance().currentQuests.Remove(area as QuestArea);

        finished = true;

        if (sendEvents && MgEventSystem.instance != null && MgEvents<MgEventQuestArea>.instance["QuestFinished"] != null)
            MgEvents<MgEventQuestArea>.instance["QuestFinished"].Run(area as QuestArea);

        for (int i = 0; i < allTasks.Count; i++)
        {
            allTasks[i].task.QuestEnd();
        }

        (area as QuestArea).FinishQuest();
    }

    /// <summary>
    /// Finds draggable products on the Product layer inside a box centred five units above the
    /// site, with half extents 30, 20, 30, so 60 by 40 by 60 units. Only products not attached to a
    /// plot object are taken. Each one adds one storeSellUnit to the profile's warehouse entry for
    /// that product, or creates that entry, and is then disconnected and destroyed.
    /// </summary>
    private void ReturnProducts()
    {
        var colliders = Physics.OverlapBox(transform.position + Vector3.up * 5, new Vector3(30, 20, 30), transform.rotation, 1 << LayerMask.NameToLayer("Product"));

        dProducts = new HashSet<DragableProduct>();

        if (colliders != null)
        {
            DragableProduct dProduct;
            for (int i = 0; i < colliders.Length; i++)
            {
                if (colliders[i] != null)
                {
                    dProduct = colliders[i].GetComponentInParent<DragableProduct>();
                    if (dProduct != null && dProduct.plotObj == null)
                        dProducts.Add(dProduct);
                }
            }
        }
        else
            return;

        GameController.getInstance().UpdateProfilesProductData();

        if (dProducts != null && dProducts.Count > 0 && GameController.getInstance().currentProfile != null && GameController.getInstance().currentProfile.products != null)
        {
            foreach (var dProd in dProducts)
            {
                if (dProd == null || dProd.transform == null)
                    continue;
                
                bool changedAmount = false;
                ProductData prodData = null;

                // The scan breaks at the first warehouse entry for the product, so an on-map
                // record at the same position is only found if it comes earlier in the list. Such
                // a record is removed when its amount is 1 or less.
                foreach (var prod in GameController.getInstance().currentProfile.products)
                {
                    if (prod == null)
                        continue;

                    if (prod.product == dProd.product && prod.location == ProductData.ProductLocation.ON_MAP && prod.position == dProd.transform.position)
                    {
                        prodData = prod;
                    }

                    if (prod.product == dProd.product && prod.location == ProductData.ProductLocation.WAREHOUSE)
                    {
                        prod.amount += prod.product.storeSellUnit;
                        changedAmount = true;
                    }

                    if (changedAmount && prod != null)
                    {
                        break;
                    }
                }

                if (prodData != null && prodData.amount <= 1)
                {
                    GameController.getInstance().currentProfile.products.Remove(prodData);
                }

                if (!changedAmount)
                {
                    ProductData data = new ProductData();
                    data.amount = dProd.product.storeSellUnit;
                    data.location = ProductData.ProductLocation.WAREHOUSE;
                    data.product = dProd.product;
                    GameController.getInstance().currentProfile.products.Add(data);
                }
                GameController.getInstance().UpdateProfilesProductData();

                if (dProd != null)
                {
                    
                    if (dProd.rc != null)
                    {
                        dProd.rc.DisconnectAll();
                    }
                    GameObject.Destroy(dProd.gameObject);
                }
            }
        }




    }
    #endregion

    #region Tasks Handling


    /// <summary>
    /// Acts only during the ground task. Once the task is complete (0.999 or more) it schedules the
    /// advance; otherwise it triggers a tutorial and refreshes the skip button.
    /// </summary>
    public void ScoopEmpty()
    {
        if (currentTask.task == ground)
        {
            if (currentTaskDonePercentage >= 0.999f)
            {
                StartCoroutine("NextTaskDelayed", false);
            }
            else
            {
                TutorialManager.GetInstance().TriggerTutorial(15, false, false);

                if (CanSkip(false))
                    EventsManager.GetInstance().EnableSkipp(area);
                else
                    EventsManager.GetInstance().DisableSkipp(area);
            }

        }
    }

    /// <summary>
    /// Payment for the current task: the current phase price times the done fraction, rounded half
    /// up. A price of 400 gives 300 at 0.75 done. NextTask reads it before resetting the fraction
    /// to 0.
    /// </summary>
    public int GetPrice()
    {
        if (project != null)
        {
            return (int)(project.phases[currentPhase].price * currentTaskDonePercentage + 0.5f);
        }

        return 0;
    }

    /// <summary>
    /// Penalty while the ground task is current: the heap volume the player left times the
    /// configured multiplier, rounded, clamped between 0 and half of GetPrice. For example, volume
    /// 12 with multiplier 10 gives 120, but a price of 200 caps it at 100.
    /// </summary>
    public int GetPenalty()
    {
        if (currentTask.task == ground && ground != null)
        {
            return Mathf.Clamp((int)(ground.GetVolumeOfHeapMadeByPlayer() * GameController.getInstance().environmentConfiguration.heapPenaltyMultiplier + 0.5f), 0, GetPrice() / 2);

        }

        return 0;
    }

    /// <summary>
    /// Closes the current task and opens the next one. Closing records the task as finished, grants
    /// experience, ends it and pays GetPrice minus any ground penalty into tasksIncome, the stored
    /// revenue total and the player's coins. It then dequeues past inactive tasks and finishes the
    /// project or quest if none remain. Otherwise it initialises the new task, sets its progress,
    /// skip button, phase, container and quest target, and sends events. Finally it moves vehicles
    /// off the site.
    /// </summary>
    void NextTask(bool skip = false)
    {
        if (finished || (loading && !loaded && inited))
            return;

        if (currentTask != null)
        {
			finishedConstrTasks.Add (currentTask.scriptableObject);
            currentTask.addExp(1f);
            currentTask.End(skip);

            int taskIncome = GetPrice();

            if (currentTask.task == ground)
            {
                int penaltyAmount = GetPenalty();

                if (penaltyAmount > 0)
                {
                    // The penalty is recorded as spending and taken from this task's income.
                    // Because of the half-price cap, income reaches zero at most; for example,
                    // price 201 minus a penalty of 100 leaves 101.
                    stats.moneySpent.Add("Dirt left on site", penaltyAmount);
                    taskIncome -= penaltyAmount;
                }
            }

            currentTask.IsActive = false;
            CallTaskEvent(currentTask, 1, true);

            if (!finishedBuildTasks.Contains(currentTask))
                finishedBuildTasks.Add(currentTask);

            // Income accumulates per task name, so tasks sharing a name are summed under one key.
            if (stats.tasksIncome.ContainsKey(currentTask.scriptableObject.taskName))
            {
                stats.tasksIncome[currentTask.scriptableObject.taskName] += taskIncome;
            }
            else
            {
                stats.tasksIncome.Add(currentTask.scriptableObject.taskName, taskIncome);
            }

            int tmpMoney = PlayerPrefs.GetInt(GameController.getInstance().currentProfile.profileID + "revenue", 0);
            tmpMoney += taskIncome;

            PlayerPrefs.SetInt(GameController.getInstance().currentProfile.profileID + "revenue", tmpMoney);

            AchievementsManager.GetInstance().CheckAchievement("earn_money", tmpMoney);

            MGPaymentSystem.GetInstance().AddCoins(taskIncome, ref GameController.getInstance().currentProfile.profileData.coins);
        }

        currentTaskDonePercentage = 0;

        if (tasks.Count > 0)
        {            

            // Dequeues at least once and continues past inactive tasks, such as deliveries already
            // ended by EndDelivery. If the last task dequeued is still inactive, the loop stops
            // holding it.
            do
            {
                currentTask = tasks.Dequeue();
            }
            while (!currentTask.IsActive && tasks.Count > 0);

            // Contract parts skip the finish here and carry on with the inactive task.
            if (!currentTask.IsActive && sb == null)
            {
                if (!questField)
                {
                    CallFinishedEvent();
                }
                else
                {
                    CallQuestFinishedEvent();
                }
                return;
            }


            // Products from finished deliveries are hidden when a non-delivery task starts, but
            // only once the site is loaded and inited. The first call from FinishInit therefore
            // leaves them visible.
            if (!(currentTask.task is ProductDeliveryTask) && loaded && inited)
                HideAllProducts();



            currentTask.Init();

            currentTask.SetQuestTarget();
            // A delivery that already holds stock starts from its current progress instead of 0.
            if (currentTask.task is ProductDeliveryTask)
            {
                currentTaskDonePercentage = (currentTask.task as ProductDeliveryTask).GetProgress();
            }

            if (CanSkip(false))
                EventsManager.GetInstance().EnableSkipp(area);
            else
                EventsManager.GetInstance().DisableSkipp(area);

            if (area != null && area is QuestArea)
            {
                currentTask.task.AddRequiredProducts();
            }

            // Moves currentPhase forward until its phase lists the current task. It never moves
            // back and stops at the last phase; currentPhaseStep follows it (Plot prices by it).
            while (!project.phases[currentPhase].tasks.Contains(currentTask.scriptableObject))
            {
                if (project.phases.Length > currentPhase + 1)
                {
                    currentPhase++;
                }
                else
                    break;
            }
            currentPhaseStep = project.phases[currentPhase];

            // The container appears only for ground and rolling tasks and is removed for any other
            // task.
            if (area != null)
            {
                if (currentTask.task is BuildingGround || currentTask.task is RollingGround)
                {
                    area.SpawnContener();
                }
                else
                    area.DespawnContener();

            }


            if (area != null)
                area.questTarget = currentTask.questTarget;

            CallTaskEvent(currentTask, currentTaskDonePercentage, false);

            CheckTutorial();
        }
        else
        {
            if (!questField)
            {
                CallFinishedEvent();
            }
            else
            {
                CallQuestFinishedEvent();
            }
        }

        if (area != null)
        {
            area.AttachVehicleCounter();
            area.MoveVehiclesFromSite(0);
        }
    }

    /// <summary>
    /// Marks a delivery as finished as soon as it holds enough stock, even when it is not current.
    /// If it is the current task on a loaded site, the advance is scheduled. Otherwise it is only
    /// recorded, and NextTask later passes over it because IsActive is false.
    /// </summary>
    public void EndDelivery(ConstructionTask ct)
    {
        MonoTask tmpTask = deliveryTasks.Find(n => n.scriptableObject == ct);

        if (tmpTask != null)
        {
            tmpTask.IsActive = false;
            tmpTask.isCurrent = false;
            CallDeliveryEvent(ct, 1, true);

            if (!finishedBuildTasks.Contains(tmpTask))
                finishedBuildTasks.Add(tmpTask);

            if (inited && loaded && currentTask.scriptableObject == ct)
            {
                StartCoroutine("NextTaskDelayed", false);
            }
            else
                finishedConstrTasks.Add(ct);
        }
    }

    /// <summary>
    /// Triggers the tutorial tied to the kind of the new task. A delivery triggers one only when
    /// its name contains the Sawmill field's text.
    /// </summary>
    void CheckTutorial()
    {
        if (currentTask.task is ProductDeliveryTask)
        {
            if ((currentTask.task as ProductDeliveryTask).scriptableObject.taskName.Contains(Sawmill))
                TutorialManager.GetInstance().TriggerTutorial(31, false, true);
        }
        else if (currentTask.task is ConcreteGround)
        {
            TutorialManager.GetInstance().TriggerTutorial(28, false, true);
        }
        else if (currentTask.task is BuildingWoodenWalls)
        {
            TutorialManager.GetInstance().TriggerTutorial(32, false, false);
        }
        else if (currentTask.task is BuildingWithPrefabs)
        {
            TutorialManager.GetInstance().TriggerTutorial(16, false, false);
        }
        else if (currentTask.task is RoofBuilding)
        {
            TutorialManager.GetInstance().TriggerTutorial(33, false, true);
        }
    }

    /// <summary>
    /// Reverses EndDelivery when delivered stock falls back under the threshold. A delivery the
    /// site has already moved past stays finished (a reload recounts only the pieces still lying).
    /// </summary>
    public void UndoDelivery(ConstructionTask ct, Product prod, float perc)
    {
        // Only a delivery still current or waiting in the queue is reopened. Reactivating it puts
        // it back in the path of NextTask's dequeue loop.
        MonoTask tmpTask = deliveryTasks.Find(n => n.scriptableObject == ct);

        if (tmpTask != null && (tmpTask == currentTask || tasks.Contains(tmpTask)))
        {
            tmpTask.IsActive = true;
            tmpTask.isCurrent = true;
			finishedConstrTasks.Remove (ct);
            finishedBuildTasks.Remove(tmpTask);

            CallDeliveryEvent(ct, perc, false);
        }

    }

    /// <summary>
    /// Rescales raw progress by the task's minRequiredPercent. A task needing 0.8 reports 0.4 as
    /// 0.5, and 0.8 or more as 1. The ground task never enables skipping here. At the threshold,
    /// most tasks schedule NextTaskDelayed, but digging starts the empty-scoop reminders instead,
    /// and ScoopEmpty advances later.
    /// </summary>
    public void JobProgress(float percent, BuildingTask bt)
    {
        if (currentTask != null && currentTask.task == bt)
        {
            currentTaskDonePercentage = Mathf.Clamp01(percent / currentTask.minRequiredPercent);

            if (CanSkip(false))
            {
                if (currentTask.task != ground)
                {
                    EventsManager.GetInstance().EnableSkipp(area);
                }
                else
                    EventsManager.GetInstance().DisableSkipp(area);
            }
                
            else
                EventsManager.GetInstance().DisableSkipp(area);

            if (area != null && area is QuestArea)
                (area as QuestArea).TaskProgress(currentTaskDonePercentage);

            CallTaskEvent(currentTask, currentTaskDonePercentage, false);

            if (percent >= currentTask.minRequiredPercent)
            {
                if (!(currentTask.task is BuildingGround))
                {
                    StartCoroutine("NextTaskDelayed", false);
                }
                else
                {
                    StartCoroutine(EmptyScoopNotif());
                }
            }

        }
    }

    /// <summary>
    /// While digging stays current with the fraction at 1, it sends the empty-scoop notification,
    /// then repeats every 30 seconds. The condition is checked before each send, so the reminders
    /// stop once either part of it changes.
    /// </summary>
    private IEnumerator EmptyScoopNotif()
    {
        while (currentTask.task is BuildingGround && _currentTaskDonePercentage > 0.9999f)
        {
            MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.EMPTY_SCOOP, null, null);
            yield return new WaitForSeconds(30);
        }

        yield break;
    }


    /// <summary>
    /// Handles stock changes for any delivery task, current or not. It records the delivered count
    /// for the product, reports quest progress, and ends or reopens the delivery by comparing the
    /// clamped fraction with minRequiredPercent. When the task is current, it also updates the done
    /// fraction. EndDelivery runs only while the task is active, so repeated reports above the
    /// threshold end it once.
    /// </summary>
    public void DeliveryProgress(ConstructionTask ct, Product prod, float percent)
    {
        percent = Mathf.Clamp01(percent);

        MonoTask tmpTask = deliveryTasks.Find(n => n.scriptableObject == ct);

        if (tmpTask != null)
        {
            if (tmpTask.task != null)
            {
                if (!products.ContainsKey(prod))
                {
                    products.Add(prod, (tmpTask.task as ProductDeliveryTask).deliveredAmount[(tmpTask.task as ProductDeliveryTask).GetProductIndex(prod)]);
                }
                else
                    products[prod] = (tmpTask.task as ProductDeliveryTask).deliveredAmount[(tmpTask.task as ProductDeliveryTask).GetProductIndex(prod)];
            }


            if (area != null && area is QuestArea)
                (area as QuestArea).TaskProgress(percent / currentTask.minRequiredPercent);
            
            if (percent >= tmpTask.minRequiredPercent)
            {
                if (tmpTask.IsActive == true)
                    EndDelivery(ct);
            }
            else
            {
				UndoDelivery(ct, prod, percent);
            }

            if (tmpTask == currentTask)
            {
                currentTaskDonePercentage = percent;
                CallTaskEvent(currentTask, percent, false);
            }
        }
    }

    /// <summary>
    /// Shows the site as it looks up to a task. Every non-delivery task is reset, and those before
    /// the given task are put into preview, along with the task itself, because the flag flips only
    /// after its own preview call. Events are muted throughout.
    /// </summary>
    public void SetTaskPreview(ConstructionTask ct)
    {
        sendEvents = false;
        bool finish = true;
        for (int i = 0; i < allTasks.Count; i++)
        {
            if (!deliveryTasks.Contains(allTasks[i]))
            {
                allTasks[i].Reset();
                if (finish == true)
                    allTasks[i].Preview();
            }

            if (allTasks[i].scriptableObject == ct)
                finish = false;
        }
        sendEvents = true;
    }
    #endregion

    #region Save & Load
    /// <summary>
    /// Starts restoring saved progress; later calls are ignored while loading is set. loaded stays
    /// false until LoadingCoroutine reaches the saved task, which stops NextTask from advancing in
    /// the meantime.
    /// </summary>
    public void LoadData(PlotData pd)
    {
        if (!loading)
        {
            loaded = false;

            if (area == null)
                area = GetComponentInParent<OnMapArea>();
            
            loading = true;
            hasCraneBeenDelivered = pd.craneDelivered;
            StartCoroutine("LoadingCoroutine",pd);
        }
    }
    #endregion

    #region Tasks events implementation
    /// <summary>
    /// Advances the site behind a screen fade. The nextTaskTriggered flag makes overlapping
    /// requests from progress, deliveries, the scoop or a skip collapse into one. It polls
    /// CanStartNextTask each second, asking for a notification on the first check and again every
    /// 31 checks, so at roughly 0, 31 and 62 seconds. A Ground task is locked during the switch,
    /// and NextTask runs 0.95 seconds into the one-second fade.
    /// </summary>
    IEnumerator NextTaskDelayed(bool skipped = false)
    {
        if (nextTaskTriggered)
            yield break;

        nextTaskTriggered = true;

        bool sendNotification = true;

        int loopCount = 0;
        while (!CanStartNextTask(sendNotification))
        {
            if (sendNotification)
                sendNotification = false;

            if (++loopCount > 30)
            {
                sendNotification = true;
                loopCount = 0;
            }
            yield return new WaitForSeconds(1);
        }

        Ground tmpG = null;
        if (currentTask.task != null && currentTask.task is Ground)
        {
            tmpG = currentTask.task as Ground;

            if (tmpG != null)
                tmpG.tmpemporaryLock = true;
        }


        EventsManager.GetInstance().FadeOutInScreen(1f);

        EventsManager.GetInstance().PrepareNextTask();

       
        yield return new WaitForSeconds(0.95f);

        NextTask(skipped);

        EventsManager.GetInstance().NextTask();
      
        yield return new WaitForEndOfFrame();
        if (tmpG != null)
            tmpG.tmpemporaryLock = false;

        nextTaskTriggered = false;
    }

    bool nextTaskTriggered = false;
    #endregion

    #region Products Controll

    /// <summary>
    /// Deactivates every product object of finished deliveries. Destroyed entries are removed from
    /// allProducts on the way, and j-- revisits the index that shifted down.
    /// </summary>
    public void HideAllProducts()
    {
        for (int i = 0; i < finishedBuildTasks.Count; i++)
        {
            if (finishedBuildTasks[i].task is ProductDeliveryTask)
            {
                List<DragableProduct> productsToHide = (finishedBuildTasks[i].task as ProductDeliveryTask).allProducts;

                for (int j = 0; j < productsToHide.Count; j++)
                {
                    if (productsToHide[j] != null)
                    {
                        productsToHide[j].gameObject.SetActive(false);
                    }
                    else
                        productsToHide.RemoveAt(j--);
                }
            }
        }
    }

    /// <summary>
    /// Reactivates products of the given kind from finished deliveries' setOfProducts, in list
    /// order, until amount are shown, removing destroyed entries on the way. The count is compared
    /// only after a product is shown, so an amount of 0 still shows one if any match.
    /// </summary>
    public void ShowProducts(Product prod, int amount)
    {
        int count = 0;

        for (int i = 0; i < finishedBuildTasks.Count; i++)
        {
            if (finishedBuildTasks[i].task is ProductDeliveryTask)
            {
                List<DragableProduct> tmpProds = (finishedBuildTasks[i].task as ProductDeliveryTask).setOfProducts;
                for (int j = 0; j < tmpProds.Count; j++)
                {
                    if (tmpProds[j] != null)
                    {
                        if (tmpProds[j].product == prod && tmpProds[j].gameObject != null)
                        {
                            tmpProds[j].gameObject.SetActive(true);
                            count++;

                            if (count >= amount)
                                return;
                        }
                    }
                    else
                        tmpProds.RemoveAt(j--);
                }
            }
        }



    }

    /// <summary>
    /// Looks at the next queued task and drops inactive ones from the front of the queue for good,
    /// so NextTask does not meet them later. An empty queue, or one that empties, returns true so
    /// the finish path can run.
    /// </summary>
    bool CanStartNextTask(bool sendNotification)
    {
        MonoTask tmpTask = null;

        if (tasks.Count > 0)
        {
            tmpTask = tasks.Peek();
            while (!tmpTask.IsActive && tasks.Count > 0)
            {
                tasks.Dequeue();
                if (tasks.Count == 0)
                    return true;
                tmpTask = tasks.Peek();
            }

            return tmpTask.CanStart(sendNotification);
        }

        return true;

    }

    #endregion



    #region Unocupied products gathering
    /// <summary>
    /// Returns false if any live product spawned by a finished delivery is absent from the
    /// setOfProducts of every finished delivery, that is, if it is surplus. Destroyed entries are
    /// skipped.
    /// </summary>
    public bool HasOnlyRequiredProducts()
    {
        List<DragableProduct> prdList = new List<DragableProduct>();

        ProductDeliveryTask ct = null;
        List<DragableProduct> tmpProds = new List<DragableProduct>();
        List<ProductDeliveryTask> ctList = new List<ProductDeliveryTask>();


        for (int i = 0; i < finishedBuildTasks.Count; i++)
        {
            if (deliveryTasks.Contains(finishedBuildTasks[i]))
            {
                ct = finishedBuildTasks[i].task as ProductDeliveryTask;

                ctList.Add(ct);

                tmpProds = ct.allProducts;
                for (int j = 0; j < tmpProds.Count; j++)
                {
                    if (!prdList.Contains(tmpProds[j]))
                        prdList.Add(tmpProds[j]);
                }
            }

        }

        bool missing = true;
        for (int i = 0; i < prdList.Count; i++)
        {
            missing = true;
            if (prdList[i] == null)
                continue;

            for (int j = 0; j < ctList.Count; j++)
            {
                if (ctList[j].setOfProducts.Contains(prdList[i]))
                {
                    missing = false;
                    break;
                }
            }

            if (missing)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Counts the surplus objects per product. For example, three surplus planks and one brick give
    /// plank 3 and brick 1; an empty list gives an empty dictionary.
    /// </summary>
    public Dictionary<Product, int> GetUnwantedProductsDict()
    {
        List<DragableProduct> tmpList = new List<DragableProduct>();

        Dictionary<Product, int> tmpResult = new Dictionary<Product, int>();

        tmpList = GetUnwantedProductsList();

        if (tmpList != null)
        {
            for (int i = 0; i < tmpList.Count; i++)
            {
                if (tmpList[i] == null)
                    continue;

                if (tmpResult.ContainsKey(tmpList[i].product))
                {
                    tmpResult[tmpList[i].product]++;
                }
                else
                    tmpResult.Add(tmpList[i].product, 1);
            }
        }

        return tmpResult;
    }

    /// <summary>
    /// Uses the same test as HasOnlyRequiredProducts but returns the surplus objects themselves:
    /// every live product of the finished deliveries, minus those held in any finished delivery's
    /// setOfProducts.
    /// </summary>
    public List<DragableProduct> GetUnwantedProductsList()
    {
        List<DragableProduct> prdList = new List<DragableProduct>();

        ProductDeliveryTask ct = null;
        List<DragableProduct> tmpProds = new List<DragableProduct>();

        List<ProductDeliveryTask> ctList = new List<ProductDeliveryTask>();

        for (int i = 0; i < finishedBuildTasks.Count; i++)
        {
            if (deliveryTasks.Contains(finishedBuildTasks[i]))
            {
                ct = finishedBuildTasks[i].task as ProductDeliveryTask;

                ctList.Add(ct);

                tmpProds = ct.allProducts;
                for (int j = 0; j < tmpProds.Count; j++)
                {
                    if (tmpProds[j] != null && !prdList.Contains(tmpProds[j]))
                        prdList.Add(tmpProds[j]);
                }
            }

        }

        for (int i = 0; i < ctList.Count; i++)
        {
            ct = ctList[i];

            tmpProds = ct.setOfProducts;

            for (int j = 0; j < prdList.Count; j++)
            {
                if (tmpProds.Contains(prdList[j]))
                {
                    prdList.RemoveAt(j--);
                }
            }
        }

        return prdList;
    }
    #endregion
    #region LoadingCoroutine

    /// <summary>
    /// Restores a saved site with events muted. A finished building only spawns its final form on a
    /// Plot. Otherwise it waits for Init, then replays tasks one per frame, initialising, ending
    /// and recording each without paying, until the saved task and queue number are current. It
    /// then restores delivery data, hides old products, initialises and loads the current task, and
    /// restores stats. Finally it reports progress and tells the controller loading is done.
    /// </summary>
    IEnumerator LoadingCoroutine(PlotData pd)
    {
        sendEvents = false;

        if (pd != null)
        {
            constructionID = pd.constructionID;

            if (pd.finishedBuilding)
            {
                if (area == null)
                    area = GetComponentInParent<OnMapArea>();
                
                if (area is Plot)
                    (area as Plot).SpawnFinishedBuilding(false);

                // Returning here skips everything below: sendEvents stays false and
                // FinishedLoadingPlot is not called for a finished building.
                yield break;
            }
            else
            {
                while (!inited)
                {
                    yield return new WaitForEndOfFrame();
                }

                skipsUsed = (byte)pd.skipsUsed;
                // Stops at the saved task and queue number, or when the queue empties, in which
                // case the last task dequeued stays current.
                while (tasks != null && tasks.Count > 0 && currentTask != null && !(currentTask.scriptableObject == pd.currentTask && currentTask.queue == pd.currentTaskQueue && !finished))
                {
                    
                    if (currentTask != null)
                    {
                        currentTask.Init(true);
                        currentTask.End(false);

                        if (finishedBuildTasks != null)
                            finishedBuildTasks.Add(currentTask);
                    }

                    if (tasks.Count == 0)
                        currentTask = null;

                    if (currentTask != null)
                    {
                        currentTask = tasks.Dequeue();
                    }

                    yield return new WaitForEndOfFrame();
                }

                if (currentTask != null)
                {
                    // The replayed tasks' phases are passed as NextTask passes them (GetPrice reads currentPhase).
                    while (!project.phases[currentPhase].tasks.Contains(currentTask.scriptableObject) && project.phases.Length > currentPhase + 1)
                        currentPhase++;
                    currentPhaseStep = project.phases[currentPhase];

                    foreach (var deliveryTask in deliveryTasks)
                    {
                        if (deliveryTask != null)
                        {
                            deliveryTask.LoadVariables(pd);
                            if (deliveryTask.task != null && deliveryTask.task is ProductDeliveryTask)
                                (deliveryTask.task as ProductDeliveryTask).CheckForProducts();
                        }
                    }

                    if (currentTask.task != null && !(currentTask.task is ProductDeliveryTask))
                        HideAllProducts();

                    currentTask.Init(true);

                    loaded = true;

                    currentTask.LoadVariables(pd);
                } else
                    loaded = true;

                // A finished part of a multi-part contract (saved with no current task) ends its
                // last task too, unpaid, and stays finished.
                if (sb != null && pd.currentTask == null)
                {
                    currentTask.End(false);
                    finished = true;
                }

                // Saved stats replace the fresh ones from FinishInit. Missing dictionaries are
                // recreated so later additions and lookups have a target.
                stats = pd.stats;
                if (stats == null)
                {
                    stats = new BuildingStats();
                }

                if (stats.productsDelivered == null)
                    stats.productsDelivered = new Dictionary<string, int>();

                if (stats.moneySpent == null)
                    stats.moneySpent = new Dictionary<string, int>();

                if (stats.tasksIncome == null)
                    stats.tasksIncome = new Dictionary<string, int>();

                if (EventsManager.GetInstance() != null)
                {
                    if (CanSkip(false))
                        EventsManager.GetInstance().EnableSkipp(area);
                    else
                        EventsManager.GetInstance().DisableSkipp(area);
                }

                if (area != null && currentTask.task != null)
                {
                    if (currentTask.task is BuildingGround || currentTask.task is RollingGround)
                    {
                        area.SpawnContener();
                    }
                    else
                        area.DespawnContener();
                }

            }
        }

        if (currentTask != null && currentTask.task != null && currentTask.task is ProductDeliveryTask)
        {
            ProductDeliveryTask tmpProdDelTask = currentTask.task as ProductDeliveryTask;

            if (tmpProdDelTask != null)
            {
                currentTaskDonePercentage = tmpProdDelTask.GetProgress();
            }
        }

        SendTaskProgressEvent();

        sendEvents = true;
        StartCoroutine("RefreshQuestTarget");
        GameController.getInstance().FinishedLoadingPlot(area);


    }
    #endregion

    #region Utils


    /// <summary>
    /// Remaining need for a product: required minus delivered, taken from the first delivery task
    /// that lists it. For example, 20 required and 14 delivered give 6, and over-delivery gives a
    /// negative number. A product in no delivery task returns 0 if deliverable, otherwise the
    /// project's full requirement.
    /// </summary>
    public int GetProductRequiredAmount(Product prod)
    {
        foreach (var bt in deliveryTasks)
        {
            ProductDeliveryTask dt = bt.GetComponentInChildren<ProductDeliveryTask>();

            if (dt != null)
            {
                for (int i = 0; i < dt.products.Count; i++)
                {
                    if (dt.products[i] == prod)
                        return dt.requiredAmount[i] - dt.deliveredAmount[i];
                }
            }
        }

        if (prod.deliverable)
            return 0;

        return project.GetProductRequiredAmount(prod);
    }

    /// <summary>
    /// Resets every non-delivery task and leaves delivered stock untouched.
    /// </summary>
    public void ResetGroundLevel()
    {
        for (int i = 0; i < allTasks.Count; i++)
        {
            if (!deliveryTasks.Contains(allTasks[i]))
            allTasks[i].Reset();
        }
    }

    public void StartBuilding()
    {

    }

    /// <summary>
    /// A building with a project but no OnMapArea above it initialises itself with the Standard
    /// parcel type, not as a preview.
    /// </summary>
    void Start()
    {
        if(area == null)
            area = GetComponentInParent<OnMapArea>();
        
        if (project!=null && GetComponentInParent<OnMapArea>()==null)
        {
            Init(PlotObject.ParcelType.Standard,project, currID, false);
        }
    }

    #endregion


    #region SkippingTasks

    /// <summary>
    /// Schedules an advance with skip set, which NextTask passes on to End. The skip is counted as
    /// soon as it is scheduled.
    /// </summary>
    public void SkipTask(bool debugSkipp=false)
    {
        if (CanSkip(debugSkipp))
        {
            StartCoroutine("NextTaskDelayed", true);
            skipsUsed++;

        }
    }

    public bool CanSkip(bool debugSkipp=false)
    {
		if (debugSkipp) 
		{
			return true;
		}
        return true;  
    }

    #endregion

    /// <summary>
    /// Sends the current progress directly, without the sendEvents check or the 0–1 clamp used by
    /// CallTaskEvent.
    /// </summary>
    public void SendTaskProgressEvent()
    {
        EventsManager.GetInstance().ConstructionProgressFun(constructionID, currentTaskDonePercentage, currentTask.scriptableObject);
    }

    bool refreshingQuestTarget = false;

    /// <summary>
    /// Runs once a second until CallFinishedEvent stops it. It asks the current task for its quest
    /// target and uses the area instead when the target is the building itself. While this site is
    /// selected and the GUI is loaded, it re-routes map navigation when the target is more than 2
    /// units from the current destination, unless the player chose a custom target. Vehicle targets
    /// stop navigation instead. Targets within twice size of the site get twice size as their stop
    /// distance; others get 17.
    /// </summary>
    IEnumerator RefreshQuestTarget()
    {
        if (refreshingQuestTarget)
            yield return null;

        refreshingQuestTarget = true;

        WaitForSeconds waitASecond = new WaitForSeconds(1);

        while (true)
        {
            if (currentTask != null && gameObject.activeSelf)
            {
                questTarget = currentTask.SetQuestTarget();

                if (area != null)
                {
                    if (questTarget == transform)
                        questTarget = area.transform;

                    area.questTarget = questTarget;
                }


                if (questTarget != null && GameController.getInstance().currentSelectedConsruction == area && MapNavigation.GetInstance() != null && GameController.getInstance().isGUILoaded)
                {

                    Vehicle v = questTarget.GetComponent<Vehicle>();

                    if (MapNavigation.GetInstance().GetDestinationPoint() != questTarget.transform.position && !MapNavigation.GetInstance().isCustomTarget)
                    {
                        if (v == null)
                        {
                            if (Vector3.Distance(MapNavigation.GetInstance().GetDestinationPoint(), questTarget.transform.position) > 2)
                            {


                                if (Vector3.Distance(questTarget.position, area.transform.position) < size * 2)
                                {
                                    MapNavigation.GetInstance().minDistanceToTarget = size * 2;
                                }
                                else
                                    MapNavigation.GetInstance().minDistanceToTarget = 17;

                                MapNavigation.GetInstance().StopNavigation();

                                if (GameController.getInstance().currentVehicle != null && !GameController.getInstance().currentVehicle.isStationary)
                                    MapNavigation.GetInstance().StartNavigation(questTarget.transform.position, true);
                                else
                                    MapNavigation.GetInstance().StopNavigation();
                            }
                        }
                        else
                        {
                            MapNavigation.GetInstance().StopNavigation();
                        }
                    }

                    EventsManager.GetInstance().SelectedTargetMapIconPoint(questTarget);
                }
            }
        
            yield return waitASecond;
        }
    }


    #region Statistics stuff

    /// <summary>
    /// Rebuilds productsDelivered from products, keyed by product name, so names must be unique
    /// among delivered products.
    /// </summary>
    public void RefreshStats()
    {
        if (stats == null)
        {
            stats = new BuildingStats();
        }

        stats.productsDelivered = new Dictionary<string, int>();

        if (products != null)
        {
            foreach (var prod in products.Keys)
            {
                if (prod != null)
                    stats.productsDelivered.Add(prod.name, products[prod]);
            }
        }
    }

    /// <summary>
    /// Builds a snapshot whose dictionaries are the same objects as those in stats. Dirt dug is
    /// read live from the ground while digging is current, the current cement task's received cargo
    /// is added to cement used, and timeSpent gains the seconds since saveTimestamp. For example,
    /// 600 saved plus 90 elapsed gives 690.
    /// </summary>
    public BuildingStats GetCurrentBuildingStats()
    {
        RefreshStats();

        BuildingStats result = new BuildingStats();

        result.productsDelivered = stats.productsDelivered;
        result.moneySpent = stats.moneySpent;
        result.cementUsed = stats.cementUsed;
        result.tasksIncome = stats.tasksIncome;
        if (currentTask.task == ground)
            result.dirtDug = ground.currentDugAmount;
        else
            result.dirtDug = stats.dirtDug;

        if (currentTask.task is CementParentGround)
            result.cementUsed += (currentTask.task as CementParentGround).receivedCargo;

        result.timeSpent = stats.timeSpent + (int)(System.DateTime.Now - saveTimestamp).TotalSeconds;

        return result;
    }

    /// <summary>
    /// Adds the cost under the formatted delivery message, so repeated deliveries of the same
    /// object to the same parcel are summed.
    /// </summary>
    public void AddMoneySpentToStats(string deliveredObject, int cost)
    {
        string msg = GetDeliveryMsg(deliveredObject);

        if (stats == null)
            stats = GetCurrentBuildingStats();

        if (stats.moneySpent == null)
            stats.moneySpent = new Dictionary<string, int>();

        if (stats.moneySpent.ContainsKey(msg))
            stats.moneySpent[msg] += cost;
        else
            stats.moneySpent.Add(msg, cost);
    }

    /// <summary>
    /// Formats the configured delivery message with the delivered object as the first argument and
    /// the parcel name as the second. Without an area, plot object or configuration, it falls back
    /// to fixed text.
    /// </summary>
    string GetDeliveryMsg(string deliveredObject)
    {
        if (area != null && area.plotObj != null && GameController.getInstance().environmentConfiguration != null)
        {
            return string.Format(GameController.getInstance().environmentConfiguration.deliveryMessage, deliveredObject, area.plotObj.parcelName);
        }

        return "Delivered products to the construction site";
    }

    /// <summary>
    /// Records the crane as delivered and books the configured crane delivery price as spending.
    /// </summary>
    public void CraneDelivered(VehicleObject crane)
    {
        hasCraneBeenDelivered = true;
        AddMoneySpentToStats(crane.vehicleName, GameController.getInstance().environmentConfiguration.craneDeliveryPrice);
    }
    #endregion

    /// <summary>
    /// Spawn point from the first delivery task that lists the product, or the zero vector if none
    /// does.
    /// </summary>
    public Vector3 GetProductSpawnPoint(Product prod)
    {
        for (int i = 0; i < deliveryTasks.Count; i++)
        {
            if ((deliveryTasks[i].task as ProductDeliveryTask).products.Contains(prod))
            {
                return (deliveryTasks[i].task as ProductDeliveryTask).GetSpawnPoint(prod);
            }
        }

        return new Vector3();
    }
}
