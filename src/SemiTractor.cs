/*
 * Handles a tractor unit's trailer input and toggles its rigidbody between kinematic and dynamic
 * with vehicle mode. A disconnect input, only while connected, clears conected, sets
 * disconectingTriger and sends a notification. A ramp input while connected calls
 * conector.CargoConect when conector.flatbed is set, and sets rampTriger. Nothing in this class
 * clears either flag.
 */
using UnityEngine;

public class SemiTractor : ConnectingVehicle
{
    [Header("ConcreteMixer")]
    public Transform defaultDropperParent;
    public bool isDropingCement;
    public float unloadingFactor = 0;
    public CementDropper dropper;
    public bool isReady;
    private ChuteControl chuteControl;
    public GameObject projector;
    [Header("Animations")]
    public Animator animator;
    private float startDriveForce = 0;
    public float DriveForceWithFullCargo = 0;
    private float driveForceDiff = 0;
    public Material wetConcrete;
    public float slowDownSpeed = 0.75f;

    public float targetRotation = 1f;
    public float cementFlowSpeed = 0.5f;
    public float cementExpansionSpeed = 0.1f;
    public float cementPauseOffset = 0.1f;
    public float minCementCutout = 0.09f;
    public float maxCementCutout = 0.2f;
    public float[] cementOffsetPerChute;
    public float particleStartingEmisionRate;
    private float lastButtonPressedTime = -1;

    [Header("Input")]
    public string DropCementKeyName;

    public string DropCemantParameterName;
    public float DropCementParameterSpeed;
    public float DropCementParameterUpLimit;
    public float DropCementParameterDownLimit;

    private float lastAmount = 0;


    [Header("SemiTractor")]
    public TrailerConector conector;
    public string actualTrailer = string.Empty;
    public bool conected = false;
    public bool disconectingTriger = false;
    public bool rampTriger = false;
    public string typeOfTrailer = string.Empty;
    public Transform truckConnector;


    private void Awake()
    {
        // SetUp runs in Awake, and the tractor always starts unconnected.
        SetUp();

        conected = false;
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }


    protected override void ReceiveInput(string name, float value)
    {
        // Input is handled without a pause check, and value is not used, so any value counts as a
        // press.
        if (name == "TrailerDisconect")
        {
            if (conected)
            {
                disconectingTriger = true;
                conected = false;
                MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.TRAILER_DISCONNECTED);
            }

        }
        if (name == "TrailerRampOpenCloses")
        {
            if (conected)
            {
                if (conector.flatbed)
                {
                    conector.CargoConect();
                }
                rampTriger = true;
            }
        }


    }

    private void Update()
    {
        HandsInVehicleController(handsVisible);
    }


    public override void ModeChanged(VehicleState mod)
    {
	    base.ModeChanged(mod);
	    // Active prepares for work, and also prepares the chute if one is set; every other state,
	    // None included, prepares to drive.
	    switch(mod){
		    case VehicleState.Active:
			    PrepareToWork();
			    if (chuteControl != null)
				    chuteControl.Prepare();
			    break;
		    case VehicleState.None:
			    PrepareToDrive();
			    break;
		    default:
			    PrepareToDrive();
			    break;
	    }
    }
    public override void PrepareToWork()
    {
        base.PrepareToWork();
        // The body is kinematic while working, so physics no longer moves it; PrepareToDrive hands
        // it back to physics.
        _rigidbody.isKinematic = true;
    }

    public override bool PrepareToDrive()
    {
        base.PrepareToDrive();
        _rigidbody.isKinematic = false;
        return true;
    }

    protected override void StartVehicle()
    {
        MgEvents<MgEventString>.instance["VehicleUiCategory"].Run("SemiTractor");
    }
}
