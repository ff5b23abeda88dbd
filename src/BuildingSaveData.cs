/*
 * Snapshots a building's construction progress into a PlotData so it can be saved. PackData is the
 * entry point. When the caller passes null, it creates the PlotData through the ref parameter. It
 * then runs GatherData to refresh the private fields from the Building on this object or its
 * children, and from components in the same hierarchy, and finally copies those fields into the
 * PlotData, turning lists into arrays. GatherData reads only what the current task needs (ground
 * heights, cement layer, snapped pieces, brick walls, bulldozing or rolling counts, roof
 * deliveries) and leaves the rest at defaults or earlier values. It also writes back into the
 * building, adding elapsed seconds to its stats and moving its save timestamp.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingSaveData:MonoBehaviour
{
    #region Variables
    private PlotObject plotSO = null;
    private BuildingProject projectSO = null;
    private QuestProject questProjectSO = null;
    private Building building;
    private float[] buildingGroundVertHeights;           //Array contains all vert heights of Ground Plane
    private float buildingGroundAmountDug;               //Needed if you are in Digging or Rolling Task
    private float buildingGroundAmountDelivered;         //Needed if you are in Delivering Dirt Task. All other states should rely on ground vert heights
    private float[] concreteGroundVertHeights;           //Array contains all vert heights of Ground Plane
    private float[] bulldozingGroundVertHeights;         //Array contains all vert heights of Ground Plane
    private ConstructionTask currentTask;
    private byte currentTaskQueue;
    private int constructionID;
    private bool finished = false;

    private List<SnappableObject> disabledSnappableObjects;
    /// <summary>
    /// movedSnappableObjectsPos and movedSnappableObjectsRot are parallel lists. They hold one
    /// entry per still-active snappable object, in the same order as unsnappedObjects, and are
    /// filled only when the target has savePositions set.
    /// </summary>
    private List<Vector3> movedSnappableObjectsPos;
    private List<Quaternion> movedSnappableObjectsRot;
    private List<string> unsnappedObjects;               //Array contains names of unsnapped objects
    private List<string> snappedObjects;                 //Array contains names of snapped objects

    private List<string> visibleObjects;                 //Array of objects that are consists VisualTarget component, but are disabled in OnLoad.
                                                         // This is a required move to ensure that all visual objects are counted as snapped and not invisible to the player

    private float deliveredBricks;
    /// <summary>
    /// Number of vertices still to roll, taken from BulldozingGround.changedVertsInOther or
    /// RollingGround.changedVerts. It is a ushort because the PlotData reader reads a ushort at
    /// this position.
    /// </summary>
    private ushort amountToRoll;
    private int skillDigging;
    private int skillTransporting;
    private int skillRolling;
    private int skillPickingUp;
    private int skillCementFilling;
    private int skipsUsed;
    private int timeSpent;

    private float cementUsed;
    private float currentPhaseCementUsed;
    //WALLS
    private Plot plot;
    //QUESTS
    private QuestArea questArea;
    /// <summary>
    /// Maps each brick wall's monoTaskQueue to the number of bricks delivered to it, cast to a
    /// byte.
    /// </summary>
    private Dictionary<byte, byte> brickWalls;
    private int[] productsDeliveredToRoof;
    private string staticVehicleConnected;
    private bool statVehDelivered = false;
    private bool craneDelivered;
    #endregion

    public BuildingSaveData() { }
    /// <summary>
    /// Must run before the fields are copied; PackData calls it itself. If no Building is found,
    /// only the array defaults below are touched, so the lists stay null and PackData turns them
    /// into one-element arrays.
    /// </summary>
    public void GatherData()
    {
        // Reset on every call, so a ground or task that is absent this time saves a single zero
        // rather than null or the heights from the previous call.
        concreteGroundVertHeights = new float[1];
        buildingGroundVertHeights = new float[1];   // some kind of initialization to avoid exceptions that may undermine save process
        bulldozingGroundVertHeights = new float[1];
        productsDeliveredToRoof = new int[1];
        // The true argument includes inactive children, so a building whose object is disabled is
        // still found and saved.
        building = GetComponentInChildren<Building>(true);
        if (building != null)
        {
            //Get building data
            building.RefreshStats();
            plot = GetComponentInParent<Plot>();
            OnMapArea oma = building.area;

            // The plot asset comes from the building's own area, or from the nearest OnMapArea
            // above this object when the building has none.
            if (oma != null)
            {
                plotSO = oma.plotObj;
            }
            else
            {
                oma = GetComponentInParent<OnMapArea>();
            }
            if(oma != null)
            {
                //Can be a result of initializing quest project. In this case plotSO is already set and should remain here
                plotSO = oma.plotObj;
            }

            if (plot != null)
            {
                projectSO = plot.project;
            }
            else if (questArea != null)
            {
                questArea = GetComponentInParent<QuestArea>();
                questProjectSO = questArea.currentProject;
            }

            constructionID = building.constructionID;

            //What task we are at right now?
            finished = building.finished;

            // When the building is finished or has no current task, currentTask and
            // currentTaskQueue keep whatever the previous call stored.
            if (!finished && building.currentTask != null)
            {
                currentTask = building.currentTask.scriptableObject;
                currentTaskQueue = building.currentTask.queue;
            }
            skillDigging = building.skillDigging;
            skillTransporting = building.skillTransporting;
            skillRolling = building.skillRolling;
            skillPickingUp = building.skillPickingUp;
            skillCementFilling = building.skillCementFilling;
            skipsUsed = building.skipsUsed;

            Ground buildGround = building.ground;
            //Ground Plane data
            if (buildGround != null)
            {
                if (buildGround.verts != null && buildGround.verts.Length > 0)
                {
                    // Only the z of each vertex is kept, and the array index equals the vertex
                    // index in buildGround.verts. The dug amount is refreshed only when the ground
                    // has vertices.
                    buildingGroundVertHeights = new float[buildGround.verts.Length];
                    for (int i = 0; i < buildGround.verts.Length; i++)
                    {
                        buildingGroundVertHeights[i] = buildGround.verts[i].z;
                    }
                    buildingGroundAmountDug = (buildGround as BuildingGround).currentDugAmount;
                }
            }
            // Unlike the checks below, this tests the monotask itself rather than its task field,
            // because dirt delivery is identified by the DirtDeliveryMonoTask type.
            if (building.currentTask is DirtDeliveryMonoTask)
            {
                buildingGroundAmountDelivered = (building.currentTask as DirtDeliveryMonoTask).deliveredDirtAmount;
            }
            //Concrete Layer data
            if (building.currentTask != null && building.currentTask.task != null && building.currentTask.task is CementParentGround)
            {
                Ground concreteGround = building.currentTask.task as CementParentGround;
                if (concreteGround != null)
                {
                    concreteGroundVertHeights = (concreteGround as CementParentGround).GetVertsHeights();
                    currentPhaseCementUsed = (concreteGround as CementParentGround).receivedCargo;
                }
            }

            // These three name lists are rebuilt on every call. The two transform lists below are
            // created once and cleared only when a snappable task is active, so in other phases
            // they still hold the previous call's entries.
            visibleObjects = new List<string>();
            snappedObjects = new List<string>();
            unsnappedObjects = new List<string>();
            if (movedSnappableObjectsPos == null)
            {
                movedSnappableObjectsPos = new List<Vector3>();
            }
            if (movedSnappableObjectsRot == null)
            {
                movedSnappableObjectsRot = new List<Quaternion>();
            }
            disabledSnappableObjects = new List<SnappableObject>();

            //Snappable objects data
            SnappableTarget st = GetComponentInChildren<SnappableTarget>();
            if (st != null)
            {
                // Snap state is recorded only while the target's task is the building's current
                // task and the target is not finished. In any other phase the name lists are saved
                // empty.
                if (building.currentTask == st.monotask && !st.finished)
                {
                    movedSnappableObjectsPos.Clear();
                    movedSnappableObjectsRot.Clear();

                    if (st.snappableObjects != null && st.snappableObjects.Length > 0)
                    {
                        disabledSnappableObjects = new List<SnappableObject>(st.snappableObjects);
                    }
                    else
                    {
                        disabledSnappableObjects = new List<SnappableObject>();
                    }

                    foreach (SnappableObject sO in disabledSnappableObjects)
                    {
                        if (sO != null)
                        {
                            // An inactive object counts as snapped. visibleObjects receives the
                            // name of the target it snapped onto, or the object's own name when it
                            // has no snapped target.
                            if (!sO.gameObject.activeSelf)
                            {
                                snappedObjects.Add(sO.gameObject.name);
                                if (sO.snappedTarget != null)
                                {
                                    visibleObjects.Add(sO.snappedTarget.name);
                                }
                                else
                                {
                                    visibleObjects.Add(sO.name);
                                }
                            }
                            else
                            {
                                // Because positions are added in the same branch as the names,
                                // entry i of the position and rotation lists belongs to the i-th
                                // name in unsnappedObjects.
                                if (st.savePositions == true)
                                {
                                    movedSnappableObjectsPos.Add(sO.transform.position);
                                    movedSnappableObjectsRot.Add(sO.transform.rotation);
                                }

                                unsnappedObjects.Add(sO.gameObject.name);
                            }
                        }
                    }
                }
            }
            //Walls data
            brickWalls = new Dictionary<byte, byte>();
            // Finished walls add their full required amount, and the wall being worked on adds its
            // partial delivered amount. Example: finished walls needing 40 and 60 bricks plus a
            // current wall with 15 delivered give 115.
            deliveredBricks = 0;
            BuildingBrickWalls[] tempBw = GetComponentsInChildren<BuildingBrickWalls>();
            if (tempBw != null)
            {
                for (byte i = 0; i < tempBw.Length; i++)
                {
                    if (tempBw[i] != null)
                    {
                        // Dictionary.Add throws on a repeated key, so each BuildingBrickWalls
                        // under the building needs its own monoTaskQueue.
                        brickWalls.Add(tempBw[i].monoTaskQueue, (byte)tempBw[i].deliveredAmount);

                        if (tempBw[i].finishedTask)
                        {
                            deliveredBricks += tempBw[i].requiredBricksAmount;
                        }

                        if (building.currentTask != null && building.currentTask.task == tempBw[i])
                        {
                            deliveredBricks += tempBw[i].deliveredAmount;
                        }
                    }
                }
            }
            //Bulldozing ground data
            Ground bGround = GetComponentInChildren<BulldozingGround>();
            // Bulldozing data is taken only when the current task is a BulldozingGround. The
            // heights come from the first BulldozingGround found among the children.
            if (bGround != null && building.currentTask != null && building.currentTask.task != null && building.currentTask.task is BulldozingGround)
            {
                amountToRoll = (building.currentTask.task as BulldozingGround).changedVertsInOther;

                if (bGround.verts != null && bGround.verts.Length > 0)
                {
                    bulldozingGroundVertHeights = new float[bGround.verts.Length];
                    for (int i = 0; i < bGround.verts.Length; i++)
                    {
                        bulldozingGroundVertHeights[i] = bGround.verts[i].z;
                    }
                }
                else
                {
                    bulldozingGroundVertHeights = new float[1];
                }
            }
            // Rolling progress is also pushed into building.stats.dirtRolled, so gathering changes
            // the building and not only this snapshot.
            if (building.currentTask != null && building.currentTask.task is RollingGround)
            {
                if (building.stats != null)
                {
                    building.stats.dirtRolled = (building.currentTask.task as RollingGround).rolledQuantity;
                }

                amountToRoll = (building.currentTask.task as RollingGround).changedVerts;
            }

            if (building.currentTask != null && building.currentTask.task is RoofBuilding)
            {
                // productsDeliveredToRoof is replaced only during a roof task; otherwise the
                // one-element default set at the top of this method is saved.
                productsDeliveredToRoof = (building.currentTask.task as RoofBuilding).deliveredProductsAmounts;
            }
            if (building.stats != null)
            {
                // Adds the seconds since the previous save, then moves the timestamp to now so the
                // next save counts only the new interval. Example: a timestamp 330 seconds old
                // adds 330 to timeSpent.
                building.stats.timeSpent += (int) (DateTime.Now - building.saveTimestamp).TotalSeconds;
            }
            building.saveTimestamp = DateTime.Now;

            // A single space is stored when there is no area or no vehicle. If a vehicle exists
            // but has no vehicleObject, the field keeps its earlier value.
            if (building.area != null && building.area.GetCurrentStaticVehicle() != null)
            {
                if (building.area.GetCurrentStaticVehicle().vehicleObject != null)
                {
                    staticVehicleConnected = building.area.GetCurrentStaticVehicle().vehicleObject.vehicleName;
                }
            }
            else
            {
                staticVehicleConnected = " ";
            }

            if (building != null)
            {
                craneDelivered = building.hasCraneBeenDelivered;
            }
        }
    }
    /// <summary>
    /// Fills pd from a fresh GatherData. Because pd is passed by ref, a null argument is replaced
    /// with a new PlotData that the caller receives, with its plotObject taken from the nearest
    /// parent OnMapArea when there is one.
    /// </summary>
    public void PackData(ref PlotData pd)
    {
        if (pd == null)
        {
            pd = new PlotData();
            OnMapArea oma = GetComponentInParent<OnMapArea>();
            if (oma)
            {
                // PlotData.plotObject accepts a value only while it is unset, which is always the
                // case for this new instance.
                pd.plotObject = oma.plotObj;
            }
        }

        if (pd == null)
        {
            return;
        }
        GatherData();
        pd.concreteVerts = concreteGroundVertHeights;
        pd.groundVerts = buildingGroundVertHeights;
        pd.bulldozingGroundVerts = bulldozingGroundVertHeights;
        pd.currentTask = currentTask;
        pd.currentTaskQueue = currentTaskQueue;
        pd.amountOfDirtDelivered = buildingGroundAmountDelivered;
        pd.amountOfDirtDug = buildingGroundAmountDug;
        pd.constructionID = constructionID;

        // Each null list becomes a one-element array, so the PlotData writer always receives an
        // array. The lists are null when GatherData found no Building.
        if (visibleObjects != null)
        {
            pd.visibleWalls = visibleObjects.ToArray();
        }
        else
        {
            pd.visibleWalls = new string[1];
        }

        if (snappedObjects != null)
        {
            pd.snappable = snappedObjects.ToArray();
        }
        else
        {
            pd.snappable = new string[1];
        }
        if (unsnappedObjects != null)
        {
            pd.unsnapped = unsnappedObjects.ToArray();
        }
        else
        {
            pd.unsnapped = new string[1];
        }

        if (movedSnappableObjectsPos != null)
        {
            pd.unsnappedPos = movedSnappableObjectsPos.ToArray();
        }
        else
        {
            pd.unsnappedPos = new Vector3[1];
        }

        if (movedSnappableObjectsRot != null)
        {
            pd.unsnappedRot = movedSnappableObjectsRot.ToArray();
        }
        else
        {
            pd.unsnappedRot = new Quaternion[1];
        }

        // The dictionary is handed over as the same object. GatherData builds a new one whenever
        // it finds a Building, so later gathers then leave this pd's copy alone.
        pd.bricksDict = brickWalls;
        pd.deliveredBricks = deliveredBricks;
        pd.amountToRoll = amountToRoll;
        pd.productsDeliveredToRoof = productsDeliveredToRoof;
        pd.skillDigging = skillDigging;
        pd.skillTransporting = skillTransporting;
        pd.skillRolling = skillRolling;
        pd.skillPickingUp = skillPickingUp;
        pd.skillCementFilling = skillCementFilling;
        pd.skipsUsed = skipsUsed;
        pd.currentPhaseCementUsed = currentPhaseCementUsed;

        if (building != null)
        {
            // Stats are replaced from GetCurrentBuildingStats after GatherData has updated
            // timeSpent and dirtRolled on the previous stats object. With no building or no stats,
            // an empty BuildingStats is saved.
            building.stats = building.GetCurrentBuildingStats();
        }
        if (building != null && building.stats != null)
        {
            pd.stats = building.stats;
        }
        else
        {
            pd.stats = new BuildingStats();
        }

        pd.staticVehicleConnected = staticVehicleConnected;
        pd.craneDelivered = craneDelivered;
    }
}
