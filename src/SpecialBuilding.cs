/** Manager for special constructions.
  * Holds data which is used regardless of whether it's special big 
  * or container based buildings.
  ***/
using UnityEngine;
using System.Collections;

/// <summary>
/// Base for special constructions with a single Building child, which it spawns, saves, loads and
/// finishes.
/// </summary>
public class SpecialBuilding : OnMapArea
{
    /// <summary>
    /// Object which contains the object used for building site, or not constructed/
    /// unclaimed state.
    /// </summary>
    public GameObject beforeConstruction;
    /// <summary>
    /// Object which contains the object which is spawned after the construction is finsihed.
    /// </summary>
    public GameObject afterConstruction;

    /// <summary>
    /// Holds the percentage of the construction of 
    /// this manager.
    /// </summary>
    public float percentage = 0.0f;

    /// <summary>
    /// Used for init, so that the buildings don't init multiple times.
    /// </summary>
    public bool initiated = false;

    #region UNITY_FUNCTIONS

    protected override void Start ()
    {
        base.Start();

        // Falls back to a VehicleSpawnpoints on the same object when none is assigned.
        if(vsp == null)
        {
            vsp = GetComponent<VehicleSpawnpoints>();
        }

        if (!owned && !finished)
        {
            if (beforeConstruction != null)
            {
                beforeConstruction.SetActive(true);
            }
        }
    }

    #endregion

    public override void LoadData(PlotData pd)
    {
        // PlotData belonging to another plot is ignored.
        if(plotObj != pd.plotObject)
        {
            return;
        }
        finished = pd.finishedBuilding;
        owned = pd.owned;

        if (owned)
        {
            if(finished)
            {
                percentage = 1.0f;
                // A finished site only gets its final model. No Building is spawned.
                SpawnModel();

                if(beforeConstruction != null)
                {
                    beforeConstruction.SetActive(false);
                }
            }
            else
            {
                // Init and the data load start together. LoadDataCoroutine waits until Init's
                // Building child exists.
                StartCoroutine("Init");
                LoadBuildingData(pd);
            }
        }
        else
        {
            if(beforeConstruction != null)
            {
                beforeConstruction.SetActive(true);
            }
        }
    }

    #region SAVING_FUNCTIONS

    /// <summary>
    /// Save the special building data.
    /// </summary>
    public override PlotData SaveData()
    {
        if (bsd == null)
            bsd = GetComponentInChildren<BuildingSaveData>();

        PlotData currentPlotData = base.SaveData();

        // Building progress is packed only while unfinished and a Building exists. The flags below
        // are always written.
        if (!finished && bsd != null && building != null)
        {
            bsd.PackData(ref currentPlotData);
            currentPlotData.project = building.project;
        }
        currentPlotData.owned = owned;
        currentPlotData.plotObject = plotObj;
        currentPlotData.finishedBuilding = finished;

        return currentPlotData;
    }

    /// <summary>
    /// Writes all the required variables to the PlotData instance,
    /// and loads the building data afterwards.
    /// </summary>
    /// <param name="pd">PlotData instance to write to.</param>
    protected virtual void LoadBuildingData(PlotData pd)
    {
        StartCoroutine("LoadDataCoroutine", pd);
    }

    /// <summary>
    /// Ensures that the building object spawned has time to be initilized,
    /// and is there before the BuildingDataLoad coroutine is called.
    /// </summary>
    /// <param name="pd">PlotData instance to write to.</param>
    /// <returns></returns>
    IEnumerator LoadDataCoroutine(PlotData pd)
    {

        if(building == null)
            building = GetComponentInChildren<Building>();

        // Polls every frame until the child Building appears.
        while (building == null)
        {
            yield return new WaitForEndOfFrame();
            building = GetComponentInChildren<Building>();
        }

        // One more frame before loading, so the new Building has run a frame.
        yield return new WaitForEndOfFrame();
        building.LoadData(pd);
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
        if (project != null && owned && !initiated)
        {
            DisableAISpawn();
            CreateCulligGroup();
            initiated = true;
            // When vehicles had to be moved off the site, waits 1.1 s before hiding the site
            // object.
            if (MoveVehiclesFromSite(0.3f))
                yield return new WaitForSeconds(1.1f);
            if(beforeConstruction != null)
            {
                beforeConstruction.SetActive(false);
            }
            finished = false;

            yield return new WaitForEndOfFrame();
            GameObject prefab = project.GetPrefab();
            if (prefab)
            {
                SetPropsActive(false);

                for (int i = 0; i < removeAfterConstruction.Count; i++)
                {
                    if(removeAfterConstruction[i] != null)
                    {
                        removeAfterConstruction[i].SetActive(false);
                    }
                }

                GameObject go = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
                go.transform.parent = transform;

                building = go.GetComponent<Building>();
                building.Init(terrainType, project);
                
                building.loaded = true;
            }

            // Waits for the Building to finish its own init, but only while the game counts as
            // loaded.
            while (!building.inited && GameController.getInstance().isGameLoaded)
            {
                yield return new WaitForEndOfFrame();
            }

            GameController.getInstance().UpdateSpecialBuildingsData();
        }
    }

    /// <summary>
    /// Updates the animation percentage.
    /// </summary>
    public virtual void UpdatePercentage()
    {
        float taskPercentage = 0;

        percentage = 0;
        if (building != null)
        {
            taskPercentage = 0;
            // Example: 5 tasks with 3 left gives 1 done, plus current 0.4, giving 1.4 / 5 = 0.28.
            taskPercentage += building.allTasks.Count - building.tasks.Count - 1;
            taskPercentage += Mathf.Clamp01(building.currentTaskDonePercentage);
            taskPercentage /= building.allTasks.Count;
            percentage += taskPercentage;
        }

        //Show the percentage.
        if (building != null)
            EventsManager.GetInstance().ConstructionProgressFun(-1, building.currentTaskDonePercentage, null);
    }

	// Add difference between the real with project price
    public void GetReward(float val)
    {
        // (int) truncates toward zero. Example: val 12.7 adds 12 and -3.9 subtracts 3. The sum is
        // truncated again for AddCoins.
        float reward = building.project.price + (int)val;
        MGPaymentSystem.GetInstance().AddCoins((int)reward, ref GameController.getInstance().currentProfile.profileData.coins);
    }

    public override void SpawnFinishedBuilding(bool loading = false)
    {
        // Runs before the finished guard, so it happens on every call.
        DespawnContener();

        if (finished)
            return;

        AchievementsManager.GetInstance().CheckAchievement("special_building", 1);

        if (building.project == AchievementsManager.GetInstance().pipeProject)
        {
            int finished_pipes = 0;
            // Pipe count is stored per profile under profileID + "finished_pipes". The new total
            // is passed to the achievement check.
            if (PlayerPrefs.HasKey(GameController.getInstance().currentProfile.profileID + "finished_pipes"))
                finished_pipes = PlayerPrefs.GetInt(GameController.getInstance().currentProfile.profileID + "finished_pipes");

            finished_pipes = finished_pipes + 1;
            PlayerPrefs.SetInt(GameController.getInstance().currentProfile.profileID + "finished_pipes", finished_pipes);
            AchievementsManager.GetInstance().CheckAchievement("pipes", finished_pipes);
        }

        if (building.project == AchievementsManager.GetInstance().churchProject)
        {
            AchievementsManager.GetInstance().CheckAchievement("church", 1);
        }

        // The Building is removed before the final model spawns. Loading uses the second model
        // instead.
        building.UnchangeLayers();
        Destroy(building.gameObject);
        building = null;

        if (loading)
        {
            SpawnSecondModel();
        }
        else
        {
            SpawnModel();
        }

        EventsManager.GetInstance().ConstructionFinishFun();
        SetPropsActive(true);
        base.SpawnFinishedBuilding(loading);

        // If this was selected, the selection moves to the first remaining construction, or to
        // null when none remain.
        GameController.getInstance().currentConsructions.Remove(this);
        if (GameController.getInstance().currentSelectedConsruction == this)
        {
            if (GameController.getInstance().currentConsructions.Count > 0)
                GameController.getInstance().SelectConstruction(GameController.getInstance().currentConsructions[0]);
            else
                GameController.getInstance().SelectConstruction(null);
        }
    }

    public override void Claim()
    {
        // Must be set before Init, which does nothing unless owned.
        owned = true;
        StartCoroutine("Init");
    }

    protected void SpawnModel()
    {
        if (finishedBuildingModel == null)
        {
            // Only spawns when the project asks for it. The model sits 0.35 units below the site.
            if (project.spawnFinishedBuilding)
            {
                GameObject prefab = project.GetModel();
                finishedBuildingModel = Instantiate(prefab, transform.position + Vector3.down * 0.35f, transform.rotation) as GameObject;
                finishedBuildingModel.transform.parent = transform; 
            }
        }
    }

    protected void SpawnSecondModel()
    {
        if (finishedBuildingModel == null)
        {
            // Unlike SpawnModel, this does not check spawnFinishedBuilding.
            GameObject prefab = project.GetSecondModel();
            finishedBuildingModel = Instantiate(prefab, transform.position + Vector3.down * 0.35f, transform.rotation) as GameObject;
            finishedBuildingModel.transform.parent = transform;    
        }
    }
}
