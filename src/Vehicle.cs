/*
 * Runs one drivable machine in the scene. Enabling it gathers its physics bodies once and starts a
 * polling loop that freezes those bodies and hides the wheel objects when the driven vehicle is
 * farther than freezeDistance, then wakes them when it comes back in range. SetActive,
 * PauseVehicle and ResumeVehicle toggle input, lights, animations and the controller around that
 * freeze. The virtual hooks let subclasses add per-machine behaviour for working, mode changes,
 * camera selection and saving. MoveToPosition is the single teleport routine: the reset paths all
 * use it, and it also drops any trailer coupling of GameController's current vehicle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityStandardAssets.Vehicles.Car;

public class Vehicle : MonoBehaviour
{
    /// <summary>
    /// Signature shared by the two static events; listeners receive the vehicle that raised them.
    /// </summary>
    public delegate void VehicleParamDelegate(Vehicle vehicle);
    /// <summary>
    /// Raised from SetActive each time a vehicle becomes the active one, after any resume.
    /// </summary>
    public static event VehicleParamDelegate OnVehicleActive;
    /// <summary>
    /// Raised from ChangeMode after curState has been updated and the ModeChanged hook has run.
    /// </summary>
    public static event VehicleParamDelegate OnVehicleModeChange;

    /// <summary>
    /// Passed to SetWiesiekState, which picks which of the two models is shown and the near clip
    /// plane of the game camera.
    /// </summary>
    public enum WiesiekState
    {
        Inside,
        Outside,
        Disabled
    }
    public VehicleObject vehicleObject;
    public bool isActive;
    public bool isPaused;
    public bool isAvailable = true;
    /// <summary>
    /// Radius around GameController's current vehicle inside which checkForActive keeps this
    /// vehicle's bodies simulated; beyond it they are frozen.
    /// </summary>
    public float freezeDistance = 15f;
    public GameObject wiesiek;
    public GameObject wiesiekCrane;
    public GameObject wiesiekInside;
    public GameObject wiesiekLast;
    /// <summary>
    /// Main body; if it is left empty in the inspector, InitVehicle fills it from this GameObject.
    /// </summary>
    public Rigidbody _rigidbody;
    public List<CameraPoint> cameraPoints;
    /// <summary>
    /// Unlocked by StartVehicle unless the vehicle is stationary.
    /// </summary>
    public List<CameraPoint> workCameras;
    public CameraPoint driverCam;
    [EnumFlags]
    public VehicleState curState;
    [EnumFlags]
    public VehicleType type;
    public EVP.VehicleController controller;
    public EVP.VehicleStandardInput input;
    /// <summary>
    /// Applied to both forward and reverse top speed while SlowDownToWork is in effect.
    /// </summary>
    public float workingSpeed;
    protected bool isWorking;
    /// <summary>
    /// Non-kinematic child rigidbodies collected once by SetUpBodiesCheck; pausing makes them
    /// kinematic and unpausing makes them dynamic again.
    /// </summary>
    protected List<Rigidbody> bodiesToStop;
    [HideInInspector]
    public CameraPoint currentCameraPoint;
    /// <summary>
    /// Set while inside a trigger tagged WorkingZone and cleared on leaving it.
    /// </summary>
    public bool canWork;
    /// <summary>
    /// While true, UnpauseBodies does nothing and checkForActive treats the vehicle as out of
    /// range, so it stays frozen.
    /// </summary>
    public bool isTransported;
    public int exp;
    /// <summary>
    /// Kept so OnDisable can unsubscribe ReceiveInput from the same event it was added to.
    /// </summary>
    private MgEventStringFloat steeringEvent;
    [Flags]
    public enum VehicleState
    {
        None = 0,
        Active = 1,
        CHANGED = 2,
        CHANGED_CAMERA = 4,
        EMPTY = 8,
        FULL = 16,
        CHANGED_CAPACITY = 32,
        WORKING = 64
    };
    [Flags]
    public enum VehicleType
    {
        None = 0,
        Digger = 1,
        DumpTruck = 2,
        CementMixer = 4,
        PileDriver = 8,
        Crane = 16,
        CementPomp = 32
    };

    /// <summary>
    /// Wheel objects that are hidden while the bodies are frozen; Start fills the array from the
    /// controller's wheel colliders when it is left empty.
    /// </summary>
    public GameObject[] wheels;
    private Vehicle tmpv;
    /// <summary>
    /// Frames counted so far in the current real-time second by FPSCounter.
    /// </summary>
    private int count;
    public LayerMask mask;

    /// <summary>
    /// Makes SetUpBodiesCheck run its body only once per component.
    /// </summary>
    private bool settingUpBodiesDone;
    /// <summary>
    /// True once PauseRigidbodies has finished freezing the bodies, and false again after
    /// UnpauseBodies.
    /// </summary>
    private bool pausedBodies;
    /// <summary>
    /// Set once bodiesToStop exists; the pause and polling coroutines wait on it.
    /// </summary>
    private bool bodiesListFilled;
    /// <summary>
    /// Stops a second checkForActive loop from starting; OnDisable clears it.
    /// </summary>
    private bool checkingCoroutine;

    /// <summary>
    /// A stationary vehicle skips profile changes on pause and resume, keeps its main body
    /// kinematic on unpause, and leaves its work cameras locked.
    /// </summary>
    public bool isStationary;

    public Transform mapIcon;
    public Mesh iconMesh;
    private MapIconPoint vehcileMapPoint;
    /// <summary>
    /// Map icon instance created in Start; LateUpdate moves it to follow the vehicle and OnDestroy
    /// destroys it.
    /// </summary>
    private Transform mapPointGO;

    [HideInInspector] public Projector[] projectors;

    public LensFlare[] brakeLight;
    public LensFlare[] revLight;
    public LensFlare[] frontLight;

    /// <summary>
    /// Box in local space used by ResetVehicleToNearestRoadPoint to test for occupants, by
    /// MoveToPosition to set the height above ground, and by OnDrawGizmos.
    /// </summary>
    public Bounds collisionCheckBounds;

    [Tooltip("Nadpisanie pozycji kamery do trybu SmoothFollow")]
    public Transform cameraPositionOverride;
    [Tooltip("Dodatkowy obrazek wyswietlany na panelu zmiany pojazdu")]
    public Sprite additionalSwitchImage;

    /// <summary>
    /// Hides the wiesiek model on any vehicle that is not the current one, creates and configures
    /// the map icon, and falls back to the controller's wheel colliders for wheels. It also puts
    /// wiesiekInside and every skinned mesh under it on the Invisible layer, and resets the vehicle
    /// if it starts below y = -100.
    /// </summary>
    public virtual void Start()
    {
        if (GameController.getInstance().currentVehicle != this && wiesiek != null)
        {
            SetWiesiekState(WiesiekState.Disabled);
        }

        projectors = GetComponentsInChildren<Projector>();

        mapPointGO = Instantiate<Transform>(mapIcon);
        mapPointGO.localPosition = new Vector3(0, 25, 0);
        MapIconPoint tmp = mapPointGO.GetComponent<MapIconPoint>();
        tmp.vehicle = this;
        tmp.type = MapIconPoint.MapIconType.VEHICLE;
        tmp.mesh = iconMesh;
        tmp.Refresh();
        vehcileMapPoint = tmp;
        Transform t = mapPointGO.GetComponent<Transform>();

        if (wheels == null || wheels.Length == 0)
        {
            if (controller != null)
            {
                wheels = new GameObject[controller.wheels.Length];
                for (int i = 0; i < wheels.Length; i++)
                {
                    wheels[i] = controller.wheels[i].wheelCollider.gameObject;
                }
            }
        }

        if (wiesiekInside != null)
        {
            wiesiekInside.layer = LayerMask.NameToLayer("Invisible");
            // Same layer change that SetModelLayer makes, applied here so the inside model starts
            // hidden.
            for (int i1 = 0; i1 < wiesiekInside.GetComponentsInChildren<SkinnedMeshRenderer>().Length; ++i1)
                wiesiekInside.GetComponentsInChildren<SkinnedMeshRenderer>()[i1].gameObject.layer = LayerMask.NameToLayer("Invisible");
        }

        if (transform.position.y < -100f)
            ResetVehicle();
    }

    protected virtual void LateUpdate()
    {
        // Keeps the icon above the vehicle on x and z at a fixed height, whatever happens to the
        // vehicle's own y.
        if (mapPointGO != null)
          mapPointGO.position = new Vector3(transform.position.x, 125, transform.position.z);  
        // The driven vehicle's motion this frame counts as travelled distance (a teleport moves no body).
        if (GameController.getInstance().currentVehicle == this && _rigidbody != null)
            GameController.getInstance().AddTraveledDistance(_rigidbody.velocity.magnitude * Time.deltaTime);
    }
    void OnDestroy()
    {
        if (mapPointGO != null)
            Destroy(mapPointGO.gameObject);
    }

    /// <summary>
    /// On first enable, InitVehicle starts SetUpBodiesCheck, which starts checkForActive when it
    /// finishes. On later enables the list already exists, so the polling loop is restarted here.
    /// If the event system does not exist yet, subscription is deferred to WaitForEvents.
    /// </summary>
    public virtual void OnEnable()
    {

        InitVehicle();
        if (bodiesListFilled)
        {
            StartCoroutine("checkForActive");
        }

        input = GetComponentInChildren<EVP.VehicleStandardInput>();

        if (MgEventSystem.instance != null)
        {
            steeringEvent = MgEvents<MgEventStringFloat>.instance["SteeringEvent"];
            if (steeringEvent != null)
            {
                steeringEvent += ReceiveInput;    
            }
        }
        else
        {
            StartCoroutine("WaitForEvents");
        }
    }
    /// <summary>
    /// Polls once per frame until the event system exists, then subscribes ReceiveInput exactly as
    /// OnEnable would have done.
    /// </summary>
    private IEnumerator WaitForEvents()
    {
        while (MgEventSystem.instance == null)
        {
            yield return new WaitForEndOfFrame();
        }
        if (MgEventSystem.instance != null)
        {
            steeringEvent = MgEvents<MgEventStringFloat>.instance["SteeringEvent"];
            if (steeringEvent != null)
            {
                steeringEvent += ReceiveInput;
            }
        }
    }
    /// <summary>
    /// Unsubscribes from steering input and stops the polling loop by name. It also clears the
    /// guard flags so the next OnEnable can start checkForActive again and a later pause is not
    /// blocked by a stale pausing flag.
    /// </summary>
    public virtual void OnDisable()
    {
        if (steeringEvent != null)
        {
            steeringEvent -= ReceiveInput;
        }
        StopCoroutine("checkForActive");
        checkingCoroutine = false;
        pausing = false;
    }



    /// <summary>
    /// Base handler for steering events does nothing; subclasses override it.
    /// ChangeSteeringToDriveMode also calls it directly with ("ChangeMode", -1).
    /// </summary>
    protected virtual void ReceiveInput(string name, float value)
    {

    }
    #region init
    bool inited;
    public bool enableFPSCounter = false;
    /// <summary>
    /// Runs only once per component: it caches the controller, input and rigidbody from this
    /// GameObject and starts collecting bodies. Many methods call it lazily when a cached reference
    /// is still null.
    /// </summary>
    public void InitVehicle()
    {
        if (!inited)
        {
            inited = true;
            controller = GetComponent<EVP.VehicleController>();
            input = GetComponent<EVP.VehicleStandardInput>();
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }

            StartCoroutine("SetUpBodiesCheck");
        }
    }
    #endregion
    #region state
    /// <summary>
    /// Turns off every front, brake and reverse light; called when the vehicle is paused.
    /// </summary>
    protected virtual void StopVehicle()
    {
        for(int i = 0; i < frontLight.Length; i++)
        {
            frontLight[i].enabled = false;
        }
        for (int i = 0; i < brakeLight.Length; i++)
        {
            brakeLight[i].enabled = false;
        }
        for (int i = 0; i < revLight.Length; i++)
        {
            revLight[i].enabled = false;
        }
    }
    /// <summary>
    /// Unlocks the work cameras of vehicles that move; stationary vehicles leave them as they are.
    /// </summary>
    protected virtual void StartVehicle()
    {
        if (!isStationary)
        {
            for (int i = 0; i < workCameras.Count; ++i)
            {
                workCameras[i].isLocked = false;
            }
        }
    }
    /// <summary>
    /// Activation resumes only when the vehicle is paused, and raises OnVehicleActive every time.
    /// Deactivation starts a pause only when the vehicle is not already paused, and waits for it to
    /// settle rather than freezing at once.
    /// </summary>
    public void SetActive(bool isActiveBool)
    {
        isActive = isActiveBool;
        if (isActive)
        {
            if (isPaused)
            {
                ResumeVehicle();
            }

            if (OnVehicleActive != null)
            {
                OnVehicleActive(this);
            }
        }
        else
        {
            if (!isPaused)
            {
                PauseVehicle(false);
            }
        }
    }
    #endregion
    #region triggers
    /// <summary>
    /// Entering a WorkingZone allows work, and a Killzone sends the vehicle back via ResetVehicle.
    /// Either way the controller mask is refreshed from canWork, and the controller is initialised
    /// first because a trigger can fire before OnEnable has cached it.
    /// </summary>
    public virtual void OnTriggerEnter(Collider col)
    {
        if (col != null && col.gameObject != null)
        {
            if (controller == null)
            {
                InitVehicle();
            }
            if (col.CompareTag("WorkingZone"))
            {
                canWork = true;
            }
            else if (col.CompareTag("Killzone"))
            {
                ResetVehicle();
            }
            if (controller != null)
            {
                controller.ChangeMask(canWork);
            }
        }
    }
    /// <summary>
    /// Leaving a WorkingZone disallows work; the controller mask is refreshed from canWork on any
    /// exit.
    /// </summary>
    public virtual void OnTriggerExit(Collider col)
    {
        if (col != null)
        {
            if (col.CompareTag("WorkingZone"))
            {
                canWork = false;
            }
            if (controller != null)
            {
                controller.ChangeMask(canWork);
            }
        }
    }
    #endregion

    #region change modes
    /// <summary>
    /// Does nothing when the requested mode equals curState or CanChangeMode refuses it. Otherwise
    /// it stores the mode, runs the ModeChanged hook and then raises OnVehicleModeChange.
    /// </summary>
    public bool ChangeMode(VehicleState mod)
    {
        if (curState != mod && CanChangeMode(mod))
        {
            curState = mod;
            ModeChanged(mod);
            if (OnVehicleModeChange != null)
            {
                OnVehicleModeChange(this);
                return true;
            }
        }
        return false;
    }
    #endregion
    #region workingState
    /// <summary>
    /// Does nothing while already working. It caps both top speeds at workingSpeed, sets the
    /// working handbrake and runs PrepareToWork before marking the vehicle as working. ChangeMask
    /// is also called by the trigger handlers with canWork, so the most recent caller sets the
    /// mask.
    /// </summary>
    public void SlowDownToWork()
    {
        if (!isWorking)
        {

            if (controller != null)
            {
                controller.maxSpeedForward = workingSpeed;
                controller.maxSpeedReverse = workingSpeed;
                controller.workingHandbrake = true;
            }

            PrepareToWork();
            isWorking = true;
            if (controller != null)
            {
                controller.ChangeMask(isWorking);
            }
        }
    }
    /// <summary>
    /// Reverses SlowDownToWork: it restores the controller's constant top speeds, releases the
    /// working handbrake and runs PrepareToDrive. The bool that PrepareToDrive returns is not used
    /// here.
    /// </summary>
    public void SpeedUpAfterWork()
    {
        if (isWorking)
        {
            if (controller != null)
            {
                controller.maxSpeedForward = controller.constMaxSpeedForward;
                controller.maxSpeedReverse = controller.constMaxSpeedReverse;
                controller.workingHandbrake = false;
            }
            PrepareToDrive();
            isWorking = false;
            if (controller != null)
            {
                controller.ChangeMask(isWorking);
            }
        }
    }
    public virtual void PrepareToWork()
    {

    }
    public virtual bool PrepareToDrive()
    {
        return true;
    }
    #endregion
    #region can function in base class

    public virtual void ModeChanged(VehicleState mod)
    {

    }
    public virtual bool CanChangeMode(VehicleState mod)
    {
        return true;
    }
    #endregion
    /// <summary>
    /// Returns the first camera point whose modes include mod and whose isStatic matches, or null
    /// when none does.
    /// </summary>
    public CameraPoint GetCameraPoint(VehicleState mod, bool isStatic)
    {
        return cameraPoints.Find(n => n.modes.Exists(m => m == mod) && n.isStatic == isStatic);
    }
    public CameraPoint GetNextCameraPoint()
    {
        return GetNextCameraPoint(curState);
    }
    /// <summary>
    /// Cycles through the camera points that list mod, in list order. For example, with three
    /// matches and the current point at index 2, index + 1 = 3 is not below 3, so it wraps to the
    /// first. A current point outside the list gives IndexOf -1 and therefore the first entry; no
    /// match at all returns null.
    /// </summary>
    public CameraPoint GetNextCameraPoint(VehicleState mod)
    {
        List<CameraPoint> c = cameraPoints.FindAll(n => n.modes.Exists(m => m == mod));
        if (c != null && c.Count > 0)
        {
            int index = c.IndexOf(currentCameraPoint);
            if (index + 1 < c.Count)
            {
                return c[index + 1];
            }
            else
            {
                return c[0];
            }
        }
        return null;
    }
    /// <summary>
    /// Ignored on an inactive GameObject. It disables input, lights, animations and the controller,
    /// and applies the profile's vehicle changes unless the vehicle is stationary. Freezing the
    /// bodies is left to PauseRigidbodies, which by default waits for the vehicle to come to rest.
    /// </summary>
    public void PauseVehicle(bool instantly = false)
    {
        if (gameObject.activeSelf)
        {
            EVP.RigidbodyPause pause = GetComponent<EVP.RigidbodyPause>();
            if (input == null)
            {
                InitVehicle();
            }
            if (input != null)
            {
                input.enabled = false;
            }
            if (pause != null)
            {
                pause.Pause();
            }
            StopVehicle();
            VehicleAnimations[] anims = GetComponentsInChildren<VehicleAnimations>();
            for (int i = 0; i < anims.Length; i++)
            {
                anims[i].enabled = false;
            }

            isPaused = true;

            if (controller != null)
            {
                controller.isActive = false;
            }
            if (!isStationary && GameController.getInstance().currentProfile != null)
            {
                GameController.getInstance().currentProfile.ApplyVehicleChanges(this);
            }
            StartCoroutine("PauseRigidbodies", instantly);


        }
    }
    /// <summary>
    /// Requires an active GameObject and a loaded game. It mirrors PauseVehicle by enabling input,
    /// animations and the controller, then unfreezes the bodies at once. Front lights are switched
    /// off again, so they stay off after a resume.
    /// </summary>
    public void ResumeVehicle()
    {
        if (gameObject != null && gameObject.activeSelf && GameController.getInstance().isGameLoaded)
        {
            EVP.RigidbodyPause pause = GetComponent<EVP.RigidbodyPause>();
            if (input == null)
            {
                InitVehicle();
            }
            if (input != null)
            {
                input.enabled = true;
            }

            StartVehicle();
            VehicleAnimations[] anims = GetComponentsInChildren<VehicleAnimations>();
            if (anims != null)
            {
                for (int i = 0; i < anims.Length; i++)
                {
                    anims[i].enabled = true;
                }
            }
            isPaused = false;
            if (controller != null)
            {
                controller.isActive = true;
            }
            if (!isStationary && GameController.getInstance().currentProfile != null)
            {
                GameController.getInstance().currentProfile.ApplyVehicleChanges(this);
            }


            UnpauseBodies();
            if (frontLight != null)
            {
                for (int i = 0; i < frontLight.Length; i++)
                {
                    if (frontLight[i] != null)
                    {
                        frontLight[i].enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Base hook for restoring per-vehicle state from saved key/value pairs; it does nothing here.
    /// </summary>
    public virtual void LoadVariables(Dictionary<string, string> variables)
    {

    }
    /// <summary>
    /// Base save hook; it returns an empty dictionary so callers always get a non-null result.
    /// </summary>
    public virtual Dictionary<string, string> SaveVariables()
    {
        return new Dictionary<string, string>();
    }

    /// <summary>
    /// Prefers the main base's spawn point. Without one it keeps the current x and z and lifts the
    /// vehicle to one unit above the base. With no base at all it uses a fixed height of 58. It
    /// always returns true.
    /// </summary>
    public virtual bool ResetVehicle()
    {
        if (GameController.getInstance().mainBase != null)
        {
            Transform trans = GameController.getInstance().mainBase.GetVehicleSpawnPoint();
            if (trans != null)
            {
                MoveToPosition(trans);
            }
            else
            {
                MoveToPosition(new Vector3(transform.position.x, GameController.getInstance().mainBase.transform.position.y + 1, transform.position.z), Quaternion.identity);
            }

        }
        else
        {
            MoveToPosition(new Vector3(transform.position.x, 58, transform.position.z), Quaternion.identity);
        }
        return true;
    }

    /// <summary>
    /// Returns false only when the road manager finds no nearest point. Otherwise it walks road
    /// points until one is free and teleports GameController's current vehicle there, facing
    /// opposite to the point's direction.
    /// </summary>
    public virtual bool ResetVehicleToNearestRoadPoint()
    {
        MGRoadManager.NavigationPoint pos = MGRoadManager.GetInstance().GetNearestPoint(transform, null, true, false);
        if (pos == null)
        {
            return false;
        }
        Quaternion q = new Quaternion();
        // A position far below the map is used as the marker for "no spawn point chosen yet"; the
        // do-while loop repeats while spawnPoint still equals it.
        Vector3 spawnPoint = Vector3.up * -10000f;

        HashSet<MGRoadManager.NavigationPoint> checkedPoints = new HashSet<MGRoadManager.NavigationPoint>();
        VehicleAIControlHigh vaich = null;
        Vehicle vehicle = null;
        int runCount = 0;

        do
        {
            Vector3 boundsPos = collisionCheckBounds.center + pos.position;
            Vector3 boundsSize = collisionCheckBounds.size;
            q = Quaternion.LookRotation(VectorUtils.to3D(VectorUtils.Rotate(VectorUtils.xz(pos.direction), 180), 0));
            spawnPoint = pos.position;
            Debug.DrawLine(transform.position, spawnPoint, Color.green, 5);
            Collider[] cols = null;

            cols = Physics.OverlapBox(boundsPos, boundsSize / 2f, q, GameController.getInstance().vehiclesMask);

            // AI-controlled vehicles found in the box are deactivated and do not block the point.
            // Another Vehicle blocks it and moves the search on to the next crossing or street
            // point. If that point was already checked, the break keeps the current spawnPoint and
            // the search ends there even though it is occupied.
            for (int i = 0; i < cols.Length; i++)
            {
                vaich = cols[i].GetComponentInParent<VehicleAIControlHigh>();
                if (vaich != null)
                {
                    vaich.SetActive(false);
                }
                else if (cols[i] != null)
                {
                    vehicle = cols[i].GetComponentInParent<Vehicle>();
                    if (vehicle != null)
                    {
                        if (checkedPoints.Contains(pos))
                        {
                            break;
                        }
                        else
                        {
                            spawnPoint = Vector3.up * -10000f;
                            checkedPoints.Add(pos);
                            if (pos.isCrossing)
                            {
                                pos = MGRoadManager.GetInstance().GetNextCrossingPoint(pos, vehicle.transform, true);
                            }
                            else
                            {
                                pos = MGRoadManager.GetInstance().GetNextStreetPoint(pos, true);
                            }
                            break;
                        }
                    }
                }
                vaich = null;
            }

            runCount++;
            // From the tenth pass onward the search gives up and uses the nearest road point,
            // whether or not it is occupied.
            if (runCount > 9)
            {
                pos = MGRoadManager.GetInstance().GetNearestPoint(transform, null, true, false);

                spawnPoint = pos.position;
            }
        } while (spawnPoint == Vector3.up * -10000f);

        if (GameController.getInstance().currentVehicle is Trailer)
        {
            Trailer tch = GameController.getInstance().currentVehicle.GetComponent<Trailer>();
            if (tch.connector != null)
            {
                tch.connector.Disconecting();
            }
        }
        if (GameController.getInstance().currentVehicle is SemiTractor)
        {
            SemiTractor tch = GameController.getInstance().currentVehicle.GetComponent<SemiTractor>();
            if (tch.conector != null)
            {
                TrailerConector trailerConectorObj = GameController.getInstance().currentVehicle.GetComponent<SemiTractor>().conector;

                trailerConectorObj.Disconecting();
                tch.conector = null;
                tch.conected = false;
                tch.disconectingTriger = true;
                MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.TRAILER_DISCONNECTED, null, null);
            }
        }
        // Clears this vehicle's own velocities before the teleport so it does not keep moving
        // after it.
        _rigidbody.velocity = Vector3.zero;
        _rigidbody.angularVelocity = Vector3.zero;
        GameController.getInstance().currentVehicle.MoveToPosition(spawnPoint, q);

        return true;
    }

    /// <summary>
    /// Turns the frame counter off and initialises the vehicle. When a profile is loaded it
    /// re-reads input from the children, where OnEnable also looks.
    /// </summary>
    protected virtual void SetUp()
    {
        enableFPSCounter = false;
        InitVehicle();
        if (GameController.getInstance() != null)
        {
            if (GameController.getInstance().currentProfile != null)
            {
                input = GetComponentInChildren<EVP.VehicleStandardInput>();
            }
        }
    }
    /// <summary>
    /// Counts frames while enableFPSCounter is set and resets the count each time a full real-time
    /// second has passed, so count holds the frames seen so far in the current second.
    /// </summary>
    IEnumerator FPSCounter()
    {
        float time = Time.realtimeSinceStartup;
        YieldInstruction yi = new WaitForEndOfFrame();
        while (true)
        {
            if (enableFPSCounter)
            {
                if (Time.realtimeSinceStartup - time >= 1)
                {
                    count = 0;
                    time = Time.realtimeSinceStartup;
                }
                count++;
            }

            yield return yi;
        }
    }


    bool pausing;
    YieldInstruction waitForFrame;

    /// <summary>
    /// Exits at once if the bodies are already frozen or a freeze is in progress. Unless instantly
    /// is set, it waits until the main body is almost at rest: speed squared at most 0.01 and
    /// angular speed squared at most 0.1. It then makes the collected bodies kinematic, runs the
    /// subclass hook and hides every wheel object.
    /// </summary>
    IEnumerator PauseRigidbodies(bool instantly = false)
    {
        if (pausedBodies || pausing)
        {
            yield break;
        }
        pausing = true;
        if (!bodiesListFilled)
        {
            yield return StartCoroutine(SetUpBodiesCheck());

        }
        if (_rigidbody == null)
        {
            InitVehicle();
        }
        if (waitForFrame == null)
        {
            waitForFrame = new WaitForEndOfFrame();
        }
        if (!instantly)
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponentInChildren<Rigidbody>();
            }
            while (_rigidbody.velocity.sqrMagnitude > 0.01f || _rigidbody.angularVelocity.sqrMagnitude > 0.1f || !bodiesListFilled)
            {
                yield return waitForFrame;
            }
        }
        if (bodiesToStop != null)
        {
            for (int i = 0; i < bodiesToStop.Count; i++)
            {
                if (bodiesToStop[i] != null)
                {
                    bodiesToStop[i].isKinematic = true;
                }
            }
        }

        OnPauseRigidbodies();

        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].SetActive(false);
        }
        pausedBodies = true;
        pausing = false;
    }

    /// <summary>
    /// Skipped when the bodies were never collected, are not frozen, the vehicle is being
    /// transported or the game is not loaded. It shows the wheels again and cancels any pending
    /// freeze. It restores dynamics to the collected bodies, but a stationary vehicle first sets
    /// its main body to kinematic.
    /// </summary>
    void UnpauseBodies()
    {
        if (!bodiesListFilled || !pausedBodies || isTransported || !GameController.getInstance().isGameLoaded)
        {
            return;
        }
        if (_rigidbody == null)
        {
            InitVehicle();
        }
        WheelCollider w = null;
        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i] != null)
            {
                w = wheels[i].GetComponentInChildren<WheelCollider>();
                break;
            }
        }
        if (w == null)
        {
            w = GetComponentInChildren<WheelCollider>();
        }
        if (w != null)
        {
            // Sets the wheel substep threshold to 1000 with one substep below and one above it.
            // This is done once before the bodies wake and again after.
            w.ConfigureVehicleSubsteps(1000, 1, 1);
        }

        for (int i = 0; i < wheels.Length; i++)
        {
            if (wheels[i] != null)
            {
                wheels[i].SetActive(true);
            }
        }

        StopCoroutine("PauseRigidbodies");
        pausing = false;
        if (isStationary)
        {
            _rigidbody.isKinematic = true;
        }
        if (bodiesToStop != null)
        {
            for (int i = 0; i < bodiesToStop.Count; i++)
            {
                if (bodiesToStop[i] != null)
                {
                    bodiesToStop[i].isKinematic = false;
                }
            }
        }

        OnUnpauseRigidbodies();

        pausedBodies = false;

        if (w != null)
        {
            w.ConfigureVehicleSubsteps(1000, 1, 1);
        }

    }

    /// <summary>
    /// Used to wake the bodies when col touches the vehicle: unfreeze now, then start a fresh
    /// non-instant freeze that waits until the vehicle settles again. A pending freeze is cancelled
    /// by name only when the collider carries this same Vehicle.
    /// </summary>
    public void UpdateBodies(Collider col)
    {
        if (_rigidbody == null)
        {
            InitVehicle();
        }
        if (col.GetComponent<Vehicle>() == this)
            StopCoroutine("PauseRigidbodies");

        pausing = false;

        UnpauseBodies();

        StartCoroutine("PauseRigidbodies", false);
    }

    /// <summary>
    /// The polling loop waits for GameController, the body list and a current vehicle, then
    /// re-checks every 0.2 to 0.25 seconds. Each instance picks its own random interval. Within
    /// freezeDistance of the current vehicle, and while not transported, frozen bodies are woken.
    /// Otherwise a freeze starts unless one is done or running.
    /// </summary>
    IEnumerator checkForActive()
    {
        if (checkingCoroutine)
        {
            yield break;
        }

        checkingCoroutine = true;
        WaitForSeconds wfs = new WaitForSeconds(UnityEngine.Random.Range(0.2f, 0.25f));
        while (GameController.getInstance() == null)
        {
            yield return waitForFrame;
        }
        while (!bodiesListFilled)
        {
            yield return waitForFrame;
        }
        while (GameController.getInstance().currentVehicle == null)
        {
            yield return waitForFrame;
        }
        while (true)
        {
            if (!isTransported && Vector3.Distance(GameController.getInstance().currentVehicle.transform.position, transform.position) < freezeDistance)
            {
                if (pausedBodies)
                {
                    UnpauseBodies();
                }
            }
            else
            {
                if (!pausedBodies && !pausing)
                {
                    StartCoroutine("PauseRigidbodies", false);
                }
            }
            yield return wfs;
        }
    }

    /// <summary>
    /// Runs once. It collects every child rigidbody and limits its depenetration speed to 0.4,
    /// including bodies that are kinematic. It then drops the kinematic ones so unpausing never
    /// turns them dynamic, and finally starts the polling loop.
    /// </summary>
    IEnumerator SetUpBodiesCheck()
    {
        if (settingUpBodiesDone)
        {
            yield break;
        }
        settingUpBodiesDone = true;
        bodiesToStop = new List<Rigidbody>(GetComponentsInChildren<Rigidbody>());
        for (int i = 0; i < bodiesToStop.Count; ++i)
        {
            bodiesToStop[i].maxDepenetrationVelocity = 0.4f;
        }
        bodiesToStop.RemoveAll(n => n.isKinematic);
        bodiesListFilled = true;
        StartCoroutine("checkForActive");
    }

    /// <summary>
    /// Teleports the vehicle. It switches steering back to drive mode, resets joints and briefly
    /// shows the wheels of a frozen vehicle while it moves, then hides them again. It also
    /// disconnects trailer coupling on GameController's current vehicle, reapplies the profile and
    /// restarts map navigation when this is the driven vehicle.
    /// </summary>
    public virtual void MoveToPosition(Vector3 pos, Quaternion rotation)
    {
        if (!isStationary)
        {
            ChangeSteeringToDriveMode();
        }
        
        ResetJoints();
        if (pausedBodies && wheels != null)
        {
            for (int i = 0; i < wheels.Length; ++i)
            {
                if (wheels[i] != null)
                {
                    wheels[i].SetActive(true);
                }
            }
        }
        WheelCollider w = null;
        if (wheels != null)
        {
            // Unlike UnpauseBodies, this loop keeps going and ends with the wheel collider of the
            // last non-null wheel.
            for (int i = 0; i < wheels.Length; i++)
            {
                if (wheels[i] != null)
                {
                    w = wheels[i].GetComponentInChildren<WheelCollider>();
                }
            }
        }
        if (w == null)
        {
            w = GetComponentInChildren<WheelCollider>();
        }
        if (w != null)
        {
            w.ConfigureVehicleSubsteps(1000, 1, 1);
        }
        RaycastHit hit;
        int onlyGroundMask = (1 << LayerMask.NameToLayer("Ground"));
        // Ground within five units below the target lowers it by hit distance minus box
        // half-height plus box centre height plus 0.1. For example, a hit at 3 with half-height 1
        // and centre 0.5 lowers pos.y by 2.6. With no ground hit, pos is used as given.
        if (Physics.Raycast(pos, Vector3.down, out hit, 5, onlyGroundMask, QueryTriggerInteraction.Ignore))
        {
            float distance = hit.distance;
            distance -= collisionCheckBounds.extents.y;
            distance += collisionCheckBounds.center.y;
            distance += 0.1f;
            pos.y -= distance;
        }

        if (GameController.getInstance().currentVehicle != null && GameController.getInstance().currentVehicle is Trailer)
        {
            Trailer tch = GameController.getInstance().currentVehicle.GetComponent<Trailer>();
            if (tch != null && tch.connector != null)
            {
                tch.connector.Disconecting();
            }
        }
        if (GameController.getInstance().currentVehicle != null && GameController.getInstance().currentVehicle is SemiTractor)
        {
            SemiTractor tch = GameController.getInstance().currentVehicle.GetComponent<SemiTractor>();
            if (tch != null && tch.conector != null)
            {
                TrailerConector trailerConectorObj = GameController.getInstance().currentVehicle.GetComponent<SemiTractor>().conector;

                trailerConectorObj.Disconecting();
                tch.conector = null;
                tch.conected = false;
                tch.disconectingTriger = true;
                MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.TRAILER_DISCONNECTED, null, null);
            }
        }
        transform.position = pos;
        transform.rotation = rotation;
        if (GameController.getInstance().currentProfile != null)
        {
            GameController.getInstance().currentProfile.ApplyVehicleChanges(this);
        }

        if (w != null)
        {
            w.ConfigureVehicleSubsteps(1000, 1, 1);
        }
        if (pausedBodies && wheels != null)
        {
            for (int i = 0; i < wheels.Length; i++)
            {
                if (wheels[i])
                {
                    wheels[i].SetActive(false);
                }
            }
        }
        if (GameController.getInstance().currentVehicle == this && MapNavigation.GetInstance() != null)
        {
            MapNavigation.GetInstance().RestartNavigation();
        }
    }


    /// <summary>
    /// Teleports to t's position and rotation; a null transform is ignored.
    /// </summary>
    public virtual void MoveToPosition(Transform t)
    {
        if (t != null)
        {
            MoveToPosition(t.position, t.rotation);
        }
    }
    /// <summary>
    /// Base hook called before each teleport; it does nothing here.
    /// </summary>
    public virtual void ResetJoints()
    {

    }

    /// <summary>
    /// Removes roll while keeping the facing direction, then casts from the first child wheel
    /// collider down up to 100 units on mask. It moves the vehicle along its own up axis so the
    /// wheel's lowest point meets the hit. For example, a hit at 1.3 with radius 0.5 moves it down
    /// by 0.8.
    /// </summary>
    public virtual void PutOnTheGround()
    {
        Quaternion rot = Quaternion.LookRotation(transform.forward, Vector3.up);
        transform.rotation = rot;
        WheelCollider w = GetComponentInChildren<WheelCollider>();
        RaycastHit hit;
        if (Physics.Raycast(w.transform.position, Vector3.down, out hit, 100, mask, QueryTriggerInteraction.Ignore))
        {
            transform.Translate(0, -(hit.distance - w.radius), 0f);
        }
    }

    protected virtual void OnPauseRigidbodies()
    {

    }
    protected virtual void OnUnpauseRigidbodies()
    {

    }

    /// <summary>
    /// Forwards to the controller; it returns null when there is no controller.
    /// </summary>
    public Collider[] GetWheelsContacts()
    {
        if (controller != null)
        {
            return controller.GetWheelsContacts();
        }
        return null;
    }

    /// <summary>
    /// Base vehicles carry no cargo and report 0.
    /// </summary>
    public virtual float GetCargoPercentage()
    {
        return 0f;
    }

    /// <summary>
    /// Removes the vehicle from GameController's records. When it has parts and a part model, that
    /// model is spawned at the main base's prefab spawn point before this GameObject is destroyed.
    /// </summary>
    public virtual void DespawnVehicle()
    {
        GameController.getInstance().RemoveVehicle(this);
        if (vehicleObject.parts != null && vehicleObject.GetPartModel() != null)
        {
            Transform t = GameController.getInstance().mainBase.prefabsSpawnPoint;
            Instantiate(vehicleObject.GetPartModel(), t.position, t.rotation);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Tells the subclass input handler about the mode change and asks the events manager to switch
    /// this vehicle's steering type to Drive.
    /// </summary>
    protected virtual void ChangeSteeringToDriveMode()
    {
        ReceiveInput("ChangeMode", -1);
        EventsManager.GetInstance().ChangeSteeringType(vehicleObject.vehicleName, "Drive");
    }

    /// <summary>
    /// Speed as reported by the controller, or 0 when there is none.
    /// </summary>
    public float GetSpeed()
    {
        if (controller != null)
        {
            return controller.speed;
        }
        return 0f;
    }

    #region checking collider content
    /// <summary>
    /// Draws collisionCheckBounds in the vehicle's local space, then restores the previous gizmo
    /// matrix so later gizmos are not affected.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Matrix4x4 tmp = Gizmos.matrix;

        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(collisionCheckBounds.center, collisionCheckBounds.size);
        Gizmos.matrix = tmp;
    }
    #endregion

    #region wiesiek

    /// <summary>
    /// Disabled and Outside both hide the inside model on the Invisible layer and set the near clip
    /// plane to 0.4; they differ only in whether the wiesiek object is shown. Inside hides wiesiek,
    /// shows the inside model on Default and lowers the near clip to 0.2. handsVisible changes only
    /// when wiesiekInside exists.
    /// </summary>
    public virtual void SetWiesiekState(WiesiekState newStatus)
    {
        switch (newStatus)
        {
            case WiesiekState.Disabled:
                if (wiesiek)
                {
                    wiesiek.SetActive(false);
                }
                if (wiesiekInside != null)
                {
                    SetModelLayer(wiesiekInside, "Invisible");
                    handsVisible = false;
                }
                if (GameController.getInstance().cameraController != null)
                {
                    GameController.getInstance().cameraController.thisCam.nearClipPlane = 0.4f;
                }
                break;
            case WiesiekState.Inside:
                if (wiesiek != null)
                {
                    wiesiek.SetActive(false);
                }
                if (wiesiekInside != null)
                {
                    SetModelLayer(wiesiekInside, "Default");
                    handsVisible = true;
                }
                if (GameController.getInstance().cameraController != null)
                {
                    GameController.getInstance().cameraController.thisCam.nearClipPlane = 0.2f;
                }
                break;
            case WiesiekState.Outside:
                if (wiesiek != null)
                {
                    wiesiek.SetActive(true);
                }
                if (wiesiekInside != null)
                {
                    SetModelLayer(wiesiekInside, "Invisible");
                    handsVisible = false;
                }
                if (GameController.getInstance().cameraController != null)
                {
                    GameController.getInstance().cameraController.thisCam.nearClipPlane = 0.4f;
                }
                break;

        }
    }
    /// <summary>
    /// Sets the layer on the model's root and on the GameObject of every SkinnedMeshRenderer under
    /// it.
    /// </summary>
    private void SetModelLayer(GameObject model, string layer)
    {
        model.layer = LayerMask.NameToLayer(layer);
        for (int i1 = 0; i1 < model.GetComponentsInChildren<SkinnedMeshRenderer>().Length; ++i1)
            model.GetComponentsInChildren<SkinnedMeshRenderer>()[i1].gameObject.layer = LayerMask.NameToLayer(layer);
    }
    /// <summary>
    /// Set by SetWiesiekState and passed every frame by Update to HandsInVehicleController.
    /// </summary>
    public bool handsVisible = false;
    public SteeringWheelKZ wheel;

    /// <summary>
    /// Feeds the controller's steer input and the steering wheel's current angle into the inside
    /// model's Animator parameters Blend and SteerAngle. Both values of the flag do the same, and
    /// nothing happens without a controller or an inside model.
    /// </summary>
    public void HandsInVehicleController(bool handsInVehicle)
    {
        if (controller != null)
        {
            if (handsInVehicle)
            {
                if (wiesiekInside != null)
                {
                    wiesiekInside.GetComponent<Animator>().SetFloat("Blend", controller.steerInput);
                    wiesiekInside.GetComponent<Animator>().SetFloat("SteerAngle", wheel.currentAngle);
                }
            }
            else
            {
                if (wiesiekInside != null)
                {
                    wiesiekInside.GetComponent<Animator>().SetFloat("Blend", controller.steerInput);
                    wiesiekInside.GetComponent<Animator>().SetFloat("SteerAngle", wheel.currentAngle);
                }
            }
        }
    }
    void Update()
    {
        HandsInVehicleController(handsVisible);
    }
    #endregion
}
