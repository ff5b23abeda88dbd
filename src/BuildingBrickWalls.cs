/*
 * Runs a brick-wall building stage in which each delivered brick raises the walls by lowering an
 * alpha cutoff on their materials, and box colliders grow with the same progress. OnEnable sets
 * build from the parent Building. Init then shows the needed bricks, turns on a spaced subset of
 * triggers, sets the starting cutoff and finds the delivery task and index that hold the brick
 * product. BricksDelivered counts a brick, hands it to that task and starts the Building
 * coroutine, which steps the cutoff toward a target set by the delivered count. LoadVariables
 * jumps straight to a saved state, Finish forces the completed look and credits skipped bricks,
 * and GetQuestTarget picks where to guide the player next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingBrickWalls : BuildingTask
{
    /// <summary>
    /// Bricks counted so far; each BricksDelivered call adds one and the cutoff target is derived
    /// from it, and a value above zero at Init starts the wall animation at once.
    /// </summary>
    public float deliveredAmount = 0f;
    /// <summary>
    /// Only written by LoadVariables, where it is set to the saved delivered count.
    /// </summary>
    private float usedAmount = 0f;
    [Header("BuildingBrickWalls")]
    public float requiredBricksAmount = 2f;
    public Product bricksSO;

    private bool run;

    /// <summary>
    /// Filled in Awake from every child trigger, replacing anything assigned in the inspector.
    /// </summary>
    public BuildingBricksTrigger[] bricksTriggers;

    /// <summary>
    /// Found in Init by searching the building's delivery tasks for bricksSO; BricksDelivered,
    /// LoadVariables and Finish all update its counters at bricksProductIndex.
    /// </summary>
    public ProductDeliveryTask prodDelTask;

    public GameObject[] walls;
    /// <summary>
    /// Per-wall material instances, filled only when singleMat is false.
    /// </summary>
    private Material[] wallMaterials;
    private bool canRun = true;
    public GameObject completeWalls;
    public GameObject foundation;

    /// <summary>
    /// Kiedy shader przestaje zmieniac 
    /// </summary>
    [Tooltip("Kiedy shader przestaje zmieniac ")]
    public float finishedWallMark = 0.65f;

    /// <summary>
    /// When true, all walls share bricksMaterial and lintelMaterial and move together; when false,
    /// Init gives each wall its own material instance.
    /// </summary>
    [Tooltip("SingleMat ma mniej drawcalli")]
    public bool singleMat = true;
    [Header("SingleMat")]
    public Material bricksMaterial;
    public Material lintelMaterial;
    /// <summary>
    /// Cutoff drop per coroutine pass; with the defaults, going from 0.65 down to 0.325 takes 11
    /// passes of 0.1 s each.
    /// </summary>
    public float speedFactor = 0.03f;

    //multimat
    float[] offsets;
    /// <summary>
    /// Upper bound of the random extra cutoff each wall starts with in multi-material mode, so the
    /// walls begin at different heights.
    /// </summary>
    [Header("MultiMat")]
    public float maxOffset = 0.3f;

    /// <summary>
    /// In Finish, true swaps the walls for completeWalls; false keeps the walls visible.
    /// </summary>
    public bool hideFinishedWalls = true;    
    [Tooltip("Ile ma czekac po kazdej petli")]
    public float timeDelay = 0.1f;

    /// <summary>
    /// Cached ID of the "_Cutoff" shader property, set in Awake and used for every material read
    /// and write.
    /// </summary>
    private int propertyIndex;
    /// <summary>
    /// Position of bricksSO in the delivery task's product list; its delivered and used counters
    /// are indexed with it.
    /// </summary>
    private int bricksProductIndex;

    bool finish = true;
    public bool finishedTask = false;

    /// <summary>
    /// Optional; when it reports vehicles inside, Building waits for them to leave before changing
    /// the walls.
    /// </summary>
    VehicleCounter vehicles;

    int currentIndex = 0;

    /// <summary>
    /// Copied from the parent MonoTask in Awake and used as the key into the saved bricks
    /// dictionary in LoadVariables.
    /// </summary>
    [HideInInspector]
    public byte monoTaskQueue;

    //Mesh wall collider
    [Header("Collidery")]
    public BoxCollider[] wallColliders;
    /// <summary>
    /// Progress p moves each collider's center linearly from this height to targetColliderHeight
    /// and its height from 0 to targetColliderSize; with the defaults, p = 0.5 gives a center of
    /// 0.225 and a height of 1.3.
    /// </summary>
    public float startColliderHeight = -0.35f;
    public float targetColliderHeight = 0.8f;
    public float targetColliderSize = 2.6f;

    /// <summary>
    /// Bricks farther than this from the task are ignored when GetQuestTarget looks for a nearby
    /// loose brick.
    /// </summary>
    public float minBrickDistFromTask = 30f;
    /// <summary>
    /// Reset to float.MaxValue at the start of each GetQuestTarget call.
    /// </summary>
    private float closestBrickDist = float.MaxValue;

    #region Unity functions

    /// <summary>
    /// Prepares the idle state before the task starts: shared materials at the starting cutoff, and
    /// triggers, colliders and walls all hidden. monotask is taken from a parent when unassigned,
    /// and its queue must be readable here.
    /// </summary>
    void Awake()
    {
        propertyIndex = Shader.PropertyToID("_Cutoff");
        vehicles = GetComponentInChildren<VehicleCounter>();

        if (monotask == null)
        {
            monotask = this.GetComponentInParent<MonoTask>();
        }

        monoTaskQueue = monotask.queue;
        
        // The shared materials are assets used by every renderer that references them, so their
        // cutoff is reset here and again in Init.
        bricksMaterial.SetFloat(propertyIndex, finishedWallMark);
        lintelMaterial.SetFloat(propertyIndex, finishedWallMark);

        //Bricks bawienie sie z Triggerami

        bricksTriggers = this.GetComponentsInChildren<BuildingBricksTrigger>();
        //jeszcze nie teraz
        BrickTriggersSetActive(false);

        // Colliders stay disabled until Init enables them at zero height; null entries are
        // skipped.
        if (wallColliders.Length > 0)
        {
            for (int i = 0; i < wallColliders.Length; i++)
            {
                if (wallColliders[i] != null)
                {
                    wallColliders[i].enabled = false;
                }
            }
        }

        foreach (GameObject go in walls)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Applies status to an evenly spaced subset of triggers, one per required brick, and
    /// deactivates all the others. The spacing is the trigger count divided by
    /// requiredBricksAmount, rounded up: 6 triggers for 2 bricks gives 3, so triggers 0 and 3
    /// follow status, while 1 trigger for 2 bricks gives 1. With no triggers the loop never runs,
    /// so a zero spacing is never used.
    /// </summary>
    void BrickTriggersSetActive(bool status)
    {
        int remainderindex = (int)Mathf.Ceil(bricksTriggers.Length / requiredBricksAmount);

        for(int i = 0; i < bricksTriggers.Length; i++)
        {

            if (i % remainderindex == 0)
                bricksTriggers[i].gameObject.SetActive(status);
            else
                bricksTriggers[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears only the triggers that are active in the hierarchy.
    /// </summary>
    void BrickTriggersClear()
    {
        for (int i = 0; i < bricksTriggers.Length; i++)
        {
            if (bricksTriggers[i].gameObject.activeInHierarchy)
            {
                bricksTriggers[i].Clear();
            }
        }
    }

    /// <summary>
    /// Starts the stage; build must already be set, which OnEnable does.
    /// </summary>
    public override void Init()
    {
        // The shown count is rounded up, so a requirement of 1.5 shows 2 bricks.
        build.ShowProducts(bricksSO, Mathf.CeilToInt(requiredBricksAmount));

        //Bricks triggers
        BrickTriggersSetActive(true);

        if(foundation != null)
        {
            foundation.SetActive(true);
        }

        isActive = true;
        base.Init();

        // Both arrays are sized to walls in either mode but filled only in multi-material mode.
        wallMaterials = new Material[walls.Length];
        offsets = new float[walls.Length];

        bricksMaterial.SetFloat(propertyIndex, finishedWallMark);
        lintelMaterial.SetFloat(propertyIndex, finishedWallMark);

        for (int i = 0; i < walls.Length; i++)
        {
            if (!singleMat)
            {
                // Renderer.material returns a per-renderer instance, so each wall gets its own
                // cutoff and a random head start of up to maxOffset. The walls are still hidden
                // (Awake), so the search includes inactive objects.
                wallMaterials[i] = walls[i].GetComponentInChildren<Renderer>(true).material;
                wallMaterials[i].SetFloat(propertyIndex, finishedWallMark + Random.Range(0, maxOffset));
                // Each delivered brick lowers a wall's target cutoff by this much: 0.65 / 2 gives
                // 0.325, so two bricks bring the target to 0.
                offsets[i] = finishedWallMark / requiredBricksAmount;
            }
        }


        //Pokazuje kolidery przy starcie
        for (int i = 0; i < wallColliders.Length; i++)
        {
            // Each collider starts flat at startColliderHeight and grows as Building computes
            // progress.
            if (wallColliders[i] != null)
            {
                wallColliders[i].enabled = true;
                wallColliders[i].size = new Vector3(wallColliders[i].size.x, 0, wallColliders[i].size.z);
                wallColliders[i].center = new Vector3(wallColliders[i].center.x, startColliderHeight, wallColliders[i].center.z);
            }
        }

        run = true;

        // A positive count here means bricks were already recorded, so the walls animate up to
        // them without waiting for a new delivery.
        if(deliveredAmount > 0)
        {
            StartCoroutine("Building");
        }

        // The collider loops in Building, LoadVariables and Finish run over this count.
        loopCountColliders = (byte)wallColliders.Length;

        // The break leaves only the inner loop, so when several delivery tasks list bricksSO, the
        // last one searched is kept.
        for (int i = 0; i < build.deliveryTasks.Count; i++)
        {
            for (int j = 0; j < (build.deliveryTasks[i].task as ProductDeliveryTask).products.Count; j++)
            {
                if ((build.deliveryTasks[i].task as ProductDeliveryTask).products[j] == bricksSO)
                {
                    prodDelTask = build.deliveryTasks[i].task as ProductDeliveryTask;
                    bricksProductIndex = j;
                    break;
                }
            }
        }
    }

    private void OnEnable()
    {
        build = this.GetComponentInParent<Building>();
    }

    #endregion

    /// <summary>
    /// Called for each brick snapped at the site. Setting run before starting the coroutine
    /// matters: if Building is already running, the new call exits at its guard, and the running
    /// loop keeps going because run is true again, now aiming at the higher target.
    /// </summary>
    public void BricksDelivered(DragableProduct currentProduct)
    {
        run = true;
        ++deliveredAmount;
        currentProduct.Disconnect();
        prodDelTask.AddProduct(currentProduct);
        // The brick counts as used on the delivery task right away.
        ++prodDelTask.usedAmount[bricksProductIndex];
        StartCoroutine("Building");

        // Only the first active trigger that still accepts a brick is snapped and disabled per
        // delivery.
        for (int i = 0; i < bricksTriggers.Length; i++)
        {
            if(bricksTriggers[i].gameObject.activeInHierarchy && bricksTriggers[i].state == BuildingBricksTrigger.ProductSnappState.canSnapp)
            {
                bricksTriggers[i].SnappAndDisable();
                break;
            }
        }
    }

    private byte loopCountColliders;

    bool isActive = false;
    /// <summary>
    /// Shared by Building and LoadVariables; depending on the step it holds either a cutoff or a
    /// progress fraction.
    /// </summary>
    float tmp;

    /// <summary>
    /// Ensures only one Building coroutine runs; later StartCoroutine calls return at once.
    /// </summary>
    bool isRunning = false;
    /// <summary>
    /// Animates the walls toward the cutoff set by deliveredAmount, one speedFactor step every
    /// timeDelay seconds, and stops after a pass that makes no step.
    /// </summary>
    IEnumerator Building()
    {
        if (isRunning)
        {
            yield break;
        }

        isRunning = true;

        while (!canRun)
        {
            yield return new WaitForEndOfFrame();
        }

        tmp = 0;

        // Leftover trigger state is cleared and the walls are shown before the first step.
        BrickTriggersClear();

        foreach (GameObject go in walls)
        {
            go.SetActive(true);
        }

        while (run)
        {
            // Cleared at the start of each pass; a pass that moves a cutoff sets it again, and
            // BricksDelivered can set it while the coroutine waits.
            run = false;
            // Vehicles inside the site are asked to move through the event, and building pauses
            // until the counter reads zero.
            if (vehicles != null && vehicles.count > 0)
            {
                MgEvents<MgEventVoid>.instance["MoveVehicleOutOfTheWay"].Run();

                while (vehicles.count > 0)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            if (!singleMat)
            {
                for (int i = 0; i < wallMaterials.Length; i++)
                {
                    tmp = wallMaterials[i].GetFloat(propertyIndex);
                    // The target is finishedWallMark minus one offset per delivered brick, clamped
                    // to at most 1. A wall steps only while its cutoff is above zero and above
                    // that target. For example, with 0.65, 2 bricks required and 1 delivered the
                    // target is 0.325, and a wall at 0.5 steps to 0.47.
                    if (tmp > 0 && tmp > Mathf.Clamp(tmp - speedFactor, finishedWallMark - offsets[i] * deliveredAmount, 1))
                    {
                        wallMaterials[i].SetFloat(propertyIndex, Mathf.Clamp(tmp - speedFactor, finishedWallMark - offsets[i] * deliveredAmount, 1));

                        if (wallMaterials[i].GetFloat(propertyIndex) > 0)
                        {
                            finish = false;
                        }
                        // Progress uses the cutoff read before this step, as (mark - cutoff) /
                        // mark clamped to 0..1.
                        tmp = Mathf.Clamp01(finishedWallMark - tmp) / finishedWallMark;
                        run = true;
                    }
                    else
                    {
                        tmp = Mathf.Clamp01(finishedWallMark - tmp) / finishedWallMark;
                    }
                }

                // In this mode the colliders follow the progress of the last wall in the array.
                for (byte i = 0; i < loopCountColliders; i++)
                {
                    wallColliders[i].center = new Vector3(wallColliders[i].center.x, Mathf.Lerp(startColliderHeight, targetColliderHeight, tmp), wallColliders[i].center.z);
                    wallColliders[i].size = new Vector3(wallColliders[i].size.x, Mathf.Lerp(0f, targetColliderSize, tmp), wallColliders[i].size.z);
                }
            }

            else
            {
                // The single-material target is finishedWallMark * (1 - delivered / required):
                // with 0.65, 1 of 2 bricks gives 0.325 and 2 of 2 gives 0. The cutoff moves down
                // by speedFactor but never below that target.
                tmp = bricksMaterial.GetFloat(propertyIndex);

                //hax
                if (tmp > 0 && tmp > Mathf.Clamp(tmp - speedFactor, finishedWallMark * (1 - deliveredAmount / requiredBricksAmount), 1))
                {
                    bricksMaterial.SetFloat(propertyIndex, Mathf.Clamp(tmp - speedFactor, finishedWallMark * (1 - deliveredAmount / requiredBricksAmount), 1));
                    // The lintel copies the bricks cutoff so both rise together.
                    lintelMaterial.SetFloat(propertyIndex, bricksMaterial.GetFloat(propertyIndex));                    
                    
                    if (bricksMaterial.GetFloat(propertyIndex) > 0)
                    {
                        finish = false;
                    }
                    // Progress uses the pre-step cutoff; a cutoff of 0.325 gives (0.65 - 0.325) /
                    // 0.65 = 0.5.
                    tmp = Mathf.Clamp01(finishedWallMark - tmp) / finishedWallMark;

                    if (wallColliders.Length > 0)
                    {
                        for (int i = 0; i < wallColliders.Length; i++)
                        {
                            wallColliders[i].center = new Vector3(wallColliders[i].center.x, Mathf.Lerp(startColliderHeight, targetColliderHeight, tmp), wallColliders[i].center.z);
                            wallColliders[i].size = new Vector3(wallColliders[i].size.x, Mathf.Lerp(0f, targetColliderSize, tmp), wallColliders[i].size.z);
                        }
                    }

                    run = true;
                }
                else
                {
                    tmp = Mathf.Clamp01(finishedWallMark - tmp) / finishedWallMark;
                    // No step was possible, so the loop ends after this pass's delay.
                    run = false;
                }
            }

            // The wait also lets BricksDelivered set run again before the loop condition is
            // checked.
            yield return new WaitForSeconds(timeDelay);
        }

        if (tmp <= 0)
        {
            JobProgress(1f);
        }
        else
        {
            JobProgress(tmp);
        }

        // Cleared only at the end, so deliveries made during the run are absorbed by the loop
        // instead of starting a second coroutine.
        isRunning = false;
    }

    /// <summary>
    /// Restores a saved stage without animation by writing the target cutoff directly. It reads
    /// wallMaterials, offsets, prodDelTask, bricksProductIndex and loopCountColliders, which are
    /// all set by Init, so Init must run first.
    /// </summary>
    public override void LoadVariables(PlotData pd)
    {

        for (byte i = 0; i < walls.Length; i++)
        {
            walls[i].SetActive(true);
        }

        // The saved brick count is keyed by this task's queue value.
        deliveredAmount = pd.bricksDict[monoTaskQueue];
        usedAmount = deliveredAmount;
        // The saved delivered total is added to the delivery task's counter rather than replacing
        // it.
        prodDelTask.deliveredAmount[bricksProductIndex] += (int)pd.deliveredBricks;

        if (!singleMat)
        {
            for (int i = 0; i < walls.Length; i++)
            {
                wallMaterials[i].SetFloat(propertyIndex, finishedWallMark - offsets[i] * deliveredAmount);

                if (wallMaterials[i].GetFloat(propertyIndex) > 0)
                {
                    finish = false;
                }
                tmp = ((finishedWallMark - finishedWallMark) - offsets[i] * deliveredAmount) / finishedWallMark;
                run = true;
            }
        }

        else
        {
            // Same target formula as Building: 1 of 2 bricks gives 0.325.
            tmp = finishedWallMark * (1 - (deliveredAmount / requiredBricksAmount));
            bricksMaterial.SetFloat(propertyIndex, tmp);
            lintelMaterial.SetFloat(propertyIndex, tmp);

            if(bricksMaterial.GetFloat(propertyIndex) > 0)
            {
                finish = false;
            }

            tmp = (finishedWallMark - tmp) / finishedWallMark;

            if (wallColliders.Length > 0)
            {
                for (int i = 0; i < wallColliders.Length; i++)
                {
                    wallColliders[i].center = new Vector3(wallColliders[i].center.x, Mathf.Lerp(startColliderHeight, targetColliderHeight, tmp), wallColliders[i].center.z);
                    wallColliders[i].size = new Vector3(wallColliders[i].size.x, Mathf.Lerp(0f, targetColliderSize, tmp), wallColliders[i].size.z);
                }
            }

            run = true;
        }
        

        
        // In multi-material mode, collider progress comes from the first wall's cutoff and
        // replaces the value computed in the loop above.
        if (!singleMat)
            tmp = (finishedWallMark - wallMaterials[0].GetFloat(propertyIndex)) / finishedWallMark;

        for (byte i = 0; i < loopCountColliders; i++)
        {
            wallColliders[i].center = new Vector3(wallColliders[i].center.x, Mathf.Lerp(startColliderHeight, targetColliderHeight, tmp), wallColliders[i].center.z);
            wallColliders[i].size = new Vector3(wallColliders[i].size.x, Mathf.Lerp(0f, targetColliderSize, tmp), wallColliders[i].size.z);
        }

        // One active trigger is snapped again per brick already delivered (inactive ones are
        // passed over). This happens only when the count fits the trigger array.
        if(deliveredAmount <= bricksTriggers.Length)
        {
            for(int i = 0, snapped = 0; i < bricksTriggers.Length && snapped < deliveredAmount; i++)
            {
                if (bricksTriggers[i].gameObject.activeInHierarchy)
                {
                    bricksTriggers[i].Init();
                    bricksTriggers[i].SnappAndDisable();
                    snapped++;
                }
            }
        }

        JobProgress(tmp);
    }



    /// <summary>
    /// Shows the finished look: completeWalls on and every child renderer's material cutoff at 0,
    /// the same fully built value Finish uses. Renderer.material returns per-renderer instances, so
    /// the shared brick and lintel assets are not changed here.
    /// </summary>
    public override void Preview()
    {
        completeWalls.SetActive(true);
        Renderer[] r = this.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in r)
        {
            renderer.material.SetFloat(propertyIndex, 0);
        }
    }

    public override void PrepareToPreview()
    {
        base.PrepareToPreview();
        foreach (GameObject go in walls)
        {
            go.SetActive(false);
        }
    }


    /// <summary>
    /// Returns the visuals to the unbuilt start: shared cutoffs back to finishedWallMark, walls
    /// shown and completeWalls hidden. Counters and triggers are left as they are.
    /// </summary>
    public override void ResetTask(Building build = null)
    {
        this.bricksMaterial.SetFloat(this.propertyIndex, this.finishedWallMark);
        this.lintelMaterial.SetFloat(this.propertyIndex, this.finishedWallMark);

        foreach (GameObject go in this.walls)
        {
            go.SetActive(true);
        }

        if(this.completeWalls != null)
        {
            this.completeWalls.SetActive(false);
        }
    }

    /// <summary>
    /// Forces the completed state whether or not the bricks were delivered.
    /// </summary>
    public override void Finish(bool skippded = false)
    {
        //Zabezpiecza przed niezakończonymi rzeczami
        BrickTriggersClear();
        // Triggers are cleared first and then all hidden, because the spacing rule deactivates
        // every trigger it passes over.
        BrickTriggersSetActive(false);

        finishedTask = true;

        bricksMaterial.SetFloat(propertyIndex, 0);
        lintelMaterial.SetFloat(propertyIndex, 0);

        for (int i = 0; i < walls.Length; i++)
        {
            if (!singleMat)
                wallMaterials[i].SetFloat(propertyIndex, 0);

            if (hideFinishedWalls)
            {
                walls[i].SetActive(false);
            }
            else
            {
                walls[i].SetActive(true);
            }
        }

        // Colliders jump straight to full height and size.
        for (byte i = 0; i < loopCountColliders; i++)
        {
            wallColliders[i].center = new Vector3(wallColliders[i].center.x, targetColliderHeight, wallColliders[i].center.z);
            wallColliders[i].size = new Vector3(wallColliders[i].size.x, targetColliderSize, wallColliders[i].size.z);
        }

        if (hideFinishedWalls)
        {
            completeWalls.SetActive(true);
        }

        if (skippded)
        {
            // Skipping credits the full requirement, capped at the task's total: with 3 delivered,
            // 2 required here and a total of 4, the count becomes min(5, 4) = 4, and progress 4 /
            // 4 = 1 is reported to the building.
            prodDelTask.deliveredAmount[bricksProductIndex] = (int)Mathf.Clamp(requiredBricksAmount + prodDelTask.deliveredAmount[bricksProductIndex], 0, prodDelTask.requiredAmount[bricksProductIndex]);
            prodDelTask.usedAmount[bricksProductIndex] += (int)requiredBricksAmount;
            build.DeliveryProgress(prodDelTask.scriptableObject, bricksSO, (float)prodDelTask.deliveredAmount[bricksProductIndex] / prodDelTask.requiredAmount[bricksProductIndex]);
        }
    }

    /// <summary>
    /// Chooses what the player should be pointed at next; without a delivery task, the base target
    /// is used.
    /// </summary>
    public override Transform GetQuestTarget()
    {
        if (prodDelTask == null)
        {
            return base.GetQuestTarget();
        }

        // Collects the vehicles for which IsRequiredVehicle holds.
        List<Vehicle> vehicles = new List<Vehicle>();

        //Vehiles
        for (int i = 0; i < GameController.getInstance().vehiclesList.Count; i++)
        {
            if (IsRequiredVehicle(GameController.getInstance().vehiclesList[i]))
            {
                vehicles.Add(GameController.getInstance().vehiclesList[i]);
            }
        }

        //Current vehicle
        Vehicle current = GameController.getInstance().currentVehicle;
        closestBrickDist = float.MaxValue;
        DragableObject closestBrick = null;

        for (int i = 0; i < GameController.getInstance().productsList.Count; i++)
        {
            // A brick already on a vehicle decides at once: the site if it is on the current
            // vehicle, otherwise the current vehicle's transform.
            if (GameController.getInstance().productsList[i].product == bricksSO)
            {
                if (GameController.getInstance().productsList[i].connectedVehicle != null)
                {
                    if (GameController.getInstance().productsList[i].connectedVehicle == current)
                    {
                        return transform;
                    }
                    else
                    {
                        return current.transform;
                    }
                }

                //sprawdzanie odleglosci do bloczka2 - jesli ktorys ma odleglosc mniejsza od 30 to robi matme do tamtego bloczka

                float tmp = Vector3.Distance(transform.position, GameController.getInstance().productsList[i].transform.position);
                // Only bricks within minBrickDistFromTask of the site count, and the nearest one
                // wins.
                if (tmp < minBrickDistFromTask && tmp < closestBrickDist)
                {
                    closestBrick = GameController.getInstance().productsList[i];
                    closestBrickDist = tmp;
                }
            }

        }

        // A nearby loose brick calls for the first required non-transport connecting vehicle: the
        // brick if the player already drives it, otherwise that vehicle.
        if (closestBrick != null)
        {
            //Vehiles
            for (int i = 0; i < vehicles.Count; i++)
            {
                if (vehicles[i] is ConnectingVehicle && !(vehicles[i] as ConnectingVehicle).isTransportVehicle)
                {
                    if (vehicles[i] == current)
                    {
                        return closestBrick.transform;
                    }
                    else
                    {
                        return vehicles[i].transform;
                    }
                }
            }
        }
        else
        {
            // With no brick nearby, the first transport vehicle is used instead: if it is the
            // current vehicle, the target is the first store that stocks bricksSO, and if no store
            // does, the search moves on to later vehicles.
            for (int i = 0; i < vehicles.Count; i++)
            {
                if (vehicles[i] is ConnectingVehicle && (vehicles[i] as ConnectingVehicle).isTransportVehicle)
                {
                    if (vehicles[i] == current)
                    {
                        for (int j = 0; j < GameController.getInstance().stores.Count; j++)
                            if (GameController.getInstance().stores[j].productsStore.products.Contains(bricksSO))
                                return GameController.getInstance().stores[j].transform;
                    }
                    else
                    {
                        return vehicles[i].transform;
                    }
                }
            }
        }


        return base.GetQuestTarget();
    }
}
