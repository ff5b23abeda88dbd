/** Building manager for special big buildings, which containes more than one building object.
  * Container is excluded from this, because it's a smaller specific object.
 ***/

using UnityEngine;
using System.Collections;

/// <summary>
/// Special site built from several parts, one SpecialBuildingPart per entry in
/// specialProject.prefabsNames.
/// </summary>
public class BigSpecialBuildingManager : SpecialBuilding
{
    /// <summary>
    /// List of special buildings.
    /// </summary>
    private SpecialBuildingPart[] buildings;

    /// <summary>
    /// Terrain variables data for ground with terrain.
    /// Not always used.
    /// </summary>
    public BuildingGroundProxy ground;

    /// <summary>
    /// Scriptble object to hold references for the building which is going to be worked on.
    /// </summary>
    public SpecialBuildingProject specialProject;

    /// <summary>
    /// Offset with which buildings are going to be spawned after the last one.
    /// </summary>
    public Vector3 buildingSpawnOffset = new Vector3(0, 0.38f, 0);
   
    #region UNITY_FUNCTIONS

    // Use this for initialization
    protected override void Start ()
    {
        base.Start();

        //Deactive ground on start if not owned and not finished.
        if (!owned && !finished)
        {
            // The ground stays hidden until the site is claimed. Init shows it.
            ground.gameObject.SetActive(false);
        }
	}

    #endregion

    /// <summary>
    /// Writes all the required variables to the PlotData instance,
    /// and loads the building data afterwards.
    /// </summary>
    /// <param name="pd">PlotData instance to write to.</param>
    protected override void LoadBuildingData(global::PlotData pd)
    {
        // Started by name, so the string must match the coroutine's method name.
        StartCoroutine("LoadDataCoroutineOverloaded", pd);
    }

    /// <summary>
    /// Override for the load data coroutine.
    /// Finds the appropriate Building instance and loads the data.
    /// </summary>
    /// <param name="pd">PlotData instance to write to.</param>
    /// <returns></returns>
    IEnumerator LoadDataCoroutineOverloaded(PlotData pd)
    {
        // Polls every frame until a part whose project equals pd.project exists. If none ever
        // matches, polling never stops.
        while (true)
        {
            if (building != null)
            {
                for (int i = 0; i < buildings.Length; i++)
                {
                    if (buildings[i] != null && buildings[i].build != null && buildings[i].build.project == pd.project)
                    {
                        buildings[i].Load(pd);
                        // Ground vertices are restored together with the first matching part only.
                        ground.LoadVariables(pd.groundVerts);
                        yield break;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
            else
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// Loads the data for the sub building.
    /// </summary>
    /// <param name="pd">Instance of PlotData, object which contains the save information.</param>
    void LoadDataForBuilding(PlotData pd)
    {
        for (int i = 0; i < buildings.Length; i++)
        {
            if(pd.project == buildings[i].build.project)
            {
                buildings[i].build.LoadData(pd);
                break;
            }
        }
    }

    #region SAVING_FUNCTIONS

    /// <summary>
    /// Save the special building data.
    /// </summary>
    public override PlotData[] SaveMultipleData()
    {
        PlotData[] currentPlotData = null;

        // One PlotData per part, in part order. A single null part makes the whole save return
        // null.
        if (buildings != null && buildings.Length > 0)
        {
            currentPlotData = new PlotData[buildings.Length];

            for (int i = 0; i < currentPlotData.Length; i++)
            {
                if(buildings[i] == null)
                {
                    return null;
                }

                currentPlotData[i] = buildings[i].Save();
            }
        }
        else
        {
            // With no parts, for example unclaimed or finished, one entry still carries the
            // ownership and finished flags.
            currentPlotData = new PlotData[1];
            currentPlotData[0] = new PlotData();
        }

        for (int i = 0; i < currentPlotData.Length; i++)
        {
            // Every entry gets the same owned, plotObject and finished values.
            currentPlotData[i] = WritePlotData(currentPlotData[i]);
        }

        return currentPlotData;
    }

    public PlotData WritePlotData(PlotData pd)
    {
        PlotData currentPlotData = pd;

        currentPlotData.owned = owned;
        currentPlotData.plotObject = plotObj;
        currentPlotData.finishedBuilding = this.finished;

        return currentPlotData;
    }

    /// <summary>
    /// Spawns fnished building model, and disables before construction
    /// and container holders.
    /// </summary>
    /// <param name="loading">Used to be able to load the building from the saved data.</param>
    public override void SpawnFinishedBuilding(bool loading = false)
    {
        // Guard so the finishing steps and the finish event run only once.
        if (finished)
            return;

        for (int i = 0; i < buildings.Length; i++)
        {
            if(buildings[i] != null && buildings[i].build != null)
            {
                buildings[i].build.UnchangeLayers();
                Destroy(buildings[i].build.gameObject);
                buildings[i] = null;
            }
        }
        // After this, UpdatePercentage skips its work and SaveMultipleData takes its no-parts
        // path.
        buildings = null;

        if (afterConstruction != null)
        {
            afterConstruction.SetActive(true);
        }

        ground.gameObject.SetActive(false);

        EventsManager.GetInstance().ConstructionFinishFun();
        finished = true;
    }

    #endregion

    /// <summary>
    /// Initialization coroutine which spawns buildings, and
    /// initializes them with empty data.
    ///
    /// Regular start function cannot be used because we might be loading
    /// data for the buldings, which will run after the Start function.
    /// </summary>
    /// <returns></returns>
    IEnumerator Init()
    {
        if (specialProject != null && owned && !initiated)
        {
            // Set before the first yield, so a second Init started meanwhile does nothing.
            initiated = true;

            if (beforeConstruction != null)
            {
                beforeConstruction.SetActive(false);
            }

            ground.gameObject.SetActive(true);
            finished = false;

            // Sized before the frame wait. Slots stay null until the loop below fills them.
            buildings = new SpecialBuildingPart[specialProject.prefabsNames.Length];
            yield return new WaitForEndOfFrame();

            for (int i = 0; i < buildings.Length; i++)
            {
                GameObject prefab = specialProject.GetPrefab(i);
                GameObject go = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
                go.transform.parent = transform;
                // building ends as the last spawned part. LoadDataCoroutineOverloaded waits for it
                // to be non-null.
                building = go.GetComponent<Building>();
                // Spawn position is the prefab's own position plus buildingSpawnOffset.
                buildings[i] = new SpecialBuildingPart(building, prefab.transform.rotation, prefab.transform.position + buildingSpawnOffset, this);
                buildings[i].Init();
            }

            GameController.getInstance().SelectConstruction(this);
            GameController.getInstance().UpdateSpecialBuildingsData();
        }
    }

    /// <summary>
    /// Updates the animation percentage.
    /// </summary>
    public override void UpdatePercentage()
    {
        float taskPercentage = 0;

        percentage = 0;
        if (buildings != null)
        {
            for (int i = 0; i < buildings.Length; i++)
            {
                if (buildings[i] != null)
                {
                    taskPercentage = 0;
                    // Finished tasks exclude the current one. Example: 4 tasks with 2 left gives
                    // 1, plus current 0.5, giving 1.5 / 4 = 0.375.
                    taskPercentage += buildings[i].build.allTasks.Count - buildings[i].build.tasks.Count - 1;
                    // A finished part's last task counts as done.
                    taskPercentage += buildings[i].build.finished ? 1f : Mathf.Clamp01(buildings[i].build.currentTaskDonePercentage);
                    taskPercentage /= buildings[i].build.allTasks.Count;
                    percentage += taskPercentage;
                }
            }
            // Averaged over all slots, so a null slot counts as zero progress.
            percentage /= buildings.Length;

            //Show the percentage.
            EventsManager.GetInstance().ConstructionProgressFun(-1, percentage, null);
        }
    }

    /// <summary>
    /// Asked by a finishing part: false while another part is still at work. Otherwise the other
    /// parts' task income is added to the last part's, which then pays the contract's bonus and
    /// becomes building, whose stats fill the contract's summary.
    /// </summary>
    public bool PartsFinished(Building last)
    {
        for (int i = 0; i < buildings.Length; i++)
        {
            if (buildings[i] != null && !buildings[i].build.finished)
            {
                return false;
            }
        }

        for (int i = 0; i < buildings.Length; i++)
        {
            if (buildings[i] != null && buildings[i].build != last)
            {
                foreach (var income in buildings[i].build.stats.tasksIncome)
                {
                    int sum;
                    last.stats.tasksIncome.TryGetValue(income.Key, out sum);
                    last.stats.tasksIncome[income.Key] = sum + income.Value;
                }
            }
        }
        building = last;
        return true;
    }
}
