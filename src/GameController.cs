/*
 * Loads a saved profile into the running scene and writes the scene's state back into that
 * profile, as a single persistent MonoBehaviour. Init subscribes to construction progress, then
 * LoadAllData loads products, map areas, vehicles and tools in that order, and then the autosave
 * coroutine calls SaveGame once per interval. Plots that are still being built register in
 * loadingPlots and report back through FinishedLoadingPlot; GameLoaded runs when the last one
 * reports, or at once if none are waiting. Vehicle switching goes through ChangeVehicle(Vehicle),
 * which moves the camera and raises the change events, and Clear resets the shared lists before
 * another profile is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using EVP;
using NorneNex.Services;
using UnityEngine;
using Object = System.Object;
using Random = System.Random;

public class GameController : MonoBehaviour
{

    /// <summary>
    /// Static delegate field of the nested GameStarted type; it starts out null and nothing in this
    /// class assigns or invokes it.
    /// </summary>
    public static GameStarted OnGameStarted = null;

    /// <summary>
    /// Set by the first instance whose Awake runs; later duplicates destroy themselves, so
    /// getInstance returns that first object, or null before any Awake has run.
    /// </summary>
    private static  GameController _instance;
    public  static GameController getInstance()
    {
        return _instance;
    }
    

    /// <summary>
    /// Every Vehicle found in the scene or spawned from the profile, rental ones included; rebuilt
    /// by LoadAllVehiclesOnScene and walked in order when ChangeVehicle() cycles.
    /// </summary>
    public List<Vehicle> vehiclesList;
    /// <summary>
    /// vehiclesList minus rental vehicles at load time; vehicles added later join it only when they
    /// are available or implement IConvertableVehicle.
    /// </summary>
    public List<Vehicle> ownedVehicles;
    public Vehicle currentVehicle;

    [Header("References")]
    public MainBase mainBase;

    /// <summary>
    /// Live draggable products on the map; UpdateProfilesProductData saves each one as an ON_MAP
    /// entry, and CheckBox and OverlapBox read their rigidbodies.
    /// </summary>
    public List<DragableProduct> productsList;

    public List<Plot> parcelsList;

    public  List<QuestArea> questAreaList;

    /// <summary>
    /// All OnMapArea objects; several methods fill it from FindObjectsOfType whenever it is null or
    /// empty, so it is searched only once per load.
    /// </summary>
    public List<OnMapArea> onMapAreaList;

    /// <summary>
    /// Assigned the profile's own vehicles list in LoadAllVehiclesOnScene, so it is the same list
    /// object and not a copy.
    /// </summary>
    public List<VehicleData> vehicleDataList;

    public EVP.VehicleCameraController cameraController;

    public EnvironmentConfiguration environmentConfiguration;

    public Profile currentProfile;

    public SkyRotation skyRot;

    public GameState gameState;

    [TooltipAttribute("All layers used by vehicles")]
    public LayerMask vehiclesMask;

    public List<Place> stores;

    public List<OnMapArea> currentConsructions;
    /// <summary>
    /// Set by SelectConstruction; UpdateSelectedConstruction compares its building's constructionID
    /// against incoming progress events.
    /// </summary>
    public OnMapArea currentSelectedConsruction;
    public List<QuestArea> currentQuests;

    public Inapp testinapp;
    
    public bool isGUILoaded = false;

    [HideInInspector]
    public bool isGameLoaded = false;

    /// <summary>
    /// Set at the end of LoadAllData, which can happen before every waiting plot has finished and
    /// isGameLoaded becomes true.
    /// </summary>
    public bool isAllDataLoaded = false;

    /// <summary>
    /// These three lists are scratch buckets for UpdateProfilesProductData, which keeps the
    /// profile's non-map product entries here while it rebuilds the product list.
    /// </summary>
    public List<ProductData> warehouseProducts;
    public List<ProductData> storeProducts;
    public List<ProductData> questProducts;

    /// <summary>
    /// Rental vehicles stay out of ownedVehicles, are skipped when vehicle data is saved, and get
    /// no profile entry in AddNewVehicle.
    /// </summary>
    public List<Vehicle> rentalVehicles;

    /// <summary>
    /// Seconds between autosaves.
    /// </summary>
    private float _autosaveInterval = 60f;
    public float autosaveInterval
    {
        get {
            return _autosaveInterval;
        }
        // Restarting cancels the wait already in progress, so the new interval counts from now.
        // StopAutosave must run first because it resets the runningAutosave guard; otherwise the
        // new Autosave would exit at once.
        set {
            StopAutosave();
            _autosaveInterval = value;
            StartCoroutine("Autosave");
        }
        
    }

    public BuildingProjectsList buildingProjectsList;

    public string progressEventName;
    /// <summary>
    /// Areas that were owned, unfinished and had a project when loaded; each one leaves the set
    /// through FinishedLoadingPlot, and the last removal triggers GameLoaded.
    /// </summary>
    private HashSet<OnMapArea> loadingPlots;

    public List<Tool> tools;

    /// <summary>
    /// The singleton guard comes first: a duplicate destroys its whole GameObject and returns
    /// before any service is initialised a second time.
    /// </summary>
    void Awake(){
        if (_instance != null && _instance != this)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        // Keeps the controller and its lists alive across scene loads.
        DontDestroyOnLoad (this.gameObject);
        _instance = this;

        GameSettings.GetInstance().SetDefaultGraphicSettings();

		try{
			environmentConfiguration.CheckEnvironment();

			environmentConfiguration.CheckTestProfile();
		}
		catch(Exception e){}

        MGPaymentSystem.GetInstance().InitStore(environmentConfiguration.store);

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The product buckets and construction list are recreated on every Awake, but
        // rentalVehicles is created only when it is null, so entries assigned in the inspector are
        // kept.
        warehouseProducts = new List<ProductData>();
        storeProducts = new List<ProductData>();
        questProducts = new List<ProductData>();
        currentConsructions = new List<OnMapArea>();
        if (rentalVehicles == null)
        {
            rentalVehicles = new List<Vehicle>();
        }

        FacebookManager.GetInstance().Init();
        SocialManager.GetInstance().Init();

        // CheckBox and OverlapBox rebuild this list on every call anyway.
        allRigidbodies = new List<Rigidbody>();
    }

    /// <summary>
    /// Subscribes only when GameSettings exists, but applies the current settings immediately
    /// either way; GameSettingsChanged checks for the instance again itself.
    /// </summary>
    void OnEnable()
    {
        if (GameSettings.GetInstance() != null)
        {
            GameSettings.OnGameSettingsChanged += GameSettingsChanged;
        }
        GameSettingsChanged();
    }

    void OnDisable()
    {
        if (GameSettings.GetInstance() != null)
        {
            GameSettings.OnGameSettingsChanged -= GameSettingsChanged;
        }
    }

    /// <summary>
    /// Sets the building render texture to 1 anti-aliasing sample on Low quality and 2 on every
    /// other level. Release before the change and Create after it reallocate the texture with the
    /// new sample count, and the != checks skip the reallocation when the value already matches.
    /// </summary>
    void GameSettingsChanged()
    {
        if (environmentConfiguration.buildingRenderTexture && GameSettings.GetInstance() != null)
        {
            if (GameSettings.GetInstance().GetGraphicsQuality() == (int)GameSettings.QualitySetting.Low)
            {
                if (environmentConfiguration.buildingRenderTexture.antiAliasing != 1)
                {
                    environmentConfiguration.buildingRenderTexture.Release();
                    environmentConfiguration.buildingRenderTexture.antiAliasing = 1;
                    environmentConfiguration.buildingRenderTexture.Create();
                }
            }
            else
            {
                if (environmentConfiguration.buildingRenderTexture.antiAliasing != 2)
                {
                    environmentConfiguration.buildingRenderTexture.Release();
                    environmentConfiguration.buildingRenderTexture.antiAliasing = 2;
                    environmentConfiguration.buildingRenderTexture.Create();
                }
            }
        }
    }

    /// <summary>
    /// Handler for EventsManager.OnConstructionProgress, which Init subscribes. It acts only while
    /// a construction is selected and the event comes from a different constructionID. It then
    /// selects the first area whose building has that ID. Example: with ID 3 selected, progress for
    /// ID 5 switches the selection to the area building 5, while progress for ID 3 changes nothing.
    /// </summary>
    private void UpdateSelectedConstruction(int index, float perc, ConstructionTask task) 
    {
		if (currentSelectedConsruction != null && currentSelectedConsruction.building != null && currentSelectedConsruction.building.constructionID != index) {
			for (int i = 0; i < onMapAreaList.Count; i++) 
			{
				if (onMapAreaList [i].building != null && onMapAreaList [i].building.constructionID == index) {
					SelectConstruction (onMapAreaList [i]);
					return;
				}
			}
		}   
    }

    /// <summary>
    /// Looks only at Plots in parcelsList; quest areas and special buildings are not counted even
    /// if they have a building.
    /// </summary>
    public bool HasOpenConstructionSites()
    {
        for(int i = 0; i < parcelsList.Count; i++)
        {
            if (parcelsList[i].building != null)
            {
                return true;
            }
        }
        return false;
    }

    public void PauseGame()
    {
    }

    public void UnpauseGame()
    {
    }

    /// <summary>
    /// Subscribing before the load means construction progress raised while the data loads already
    /// reaches UpdateSelectedConstruction. Clear removes the handler, so Init must run again after
    /// Clear.
    /// </summary>
    public void Init() {
        EventsManager.OnConstructionProgress += UpdateSelectedConstruction;
        LoadAllData();
        StartCoroutine("Autosave");
    }

    /// <summary>
    /// A lastSaveID above 1 counts as an existing save: products placed in the scene are destroyed
    /// and the list is emptied so that only the profile's products exist. At 0 or 1 the scene
    /// products stay, and LoadProducts may adopt them.
    /// </summary>
    public void LoadAllData() {
        
        if (currentProfile.lastSaveID > 1)
        {
            foreach (var prod in FindObjectsOfType<DragableProduct>())
            {
                Destroy(prod.gameObject);
            }
            productsList.Clear();
        }

        if (onMapAreaList == null || onMapAreaList.Count == 0)
        {
            onMapAreaList = new List<OnMapArea>(FindObjectsOfType<OnMapArea>());
        }

        // Recreated before LoadAllOnMapAreas fills it, so plots from an earlier load cannot hold
        // GameLoaded back.
        loadingPlots = new HashSet<OnMapArea>();

        // Tools load after vehicles because SpawnTools decides what to spawn by matching tool
        // assets against vehiclesList.
        LoadProducts();
        LoadAllOnMapAreas();
      
        LoadVehicles();

        LoadTools();

        currentVehicle.PauseVehicle(false);

        // On a new profile, switches to the vehicle whose vehicleObject is the configured
        // firstVehicle; the loop does not break, so if several match, the last one wins.
        if (currentProfile.lastSaveID <= 1)
        {
			for (int i = 0; i < vehiclesList.Count; i++) 
			{
				if (vehiclesList [i].vehicleObject == environmentConfiguration.firstVehicle) {
					ChangeVehicle (vehiclesList [i]);
				}
			}
        }

        // The named event runs before isAllDataLoaded is set, so listeners still see it as false.
        if (MgEvents<MgEventVoid>.instance["GameLoaded"] != null)
        {
            MgEvents<MgEventVoid>.instance["GameLoaded"].Run();
        }

        isAllDataLoaded = true;
    }

    /// <summary>
    /// Remove returns false for an area that is not in the set, so unknown or repeated calls never
    /// trigger GameLoaded. Example: with {A, B}, A leaves one entry, B empties the set and runs
    /// GameLoaded, and a second B call does nothing.
    /// </summary>
    public void FinishedLoadingPlot(OnMapArea area)
    {
        if(loadingPlots.Remove(area) && loadingPlots.Count == 0)
        {
            GameLoaded();
        }
    }

    /// <summary>
    /// Runs either from FinishedLoadingPlot or straight from LoadAllOnMapAreas when no plot had to
    /// wait.
    /// </summary>
    void GameLoaded()
    {
        isGameLoaded = true;

        StartCoroutine(ResumeCurrentVehicle());

        EventsManager.GetInstance().GameLoaded();
    }

    /// <summary>
    /// The vehicle resumes at the end of the current frame instead of inside the GameLoaded call;
    /// currentVehicle is checked again because it may have been cleared by then.
    /// </summary>
    IEnumerator ResumeCurrentVehicle()
    {
        yield return new WaitForEndOfFrame();

        if (currentVehicle != null) currentVehicle.ResumeVehicle();
    }

    /// <summary>
    /// Spawns the profile's placed products; on a new profile where nothing was spawned,
    /// productsList instead adopts the DragableProducts already in the scene, which LoadAllData
    /// left in place.
    /// </summary>
    public void LoadProducts() {

        if (currentProfile != null)
		{	
            LoadAllProductsOnScene (true);
            if (productsList.Count == 0 && currentProfile.lastSaveID <= 1)
            {
                productsList = new List<DragableProduct>(FindObjectsOfType<DragableProduct>());
            }
        }
    }

    /// <summary>
    /// Loads every ToolObject asset under Tools/ and creates one tool per asset that is not already
    /// in the scene, provided some vehicle in vehiclesList can connect to it and its prefabPath is
    /// longer than one character. The objects list records assets already present or spawned, so no
    /// asset is spawned twice in one call. The method also overwrites the tools field with the
    /// tools found in the scene, but returns only the new ones.
    /// </summary>
    List<Tool> SpawnTools()
    {
        ToolObject[] toolObjects = Resources.LoadAll<ToolObject>("Tools/");
        List<Tool> spawnedTools = new List<Tool>();
        tools = new List<Tool>(FindObjectsOfType<Tool>());
        List<ToolObject> objects = new List<ToolObject>();
        for (int i = 0; i < tools.Count; i++)
        {
            objects.Add(tools[i].toolObject);
        }
        for (int i = 0; i < toolObjects.Length; i++)
        {
            for (int j = 0; j < vehiclesList.Count; j++)
            {
                // This check sits inside the vehicle loop, but in effect it skips the whole asset
                // once a tool for it exists.
                if (objects.Contains(toolObjects[i]))
                {
                    break;
                }
                // The first vehicle able to connect decides the fallback position, and the break
                // ends the search for this asset even when its prefab failed to load.
                if (toolObjects[i].connectableVehicles.Contains(vehiclesList[j].vehicleObject) && toolObjects[i].prefabPath.Length > 1)
                {
                    GameObject tool = Resources.Load<GameObject>(toolObjects[i].prefabPath);
                    if (tool != null)
                    {
                        tool = (GameObject)Instantiate(tool);
                        Tool toolScript = tool.GetComponent<Tool>();
                        if (mainBase != null)
                        {
                            Transform spawnPoint = mainBase.GetToolSpawnPoint();
                            if (spawnPoint != null)
                            {
                                toolScript.transform.position = spawnPoint.position;
                                toolScript.transform.rotation = spawnPoint.rotation;
                                // A tool placed at the base spawn point loses its Rigidbody, so
                                // physics no longer moves it; a tool placed above a vehicle keeps
                                // its Rigidbody.
                                Rigidbody rigidbody = toolScript.GetComponent<Rigidbody>();
                                if (rigidbody != null)
                                {
                                    Destroy(rigidbody);
                                }
                            }
                            else
                            {
                                toolScript.transform.position = vehiclesList[j].transform.position + Vector3.up * 2;
                            }
                        }
                        else
                        {
                            toolScript.transform.position = vehiclesList[j].transform.position + Vector3.up * 2;
                        }
                        spawnedTools.Add(toolScript);
                        objects.Add(toolObjects[i]);
                    }
                    break;
                }
            }
        }

        return spawnedTools;
    }


    /// <summary>
    /// Gathers the scene tools, adds any newly spawned ones, then applies each saved tool entry. An
    /// entry matches the first tool whose toolObject name equals its "name" variable. An entry with
    /// no match loads its ToolObject by name from Tools/ and instantiates that asset's prefab, and
    /// entries without variables are skipped.
    /// </summary>
    public void LoadTools()
    {
        if (currentProfile != null)
        {
            bool found = false;
            tools = new List<Tool>(FindObjectsOfType<Tool>());
            List<Tool> spawnedTools = SpawnTools();
            for (int i = 0; i < spawnedTools.Count; i++)
            {
                if (!tools.Contains(spawnedTools[i]))
                {
                    tools.Add(spawnedTools[i]);
                }
            }
            for (int i = 0; i < currentProfile.tools.Count; i++)
            {
                if (currentProfile.tools[i].variables.Count == 0)
                {
                    continue;
                }
                found = false;
                for (int j = 0; j < tools.Count; j++)
                {
                    if (tools[j].toolObject.name == currentProfile.tools[i].variables["name"])
                    {
                        tools[j].LoadData(currentProfile.tools[i]);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    ToolObject obj = Resources.Load<ToolObject>("Tools/" + currentProfile.tools[i].variables["name"]);
                    GameObject tool = Resources.Load<GameObject>(obj.prefabPath);
                    if (tool != null)
                    {
                        tool = (GameObject)Instantiate(tool);
                        Tool toolScript = tool.GetComponent<Tool>();
                        toolScript.LoadData(currentProfile.tools[i]);
                        if (!tools.Contains(toolScript))
                        {
                            tools.Add(toolScript);
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Both lists are reset before loading, so nothing from a previous profile stays in them. After
	/// loading, the first vehicle becomes current if none is set, all vehicles are paused, and
	/// ChangeVehicle(currentVehicle) points the camera at the current one and raises the change
	/// events.
	/// </summary>
	public void LoadVehicles()
	{
		
		vehiclesList = new List<Vehicle>();
        ownedVehicles = new List<Vehicle>();
		if(currentProfile != null)
		{
            LoadAllVehiclesOnScene (true);

			// A count of zero means LoadAllVehiclesOnScene found no vehicles and spawned none, so
			// the scene is searched once more as a fallback.
			if (vehiclesList.Count == 0) {
				vehiclesList = new List<Vehicle>(FindObjectsOfType<Vehicle> ());
				ownedVehicles = new List<Vehicle>(vehiclesList);
				ownedVehicles.RemoveAll(n => false);
			}

			if (vehiclesList.Count > 0) {
				if (currentVehicle == null) {
					currentVehicle = vehiclesList [0];
				}

				StopAllVehicles ();
				if (currentVehicle == null) {
					ChangeVehicle ();
				} else {
					ChangeVehicle (currentVehicle);
				}
			}

		}

	}

	/// <summary>
	/// Cycles to the next available vehicle after the current one and wraps round to the start of
	/// the list. Example: with [A, B, C], current B and C unavailable, the first loop passes over C
	/// and the second picks A. If no other vehicle is available the current one stays, and the
	/// method returns without switching when the main camera has no VehicleCameraController.
	/// </summary>
	public void ChangeVehicle()
	{


        if (vehiclesList == null || vehiclesList.Count == 0)
        {
            return;
        }

		if (currentVehicle == null) {
			ChangeVehicle (vehiclesList [0]);
			return;
		}

		Camera mainCam = Camera.main;

		if (mainCam != null) {
			cameraController = mainCam.GetComponent< EVP.VehicleCameraController> ();
		}

		if (cameraController == null) {
			return;
		}

		// When the current vehicle is no longer in the list, as after RemoveVehicle, IndexOf
		// returns -1: the first loop then starts at index 0 and the second loop does not run.
		int currentIndex = vehiclesList.IndexOf (currentVehicle);
		bool found = false;
		for (int i = (currentIndex+1); i < vehiclesList.Count; i++) 
		{
			if (vehiclesList[i].isAvailable && vehiclesList[i] != currentVehicle) {
				currentVehicle.PauseVehicle (false);
				ChangeVehicle (vehiclesList [i]);
				found = true;
				break;
			}
		}
		if (!found) {
			for (int i = 0; i < currentIndex; i++) 
			{
				if (vehiclesList[i].isAvailable && vehiclesList[i] != currentVehicle) {
					currentVehicle.PauseVehicle (false);
					ChangeVehicle (vehiclesList [i]);
					found = true;
					break;
				}
			}
		}
	}

    /// <summary>
    /// Hides the old vehicle's wiesiekLast object, or sets its wiesiek state to Disabled, and shows
    /// the new vehicle's wiesiekLast object or sets Outside. It then pauses the old vehicle, points
    /// the camera at the new one, raises VehicleChanged and the "ChangedVehicle" event, and resumes
    /// the new vehicle last. Passing the current vehicle pauses it and then resumes it.
    /// </summary>
    public void ChangeVehicle(Vehicle veh)
    {
        if (currentVehicle != null)
        {
            if (currentVehicle.wiesiekLast != null)
            {
                currentVehicle.wiesiekLast.SetActive(false);
            }
            else if (currentVehicle.wiesiek != null)
            {
                currentVehicle.SetWiesiekState(Vehicle.WiesiekState.Disabled);
            }
        }

        if (veh.wiesiekLast != null)
        {
            veh.wiesiekLast.SetActive(true);
        }
        else if (veh.wiesiek != null)
        {
            veh.SetWiesiekState(Vehicle.WiesiekState.Outside);
        }

        // Uses the main camera's controller when none is cached yet.
        if (cameraController == null)
        {
            cameraController = Camera.main.GetComponent<VehicleCameraController>();
        }

        if (currentVehicle != null)
        {
            currentVehicle.PauseVehicle(false);
        }

        currentVehicle = veh;

        if (cameraController != null)
        {
            cameraController.target = currentVehicle.gameObject.transform;
            // switchingCam is set before ChangeVehicle is called on the controller, so that call
            // sees the new target with the flag already on.
            cameraController.switchingCam = true;
            cameraController.ChangeVehicle(currentVehicle);
        }
		EventsManager.GetInstance ().VehicleChanged (currentVehicle);
        if (MgEvents<MgEventVehicle>.instance["ChangedVehicle"] != null)
        {
            MgEvents<MgEventVehicle>.instance["ChangedVehicle"].Run(currentVehicle);
        }
        currentVehicle.ResumeVehicle();
    }

    public void StopAllVehicles()
    {

        for (int i = 0; i < vehiclesList.Count; i++)
        {
            vehiclesList[i].PauseVehicle(false);
        }
    }

    /// <summary>
    /// Takes the vehicles already in the scene and matches each saved entry to one by
    /// vehicleObject. An entry with no match instantiates its prefab at the saved pose, loads its
    /// variables and experience, and calls PauseVehicle(true). An available vehicle that already
    /// exists is moved to the saved pose; an unavailable one keeps its scene pose and gets none of
    /// the saved data.
    /// </summary>
    public void LoadAllVehiclesOnScene(bool spawn)
    {
        vehiclesList = new List<Vehicle>(FindObjectsOfType<Vehicle>());
        vehicleDataList = currentProfile.vehicles;
        ownedVehicles = new List<Vehicle>(vehiclesList);
        ownedVehicles.RemoveAll(n => rentalVehicles.Contains(n));
        if (spawn)
        {
            Vehicle veh = null;
            GameObject veh_go = null;
            foreach (var vd in currentProfile.vehicles)
            {
                // Read first: pausing a spawned vehicle below saves it back, which clears isOccupied.
                bool occupied = vd.isOccupied;
                // Find returns the first vehicle with this vehicleObject, so two entries for the
                // same asset update the same scene vehicle.
                veh = vehiclesList.Find(n => n.vehicleObject == vd.vehicleObject);
                if (veh == null)
                {
                    veh_go = vd.vehicleObject.GetPrefab();
                    if (veh_go != null)
                    {
                        veh_go = Instantiate(veh_go, vd.position, vd.rotation);
                        veh = veh_go.GetComponent<Vehicle>();
                        if (!vehiclesList.Contains(veh))
                        {
                            vehiclesList.Add(veh);
                            if (veh.isAvailable || veh is IConvertableVehicle)
                            {
                                ownedVehicles.Add(veh);
                            }
                        }
                        if (vd.variables != null)
                        {
                            veh.LoadVariables(vd.variables);
                        }
                        veh.PauseVehicle(true);
                        veh.exp = vd.exp;
                    }
                }
                else if (veh.isAvailable)
                {

                    // The pose passes through ClampAxis(0, 6000) and is then checked against a
                    // fixed box: x 3980–5640, y -100–100, z 1877–3530. Example: (4500, 50, 2500)
                    // is kept, but (4000, 150, 2000) fails on y and the vehicle goes to the base
                    // spawn point instead.
                    Vector3 pos = vd.position.ClampAxis(0f, 6000f);
                    Quaternion rot = vd.rotation;
                    if (pos.x < 3980 || pos.x > 5640 || pos.y < -100 || pos.y > 100 || pos.z < 1877 || pos.z > 3530)
                    {
                        if (mainBase != null)
                        {
                            Transform vehicleSpawnPoint = mainBase.GetVehicleSpawnPoint();
                            if (vehicleSpawnPoint != null)
                            {
                                pos = vehicleSpawnPoint.position;
                                rot = vehicleSpawnPoint.rotation;
                            }
                            else
                            {
                                // Without a vehicle spawn point only the position is replaced, and
                                // the saved rotation is kept.
                                pos = mainBase.transform.position;
                            }
                        }
                        else
                        {
                            pos = new Vector3(4346, 57, 2506);
                        }

                    }

                    veh.transform.position = pos;
                    veh.transform.rotation = rot;
                    veh.exp = vd.exp;
                    if (!vehiclesList.Contains(veh))
                    {
                        vehiclesList.Add(veh);
                        if (veh.isAvailable || veh is IConvertableVehicle)
                        {
                            ownedVehicles.Add(veh);
                        }
                    }
                    if (vd.variables != null)
                    {
                        veh.LoadVariables(vd.variables);
                    }
                }
                // When several entries are marked occupied, the last available one becomes
                // current.
                if (occupied && veh != null && veh.isAvailable)
                {
                    currentVehicle = veh;
                }
            }
        }
    }

	

	/// <summary>
	/// Uses the same placement rule as the vehicles, but allows y up to 200 and falls back to the
	/// base's product spawn point. Example: a product saved at y = 150 stays where it was, where a
	/// vehicle at that height would be moved. When spawn is false the method does nothing.
	/// </summary>
	public void LoadAllProductsOnScene(bool spawn)
	{
		if (spawn) {

			if (productsList == null) {
				productsList = new List<DragableProduct> ();
			}
		

            for (int i = 0; i < currentProfile.products.Count; i++)
            {
                // Only products placed in the world are instantiated. Warehouse, NONE (store) and
                // quest entries stay as profile data only.
                if (currentProfile.products[i] != null && currentProfile.products[i].location != ProductData.ProductLocation.NONE && currentProfile.products[i].location != ProductData.ProductLocation.WAREHOUSE && currentProfile.products[i].location != ProductData.ProductLocation.QUEST)
                {
                    GameObject go = Instantiate(currentProfile.products[i].product.prefab) as GameObject;
                    Vector3 ve = currentProfile.products[i].position.ClampAxis(0f, 6000f);
                    Quaternion rot = currentProfile.products[i].rotation;
                    if (ve.x < 3980 || ve.x > 5640 || ve.y < -100 || ve.y > 200 || ve.z < 1877 || ve.z > 3530)
                    {
                        if (mainBase != null)
                        {
                            Transform spawnPoint = mainBase.GetProductSpawnPoint();
                            if (spawnPoint != null)
                            {
                                ve = spawnPoint.position;
                                rot = spawnPoint.rotation;
                            }
                            else
                            {
                                ve = mainBase.transform.position;
                            }
                        }
                        else
                        {
                            ve = new Vector3(4346, 57, 2506);
                        }

                    }
                    go.transform.position = ve;
                    go.transform.rotation = rot;
                    // The DragableProduct may sit on a child object; it gets the saved plotObj and
                    // is added to productsList only once.
                    DragableProduct obj = go.GetComponentInChildren<DragableProduct>();
                    obj.plotObj = currentProfile.products[i].plotObject;
                    if (!productsList.Contains(obj))
                    {
                        productsList.Add(obj);
                    }
                }
            }
        }
	}


	/// <summary>
	/// Rebuilds parcelsList from onMapAreaList, then gives each saved plot entry to the first plot
	/// with the same plotObj; entries with no matching plot are skipped.
	/// </summary>
	public void LoadAllPlotsOnScene()
	{
		LoadPlotsFromScene ();
		for (int i = 0; i < currentProfile.plots.Count; i++) {
			Plot plot = parcelsList.Find(n => n.plotObj == currentProfile.plots[i].plotObject );
			if (plot != null) {
				plot.LoadData (currentProfile.plots [i]);
			}
		}
	}

    /// <summary>
    /// Quest areas keep their state as PlotData in currentProfile.plots, so this reads the same
    /// list that LoadAllPlotsOnScene reads and matches it against questAreaList.
    /// </summary>
    public void LoadAllQuestsOnScene()
    {
        LoadQuestsFromScene();
        for (int i = 0; i < currentProfile.plots.Count; i++)
        {

            QuestArea plot = questAreaList.Find(n => n.plotObj == currentProfile.plots[i].plotObject);
            if (plot != null)
            {
                plot.LoadData(currentProfile.plots[i]);
            }

        }
    }

    /// <summary>
    /// Gives every saved entry with the same plotObject to its area (there is no break, so all
    /// matches load) and sorts the areas into parcelsList or questAreaList. An area goes into
    /// loadingPlots before its LoadData call, so a FinishedLoadingPlot call made during that load
    /// already finds it in the set.
    /// </summary>
    public void LoadAllOnMapAreas()
    {
        isGameLoaded = false;
        if (parcelsList == null)
        {
            parcelsList = new List<Plot>();
        }

        if (questAreaList == null)
        {
            questAreaList = new List<QuestArea>();
        }

        for (int i = 0; i < onMapAreaList.Count; i++)
        {
            if (onMapAreaList[i] != null)
            {
                for (int j = 0; j < currentProfile.plots.Count; j++)
                {
                    if (currentProfile.plots[j] != null && currentProfile.plots[j].plotObject == onMapAreaList[i].plotObj)
                    {
                        if (currentProfile.plots[j].owned && !currentProfile.plots[j].finishedBuilding && currentProfile.plots[j].project != null)
                        {
                            loadingPlots.Add(onMapAreaList[i]);
                        }
                        onMapAreaList[i].LoadData(currentProfile.plots[j]);
                    }
                }

                if (onMapAreaList[i] is Plot && !parcelsList.Contains(onMapAreaList[i] as Plot) && onMapAreaList[i] != null)
                {
                    parcelsList.Add(onMapAreaList[i] as Plot);
                }

                if (onMapAreaList[i] is QuestArea && !questAreaList.Contains(onMapAreaList[i] as QuestArea) && onMapAreaList[i] != null)
                {
                    questAreaList.Add(onMapAreaList[i] as QuestArea);
                }
            }
        }

        // isGameLoaded was reset at the top, so it is true here only if the last waiting area
        // already finished during its LoadData; the check keeps GameLoaded from running twice.
        if (loadingPlots.Count == 0 && !isGameLoaded)
        {
            GameLoaded();
        }

    }

    /// <summary>
    /// Does nothing when the profile already has an entry for this vehicleObject. Otherwise the
    /// vehicle joins the lists; a rental vehicle stops there, and any other vehicle gets a new
    /// VehicleData with its current pose. If there was no current vehicle, the new one becomes
    /// current. SpawnTools then runs again because vehiclesList has changed, and the vehicle is
    /// switched to if available, or paused if not.
    /// </summary>
    public void AddNewVehicle(Vehicle vehicle)
    {
        if (currentProfile == null || vehicle == null || currentProfile.vehicles == null || vehiclesList == null)
        {
            return;
        }

        for (int i = 0; i < currentProfile.vehicles.Count; i++)
        {
            if (vehicle.vehicleObject == currentProfile.vehicles[i].vehicleObject)
            {
                return;
            }
        }

        if (!vehiclesList.Contains(vehicle))
        {
            vehiclesList.Add(vehicle);
            if (vehicle.isAvailable || vehicle is IConvertableVehicle)
            {
                ownedVehicles.Add(vehicle);
            }
        }

        if (rentalVehicles.Contains(vehicle))
        {
            return;
        }

        VehicleData data = new VehicleData(vehicle.vehicleObject);
        data.position = vehicle.transform.position;
        data.rotation = vehicle.transform.rotation;
        currentProfile.vehicles.Add(data);


        currentProfile.ApplyVehicleChanges(vehicle);

        if (currentVehicle == null)
        {
            currentVehicle = vehicle;
            currentVehicle.ResumeVehicle();
            if (Camera.main != null && Camera.main.GetComponent<EVP.VehicleCameraController>() != null)
            {
                Camera.main.GetComponent<EVP.VehicleCameraController>().ChangeVehicle(currentVehicle);
            }
        }

        SpawnTools();

        if (vehicle.isAvailable)
        {
            ChangeVehicle(vehicle);
        }
        else
        {
            vehicle.PauseVehicle(false);
        }

    }

    /// <summary>
    /// Drops the vehicle from vehiclesList and removes profile entries with its vehicleObject. If
    /// it was current, ChangeVehicle() picks the next available vehicle; with no vehicles left it
    /// returns, and currentVehicle still points at the removed one.
    /// </summary>
    public void RemoveVehicle(Vehicle vehicle)
    {
        if (vehiclesList == null || vehicle == null || currentProfile.vehicles == null)
        {
            return;
        }

        vehiclesList.Remove(vehicle);
        for (int i = 0; i < currentProfile.vehicles.Count; i++)
        {
            if (currentProfile.vehicles[i].vehicleObject == vehicle.vehicleObject)
            {
                currentProfile.vehicles.RemoveAt(i);
            }
        }
        if (currentVehicle == vehicle)
        {
            ChangeVehicle();
        }
    }

    /// <summary>
    /// The plot list is cleared first, so parcels, quest areas and special buildings each write
    /// their current PlotData into an empty list. The method returns true once Profiles has saved
    /// the profile and the GameSaved event has been raised.
    /// </summary>
    public bool SaveGame()
    {
        currentProfile.plots.Clear();
        UpdateProfilesVehicleData();
        UpdateProfilesParcelsData();
        UpdateQuestAreasData();
        UpdateSpecialBuildingsData();
        UpdateProfilesProductData();
        UpdateToolstData();
       
        Profiles.GetInstance().SaveProfile(currentProfile);
        EventsManager.GetInstance().GameSaved();
        return true;
    }

    public void UpdateProfilesVehicleData()
    {

        // Skips rental and null vehicles; ApplyVehicleChanges writes each remaining vehicle's
        // state into its profile entry.
        if (currentProfile != null && rentalVehicles != null && vehiclesList != null)
        {
           

            for (int i = 0; i < vehiclesList.Count; i++)
            {
                if (vehiclesList[i] != null && !rentalVehicles.Contains(vehiclesList[i]))
                {
                    currentProfile.ApplyVehicleChanges(vehiclesList[i]);
                }
            }
        }
    }

    /// <summary>
    /// Replaces the profile's tool list with one SaveData result for each Tool found in the scene
    /// now, so saved tools that are no longer in the scene are dropped.
    /// </summary>
    public void UpdateToolstData()
    {
        tools = new List<Tool>(FindObjectsOfType<Tool>());
        List<GameObjectData> objectsData = new List<GameObjectData>();
        Dictionary<string, string> variables = new Dictionary<string, string>();

        for (int i = 0; i < tools.Count; i++)
        {
            if (variables.Count > 0)
            {
                variables.Clear();
            }
            GameObjectData objectData = tools[i].SaveData();

            objectsData.Add(objectData);
        }
        currentProfile.tools = objectsData;
    }

    /// <summary>
    /// Keeps non-map entries with an amount above 0 in the three buckets, clears the list, adds one
    /// ON_MAP entry per live product (amount from storeSellUnit, inStore from isInStoreBorders),
    /// then adds the buckets back. Example: {WAREHOUSE 3, NONE 0, QUEST 2, old ON_MAP} with two
    /// live products gives [map, map, WAREHOUSE 3, QUEST 2].
    /// </summary>
    public void UpdateProfilesProductData()
    {
        warehouseProducts.Clear();
        storeProducts.Clear();
        questProducts.Clear();

        for (int i = 0; i < currentProfile.products.Count; i++)
        {
            if (currentProfile.products[i].amount > 0)
            {
                if (currentProfile.products[i].location == ProductData.ProductLocation.WAREHOUSE)
                {
                    warehouseProducts.Add(currentProfile.products[i]);
                }
                if (currentProfile.products[i].location == ProductData.ProductLocation.NONE)
                {
                    storeProducts.Add(currentProfile.products[i]);
                }
                if (currentProfile.products[i].location == ProductData.ProductLocation.QUEST)
                {
                    questProducts.Add(currentProfile.products[i]);
                }
            }
        }

        currentProfile.products.Clear();

        for (int i = 0; i < productsList.Count; i++)
        {
            if (productsList[i] != null)
            {
                ProductData prodData = new ProductData(productsList[i].product);

                prodData.location = ProductData.ProductLocation.ON_MAP;

                prodData.inStore = productsList[i].isInStoreBorders;

                prodData.position = productsList[i].transform.position;
                prodData.rotation = productsList[i].transform.rotation;
                
                prodData.amount = productsList[i].product.storeSellUnit;
                prodData.plotObject = productsList[i].plotObj;

                currentProfile.products.Add(prodData);
            }
        }

        for (int i = 0; i < warehouseProducts.Count; i++)
        {
            if(warehouseProducts[i].amount !=0 )
                currentProfile.products.Add(warehouseProducts[i]);
        }
        for (int i = 0; i < storeProducts.Count; i++)
        {
            if (storeProducts[i].amount != 0)
                currentProfile.products.Add(storeProducts[i]);
        }

        for (int i = 0; i < questProducts.Count; i++)
        {
            if (questProducts[i].amount != 0)
                currentProfile.products.Add(questProducts[i]);
        }
    }

	/// <summary>
	/// Checks the profile's entries and not the scene, so a rental vehicle, which never gets an
	/// entry, returns false.
	/// </summary>
	public bool HasVehicle(VehicleObject vehicle)
	{
		if (currentProfile != null) {
			for (int i = 0; i < currentProfile.vehicles.Count; i++) {
				if (currentProfile.vehicles [i].vehicleObject == vehicle) {
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// For each Plot it saves the data, replaces any entry with the same plotObject and then
	/// appends the data. Inside SaveGame the list was just cleared, so a plot normally has no
	/// earlier entry and ends up in the list once.
	/// </summary>
	public void UpdateProfilesParcelsData()
	{
		if (parcelsList == null) {
			parcelsList = new List<Plot> ();
		}	

		if (onMapAreaList == null || onMapAreaList.Count == 0) {
			onMapAreaList = new List<OnMapArea> (GameObject.FindObjectsOfType<OnMapArea> ());
		}

		if (parcelsList != null) {
			for (int i = 0; i < onMapAreaList.Count; i++) {
				if (onMapAreaList [i] is Plot) {	
					if (!parcelsList.Contains (onMapAreaList [i] as Plot)) {
						parcelsList.Add (onMapAreaList [i] as Plot);
					}

					PlotData data = onMapAreaList [i].SaveData ();
					for (int j = 0; j < currentProfile.plots.Count; j++) {
						if (currentProfile.plots [j].plotObject == data.plotObject) {
							currentProfile.plots [j] = data;
						} 
					}

					if(data != null)
					    currentProfile.plots.Add (data);
				}
			}
		}
	}

    /// <summary>
    /// Runs only when parcelsList exists. A BigSpecialBuildingManager returns several entries, each
    /// matched on plotObject and project together, so one plotObject can hold one entry per
    /// project. Other special buildings match on plotObject alone. A matching entry is replaced in
    /// place; otherwise a non-null entry is appended.
    /// </summary>
    public void UpdateSpecialBuildingsData()
    {
        if (onMapAreaList == null || onMapAreaList.Count == 0)
        {
            onMapAreaList = new List<OnMapArea>(GameObject.FindObjectsOfType<OnMapArea>());
        }

        bool found = false;
        if (parcelsList != null)
        {
            for (int i = 0; i < onMapAreaList.Count; i++)
            {
                if (onMapAreaList[i] is SpecialBuilding)
                {
                    if (onMapAreaList[i] is BigSpecialBuildingManager)
                    {
                        PlotData[] data =  onMapAreaList[i].SaveMultipleData();
                        if (data != null)
                        {
                            for (int j = 0; j < data.Length; j++)
                            {
                                found = false;
                                for (int k = 0; k < currentProfile.plots.Count; k++)
                                {
                                    if (currentProfile.plots[k].plotObject == data[j].plotObject && currentProfile.plots[k].project ==  data[j].project)
                                    {
                                        currentProfile.plots[k] = data[j];
                                        found = true;
                                        break;
                                    }
                                }
                                if (found)
                                {
                                    continue;
                                }
                                if (data[j] != null)
                                    currentProfile.plots.Add(data[j]);
                            }
                        }
                    }
                    else
                    {
                        found = false;
                        PlotData data = onMapAreaList[i].SaveData();
                        for (int j = 0; j < currentProfile.plots.Count; j++)
                        {
                            if (currentProfile.plots[j].plotObject == data.plotObject)
                            {
                                currentProfile.plots[j] = data;
                                found = true;
                                break;
                            }
                        }

                        if (data != null && !found)
                            currentProfile.plots.Add(data);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds any missing quest areas to questAreaList, then saves each one, replacing the first
    /// entry with the same plotObject or appending when there is none.
    /// </summary>
    public void UpdateQuestAreasData()
    {
        if (questAreaList == null)
        {
            questAreaList = new List<QuestArea>();
        }

        if (onMapAreaList == null || onMapAreaList.Count == 0)
        {
            onMapAreaList = new List<OnMapArea>(GameObject.FindObjectsOfType<OnMapArea>());
        }

        bool found = false;
        if (questAreaList != null)
        {
            for (int i = 0; i < onMapAreaList.Count; i++)
            {
                if (onMapAreaList[i] is QuestArea)
                {
                    found = false;
                    if (!questAreaList.Contains(onMapAreaList[i] as QuestArea))
                    {
                        questAreaList.Add(onMapAreaList[i] as QuestArea);

                    }

                    PlotData data = onMapAreaList[i].SaveData();
                    for (int j = 0; j < currentProfile.plots.Count; j++)
                    {
                        if (currentProfile.plots[j].plotObject == data.plotObject)
                        {
                            currentProfile.plots[j] = data;
                            found = true;
                            break;
                        }
                        
                    }
                    if (found)
                    {
                        continue;
                    }
                    if (data != null)
                        currentProfile.plots.Add(data);
                    
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds questAreaList from onMapAreaList, adding each non-null QuestArea once.
    /// </summary>
    void LoadQuestsFromScene()
    {
        questAreaList = new List<QuestArea>();
        if (onMapAreaList == null || onMapAreaList.Count == 0)
        {
            onMapAreaList = new List<OnMapArea>(GameObject.FindObjectsOfType<OnMapArea>());
        }

        for (int i = 0; i < onMapAreaList.Count; i++)
        {
            if (onMapAreaList[i] != null && onMapAreaList[i] is QuestArea && !questAreaList.Contains(onMapAreaList[i] as QuestArea))
            {
                questAreaList.Add(onMapAreaList[i] as QuestArea);
            }
        }

    }

    /// <summary>
    /// Rebuilds parcelsList from onMapAreaList, adding each non-null Plot once.
    /// </summary>
    void LoadPlotsFromScene()
    {
        parcelsList = new List<Plot>();
        if (onMapAreaList == null || onMapAreaList.Count == 0)
        {
            onMapAreaList = new List<OnMapArea>(GameObject.FindObjectsOfType<OnMapArea>());
        }

        for (int i = 0; i < onMapAreaList.Count; i++)
        {
            if (onMapAreaList[i] != null && onMapAreaList[i] is Plot && !parcelsList.Contains(onMapAreaList[i] as Plot))
            {
                parcelsList.Add(onMapAreaList[i] as Plot);
            }
        }
    }

    /// <summary>
    /// Coins are added through the payment system, which takes the coin field by ref. Each of the
    /// five skills gains 20000, so GetSumOfExperience rises by 100000 and is logged together with
    /// the player level.
    /// </summary>
    public void DebugMode()
    {
        MGPaymentSystem.GetInstance().AddCoins(5000000, ref currentProfile.profileData.coins);

        GameController.getInstance().currentProfile.profileData.skillPickingUp += 20000 ;
        GameController.getInstance().currentProfile.profileData.skillCementFilling += 20000;
        GameController.getInstance().currentProfile.profileData.skillDigging += 20000;
        GameController.getInstance().currentProfile.profileData.skillRolling += 20000;
        GameController.getInstance().currentProfile.profileData.skillTransporting += 20000 ;
        Debug.Log(GameController.getInstance().GetSumOfExperience() + " ; level = " + GameController.getInstance().currentProfile.playerLevel);
    }

    /// <summary>
    /// Adds up the five skill counters as an int.
    /// </summary>
    public int GetSumOfExperience()
    {
        int sum = 0;

        sum += currentProfile.profileData.skillCementFilling;
        sum += currentProfile.profileData.skillDigging;
        sum += currentProfile.profileData.skillPickingUp;
        sum += currentProfile.profileData.skillRolling;
        sum += currentProfile.profileData.skillTransporting;
        return sum;
    }



    /// <summary>
    /// Keeps a second Autosave start from running beside the first; StopAutosave resets it.
    /// </summary>
    bool runningAutosave = false;

    /// <summary>
    /// The first save happens one interval after the start, not at the start. autosaveInterval is
    /// read again on every pass, and the loop runs until StopAutosave stops it by name.
    /// </summary>
    IEnumerator Autosave()
    {
        if (runningAutosave)
        {
            yield break;
        }
        runningAutosave = true;
        while (true)
        {
            yield return new WaitForSeconds(autosaveInterval);
            SaveGame();
        }
    }

    /// <summary>
    /// StopCoroutine with a string stops only coroutines started with the string overload, which is
    /// how Init and the interval setter start Autosave.
    /// </summary>
    public void StopAutosave()
    {
        runningAutosave = false;
        StopCoroutine("Autosave");
    }

    public void MoveToMainBase(Vehicle veh)
    {
		mainBase.vsp.DeliverVehicle (veh, false);
    }

    /// <summary>
    /// Accepts null: the tracked project is then set to null and the map target point is cleared.
    /// </summary>
    public void SelectConstruction(OnMapArea p)
    {
		currentSelectedConsruction = p;
		UIMapEvents.GetInstance ().ChangeTrackingProject(p, true);
		EventsManager.GetInstance().SelectedTargetMapIconPoint(p != null ? p.transform : null);
	}

    /// <summary>
    /// Each list must already exist, because Clear is called on every one without a null check.
    /// After this, currentProfile is null and the progress handler and autosave are off, so a new
    /// profile and another Init are needed before loading again.
    /// </summary>
    public void Clear()
    {
        vehiclesList.Clear();
        rentalVehicles.Clear();
        currentConsructions.Clear();
        currentQuests.Clear();
        onMapAreaList.Clear();
        questAreaList.Clear();
        stores.Clear();
        storeProducts.Clear();
        productsList.Clear();
        warehouseProducts.Clear();
        questProducts.Clear();
        ownedVehicles.Clear();
        loadingPlots.Clear();
        parcelsList.Clear();
        currentProfile = null;
        EventsManager.OnConstructionProgress -= UpdateSelectedConstruction;
        isGameLoaded = false;
        StopAutosave();
        Profiles.GetInstance().Reinit();
        System.GC.Collect();
    }

	/// <summary>
	/// Adds the amount to the first WAREHOUSE entry for this product, or creates a new WAREHOUSE
	/// entry holding that amount.
	/// </summary>
	public void AddProductToWarehouse(Product prod, int amount)
	{
		for(int i = 0; i < currentProfile.products.Count; i++) {
			if(currentProfile.products[i].location == ProductData.ProductLocation.WAREHOUSE && currentProfile.products[i].product == prod) {
				currentProfile.products[i].amount += amount;
				return;
			}
		}

		ProductData pd = new ProductData(prod);
		pd.amount = amount;
		pd.location = ProductData.ProductLocation.WAREHOUSE;
		currentProfile.products.Add(pd);
		
	}

    /// <summary>
    /// The distance is scaled by traveledDistanceMultiplier. The excavator total grows only when
    /// the exact type is Excavator, since GetType is compared and not tested with "is", and the
    /// achievement gets the total cut to an int.
    /// </summary>
    public void AddTraveledDistance(float distance)
    {
        if (currentProfile == null || currentProfile.profileData == null || environmentConfiguration == null) {
            return;
        }
        

        currentProfile.profileData.traveledKm +=  distance * environmentConfiguration.traveledDistanceMultiplier;

        if (currentVehicle.GetType() == typeof(Excavator))
        {
            currentProfile.profileData.excavatorTraveledKm +=  distance * environmentConfiguration.traveledDistanceMultiplier;
            AchievementsManager.GetInstance().CheckAchievement("excavator_distance", (int)currentProfile.profileData.excavatorTraveledKm);
        }
    }

    public float GetTraveledDist()
    {
        return currentProfile.profileData.traveledKm;
    }

    /// <summary>
    /// Counts finished areas of every kind in onMapAreaList, not just plots.
    /// </summary>
    public int GetConstructionFinished()
    {
        int result = 0;
        for (int i = 0; i < onMapAreaList.Count; i++)
        {
            if (onMapAreaList[i].finished)
            {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// Removes the ON_MAP entry for this product whose saved position lies nearest the object, and
    /// adds one unit to the WAREHOUSE entry. The loop keeps overwriting that entry, so the last
    /// WAREHOUSE entry found is used, or a new one with amount 1 is created. Example: ON_MAP
    /// entries 3 and 8 units away mean the 3-unit one is removed. With no ON_MAP entry,
    /// Remove(null) just returns false.
    /// </summary>
    public void AddProductToWarehouse(DragableProduct product)
    {
        if (product != null && currentProfile.products != null)
        {
            ProductData firstProduct = null;
            ProductData resultProduct = null;
            float minDist = float.MaxValue;
            float dist = 0f;

            for (int i = 0; i < currentProfile.products.Count; i++)
            {
                if (currentProfile.products[i].product == product.product)
                {
                    if (currentProfile.products[i].location == ProductData.ProductLocation.ON_MAP)
                    {
                        dist = Vector3.Distance(currentProfile.products[i].position, product.transform.position);
                        if (dist < minDist)
                        {
                            firstProduct = currentProfile.products[i];
                            minDist = dist;
                        }
                    }
                    else if (currentProfile.products[i].location == ProductData.ProductLocation.WAREHOUSE)
                    {
                        resultProduct = currentProfile.products[i];
                    }
                }
            }
            currentProfile.products.Remove(firstProduct);
            productsList.Remove(product);
            if (resultProduct != null)
            {
                resultProduct.amount++;
            }
            else
            {
                ProductData prodData = new ProductData();
                prodData.product = product.product;
                prodData.location = ProductData.ProductLocation.WAREHOUSE;
                prodData.amount = 1;
                currentProfile.products.Add(prodData);
            }
            Destroy(product.gameObject);
        }
    }

    public List<Rigidbody> allRigidbodies;
    /// <summary>
    /// Returns true when some enabled collider on an active object under a vehicle or product
    /// rigidbody has world bounds intersecting the box's bounds. Both are axis-aligned bounds, so
    /// rotated shapes are tested through their enclosing boxes, and only rigidbodies whose position
    /// is within 10 units of position are checked.
    /// </summary>
    public bool CheckBox(Vector3 position, BoxCollider box)
    {
        allRigidbodies = new List<Rigidbody>();
        for (int i = 0; i < vehiclesList.Count; i++)
        {
            allRigidbodies.Add(vehiclesList[i]._rigidbody);
        }
        for (int i = 0; i < productsList.Count; i++)
        {
            allRigidbodies.Add(productsList[i]._rigidbody);
        }
        if (box != null)
        {
            Bounds b = box.bounds;
            for (int i = 0; i < allRigidbodies.Count; i++)
            {
                if (Vector3.Distance(allRigidbodies[i].position, position) < 10)
                {
                    Collider[] cols = allRigidbodies[i].GetComponentsInChildren<Collider>();
                    for (int j = 0; j < cols.Length; j++)
                    {
                        if (cols[j] != null && cols[j].gameObject.activeSelf && cols[j].enabled)
                        {
                            if (cols[j].bounds.Intersects(b))
                            {
                                return true;
                            }
                        }
                    }
                }
            }  
        }
        return false;
    }

	/// <summary>
	/// Treats the transform as a box of unit size in local space. Doubling the local point and
	/// scaling both sides by localScale reduces the test to |local| &lt; 0.5 on each axis. Example:
	/// with scale x = 4, a local x of 0.4 gives 0.8 × 4 = 3.2 &lt; 4, so it counts. Only a
	/// collider's pivot is tested, not its extent.
	/// </summary>
	public bool CheckBox(Transform position)
	{
        allRigidbodies = new List<Rigidbody>();
        for (int i = 0; i < vehiclesList.Count; i++)
		{
			allRigidbodies.Add(vehiclesList[i]._rigidbody);
		}
		for (int i = 0; i < productsList.Count; i++)
		{
			allRigidbodies.Add(productsList[i]._rigidbody);
		}
        if (position != null)
        {
            for (int i = 0; i < allRigidbodies.Count; i++)
            {
                if (Vector3.Distance(allRigidbodies[i].position, position.position) < 10)
                {
                    Collider[] cols = allRigidbodies[i].GetComponentsInChildren<Collider>();
                    for (int j = 0; j < cols.Length; j++)
                    {
                        if (cols[j] != null && cols[j].gameObject.activeSelf && cols[j].enabled)
						{
							Vector3 lpos = position.InverseTransformPoint (cols[j].transform.position) * 2;
							lpos.x *= position.localScale.x;
							lpos.y *= position.localScale.y;
							lpos.z *= position.localScale.z;

							if (Mathf.Abs (lpos.x) < Mathf.Abs (position.localScale.x)) {
								if (Mathf.Abs (lpos.y) < Mathf.Abs (position.localScale.y)) {
									if (Mathf.Abs (lpos.z) < Mathf.Abs (position.localScale.z)) {
										return true;
									}
								}
							}
						}
                    }
                }
            }
        }
        return false;
    }

	/// <summary>
	/// Gathers every collider, active or not, under rigidbodies within 10 units of position whose
	/// pivot lies inside the box. Scaling by size makes the test |local| &lt; size / 2 per axis,
	/// measured from the box transform's origin; box.center is not read. Example: with size (2, 2,
	/// 2), a local point (0.9, 0, 0) is inside and (1.1, 0, 0) is not.
	/// </summary>
	public Collider[] OverlapBox(Vector3 position, BoxCollider box)
	{
		allRigidbodies = new List<Rigidbody>();
		for (int i = 0; i < vehiclesList.Count; i++)
		{
			allRigidbodies.Add(vehiclesList[i]._rigidbody);
		}
		for (int i = 0; i < productsList.Count; i++)
		{
			allRigidbodies.Add(productsList[i]._rigidbody);
		}
        Bounds b = box.bounds;

        List<Collider> cols = new List<Collider>();
		if (box != null)
		{ 
			Transform t = box.transform;
			for (int i = 0; i < allRigidbodies.Count; i++)
			{
				if (Vector3.Distance(allRigidbodies[i].position, position) < 10)
				{
					Collider[] cls = allRigidbodies[i].GetComponentsInChildren<Collider>();
					for (int j = 0; j < cls.Length; j++)
					{
						
						Vector3 lpos = t.InverseTransformPoint (cls[j].transform.position) * 2;
						lpos.x *= t.localScale.x;
						lpos.y *= t.localScale.y;
						lpos.z *= t.localScale.z;

						if (Mathf.Abs (lpos.x) < Mathf.Abs (t.localScale.x * box.size.x)) {
							if (Mathf.Abs (lpos.y) < Mathf.Abs (t.localScale.y * box.size.y)) {
								if (Mathf.Abs (lpos.z) < Mathf.Abs (t.localScale.z * box.size.z)) {
									cols.Add (cls[j]);
								}
							}
						}
					}
				}
			}
		}
		return cols.ToArray();
	}

    public delegate void GameStarted();

    /// <summary>
    /// Enum type of the gameState field, which this class never changes.
    /// </summary>
    public enum GameState
    {
        START,
        RUNNING,
        PAUSED
    }

    public enum Spawnpoints
    {
        MAIN_BASE,
        COMMON_STORE,
        GRAVEL_PIT,
        SAWMILL,
        CUSTOM_POINT
    }
}
