/*
 * Turns named input values into motion of an excavator's chassis, two arms and attached tool.
 * ReceiveInput stores each axis value as a signed rate, and Update turns those rates into a
 * wrapped hinge-spring target for the chassis, configurable-joint target rotations for the two
 * arms, and direct local rotation of the tool, each limited by configured angles. Awake caches
 * rigidbodies, joints and starting poses, which ResetJoints later restores. Connecting or
 * disconnecting a tool swaps the shovel transform and re-parents the tool frame. Work mode makes
 * the main rigidbody very heavy and stops it, and drive mode restores the mass captured in Awake.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;


public class Excavator : ToolVehicle
{
	#region Vars
	#region Privates
	private Animator _animator;
	#endregion

	#region Public

	[Header("Excavator")]
	public Transform				mainArm;
	public Transform				smallArm;
	public Transform				shovel;
	public Transform				body;

	[Space(10)]
	public string					bucketAxis;
	public string					arm1Axis;
	public string					arm2Axis;
	public string					chassisAxis;

	public Transform				shovelProjector;

	[HideInInspector]
	public bool						stopArm1;
	[HideInInspector]
	public bool						stopArm2;

	[Space(10)]
	public ExcavatorScoop			scoop;
	public Transform				endOfScoop;

	public JointConnector			jointConnector;

	[HideInInspector]
	public Rigidbody				bodyRig;
	[HideInInspector]
	public Rigidbody				smallArmRig;
	[HideInInspector]
	public Rigidbody				bigArmRig;
	public HingeJoint				chasisJoint;
	[HideInInspector]
	public ConfigurableJoint		smallArmJoint;
	[HideInInspector]
	public ConfigurableJoint		bigArmJoint;

	// Default Tool Rotation
	public Transform				toolFrame;
	/// <summary>
	/// Captured in Awake from toolFrame's world rotation, or identity without a toolFrame, and
	/// reapplied each time a tool connects.
	/// </summary>
	public Quaternion				defaultFrameRotation;
	public Transform				toolFrameTarget;
	public Quaternion				defaultFrameTargetRotation;

	#endregion
	#region Privates

	/// <summary>
	/// Latest input rates, written by the Set*Rotation methods; Update reads them every frame, and
	/// they persist until new input replaces them.
	/// </summary>
	private float					bodyRotation				= 0.0f;
	private float					bigArmRotation				= 0.0f;
	private float					smallArmRotation			= 0.0f;
	private float					bucketRotation				= 0.0f;

	/// <summary>
	/// Accumulated small-arm target angle in degrees about local X; ResetJoints returns it to zero.
	/// </summary>
	private float					angleSmall;
	/// <summary>
	/// Rotation applied to the tool since it connected, kept within bucketMinAngle..bucketMaxAngle;
	/// zeroed on connect and disconnect because the tool's actual rotation is never read back.
	/// </summary>
	private float					angleShovel				= 0.0f;
	private float					newShovelAngle			= 0.0f;

	/// <summary>
	/// Accumulated chassis hinge-spring target in degrees, kept within -180..180 by Update.
	/// </summary>
	private float					chasisRotation			= 0.0f;

	private JointSpring				js;

	[Space(5)]
	public float					bucketMinAngle;
	public float					bucketMaxAngle;

	private float					startChasisLocalAngle;
	private Quaternion				startChasisLocalRot;
	private Quaternion				startTargetRotSmallArm;
	private Quaternion				startTargetRotShovel;
	private Quaternion				startTargetRotBigArm;

	private Quaternion				startSmallArmRotation;
	private Vector3					startSmallArmPosition;
	
	private Quaternion				startShovelRotation;
	private Vector3					startShovelPosition;
	
	private Quaternion				startBigArmRotation;
	private Vector3					startBigArmPosition;

	/// <summary>
	/// Awake applies this 15 degrees to the big arm joint before recording startAngleBig and
	/// startTargetRotBigArm, so resets return to it.
	/// </summary>
	private float					angleBig								= 15.0f;
	
	/// <summary>
	/// One-frame speed multipliers: Update may drop them to 0 or 0.01 and always sets them back to
	/// 1 at the end of the frame.
	/// </summary>
	private float					slowShovel								= 1.0f;
	private float					slowBigArm								= 1.0f;
	private float					slowSmallArm							= 1.0f;

	private Rigidbody				mMainRigidbody;

	[Header("Angles")]
	public float					smallArmMax					= 80.0f;
	public float					smallArmMin					= -15.0f;

	[Space(5)]
	public float					bigArmMax					= -50.0f;
	public float					bigArmMin					= 30.0f;

	[Header("Speeds")]
	public float					smallArmSpeed					= 30.0f;
	public float					bigArmSpeed						= 20.0f;
	public float					shovelSpeed						= 20.0f;
	public float					bodySpeed						= 40.0f;

	private float					mBaseMass;
	private ExcavatorShovelDig		digTrigger;
	private float					startAngleBig							= 15.0f;

	/// <summary>
	/// PrepareToWork assigns this mass, so reaction forces from the arm joints barely accelerate
	/// the vehicle while it is working.
	/// </summary>
	public float					workMass						= 1e+09f;

	#endregion
	#endregion

	#region Functions

	/// <summary>
	/// Finds the release-tool toggle by its hierarchy path; if present, it activates it and sets
	/// both interactable and isOn to the argument, otherwise it does nothing.
	/// </summary>
	public void FindIconAnsSwitch(bool on)
	{
		if (GameObject.Find("Canvas/SteeringCotainer/Excavator/Working/ReleaseToolButton/Button") != null)
		{
			var go = GameObject.Find("Canvas/SteeringCotainer/Excavator/Working/ReleaseToolButton/Button").GetComponent<Toggle>();
			go.gameObject.SetActive(true);
			go.interactable = on;
			go.isOn = on;
		}
	}

	#region Vehicle

	public override void DisconnectTool()
	{
		// After the base disconnect, the tool frame moves back under toolParent, and a null shovel
		// makes Update skip tool rotation until another tool connects.
		base.DisconnectTool();

		bucketRotation = angleShovel = 0.0f;

		toolFrame.transform.parent = toolParent;

		shovel = null;
	}

	public override void OnConnectTool(Tool tool)
	{
		// A null tool is ignored entirely; otherwise the tool's rotation limits become the bucket
		// limits and its transform becomes the shovel.
		if (tool != null)
		{
			base.OnConnectTool(tool);

			bucketMinAngle = tool.minRotation;
			bucketMaxAngle = tool.maxRotation;

			shovel = tool.transform;

			if (toolFrame != null)
			{
				// The frame is parented to the tool's frameParent when it has one, reset to the
				// default orientation, then turned to face toolParent.
				toolFrame.transform.parent		= tool.frameParent != null ? tool.frameParent : tool.transform;
				toolFrame.transform.localPosition	= Vector3.zero;
				toolFrame.rotation				= defaultFrameRotation;

				if (toolParent != null)
				{
					toolFrame.transform.LookAt(toolParent.transform.position);
				}

				toolFrameTarget.rotation = defaultFrameTargetRotation;
			}

			bucketRotation = angleShovel = 0.0f;

			// For the selected construction's current task, "Digging" expects a tool named
			// "Bucket" and "Bulldoze" expects any other tool; a mismatch sends the wrong-tool
			// notification.
			if (GameController.getInstance().currentSelectedConsruction != null &&
					GameController.getInstance().currentSelectedConsruction.building != null &&
					GameController.getInstance().currentSelectedConsruction.building.currentTask != null)
			{
				if (GameController.getInstance().currentSelectedConsruction.building.currentTask.scriptableObject.taskName == "Digging")
				{
					if (currentTool != null && currentTool.name != "Bucket")
					{
						MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.EXCAVATOR_WRONG_TOOL);
					}
				}
				else
				{
					if (GameController.getInstance().currentSelectedConsruction.building.currentTask.scriptableObject.taskName == "Bulldoze")
					{
						if (currentTool != null && currentTool.name == "Bucket")
						{
							MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.EXCAVATOR_WRONG_TOOL);
						}
					}
				}
			}
		}
	}
	#endregion

	void Awake()
	{
		// SetUp runs first, then rigidbodies and joints are cached from the arm and body
		// transforms.
		SetUp();

		bodyRig			= body.GetComponent<Rigidbody>();
		smallArmRig		= smallArm.GetComponent<Rigidbody>();
		bigArmRig		= mainArm.GetComponent<Rigidbody>();

		smallArmJoint	= smallArm.GetComponent<ConfigurableJoint>();
		bigArmJoint		= mainArm.GetComponent<ConfigurableJoint>();

		_animator = GetComponent<Animator>();

		if (gameObject.activeSelf)
		{
			// Limits arm spin and depenetration speed to 1, only when the object is active during
			// Awake.
			smallArmRig.maxAngularVelocity				= 1.0f;
			smallArmRig.maxDepenetrationVelocity		= 1.0f;
			bigArmRig.maxAngularVelocity				= 1.0f;
			bigArmRig.maxDepenetrationVelocity			= 1.0f;
		}

		bigArmJoint.targetRotation	= Quaternion.AngleAxis(angleBig, Vector3.right);

		startChasisLocalAngle		= chasisJoint.spring.targetPosition;
		startChasisLocalRot			= bodyRig.transform.localRotation;
		startTargetRotSmallArm		= smallArmJoint.targetRotation;

		// Without a tool at startup, the shovel start pose keeps its default values.
		if (shovel != null)
		{
			startTargetRotShovel = shovel.localRotation;
		}

		startTargetRotBigArm		= bigArmJoint.targetRotation;

		startSmallArmRotation		= smallArm.localRotation;
		startSmallArmPosition		= smallArm.localPosition;

		if (shovel != null)
		{
			startShovelRotation = shovel.localRotation;
			startShovelPosition = shovel.localPosition;
		}

		startBigArmRotation			= mainArm.localRotation;
		startBigArmPosition			= mainArm.localPosition;

		startAngleBig				= angleBig;

		mMainRigidbody				= GetComponent<Rigidbody>();

		// Recorded before any work mode so PrepareToDrive can restore the original mass.
		mBaseMass					= mMainRigidbody.mass;
		digTrigger					= GetComponentInChildren<ExcavatorShovelDig>();

		// The dig trigger stays off while paused; StartVehicle turns it back on.
		if (isPaused && digTrigger != null)
		{
			digTrigger.gameObject.SetActive(false);
		}

		if (toolFrame != null)
		{
			defaultFrameRotation = toolFrame.rotation;
		}
		else
		{
			defaultFrameRotation = Quaternion.identity;
		}
	}

	protected override void ReceiveInput(string name, float value)
	{
		// All input is ignored while paused; the four axis names only store rates for Update to
		// apply.
		if (!isPaused)
		{
			switch (name)
			{
				#region Excavator
				case "BigArm":
					SetBigArmRotation(value);
					break;
				case "SmallArm":
					SetSmallArmRotation(value);
					break;
				case "Bucket":
					SetBucketRotation(value);
					break;
				case "Rotation":
					SetBodyRotation(value);
					break;
				#endregion

				case "DisconnectTool":
					ChangeTool();
					break;

				case "DisconnectCargo":
					jointConnector.DisconnectAll();
					break;

				case "Disconnect":
					// Releases held cargo first; the tool is dropped only when jointConnector has
					// no joint.
					if (jointConnector.joint != null)
					{
						jointConnector.DisconnectAll();
					}
					else
					{
						DisconnectTool();
					}
					break;

				case "DisconnectObject":
					jointConnector.DisconnectAll();
					break;

				#region Work_Mode
				case "ChangeMode":

					// Positive value requests work mode and negative requests drive; zero or a
					// request for the current mode does nothing. Example: -1 while working sets
					// isWorking false and calls PrepareToDrive.
					if (isPaused || value == 0 || (value > 0 && isWorking) || (value < 0 && !isWorking))
					{
						break;
					}

					isWorking = !isWorking;

					if (isWorking)
					{
						PrepareToWork();
					}
					else
					{
						PrepareToDrive();
					}

					break;
				#endregion
			}
		}
	}

	private void SetBodyRotation(float rotation)
	{
		bodyRotation = rotation;
	}

	private void SetBigArmRotation(float rotation)
	{
		bigArmRotation = rotation;
	}

	private void SetSmallArmRotation(float rotation)
	{
		smallArmRotation = rotation;
	}

	private void SetBucketRotation(float rotation)
	{
		bucketRotation = rotation;
	}

	public override void ModeChanged(VehicleState currentMode)
	{
		
	}

	/// <summary>
	/// Zeroes the accumulated angles, restores the chassis spring and joint targets, and snaps the
	/// arm and shovel transforms back to the poses recorded in Awake.
	/// </summary>
	public override void ResetJoints()
	{
		angleSmall					= 0.0f;
		angleShovel					= 0.0f;
		angleBig					= startAngleBig;
		chasisRotation				= startChasisLocalAngle;

		bodyRig.transform.localRotation = startChasisLocalRot;

		// JointSpring is a struct, so it is copied, edited and assigned back for the change to
		// reach the hinge.
		js = chasisJoint.spring;
		js.targetPosition = startChasisLocalAngle;
		chasisJoint.spring = js;

		smallArmJoint.targetRotation = startTargetRotSmallArm;

		if (shovel != null)
		{
			shovel.localRotation = startTargetRotShovel;
		}

		bigArmJoint.targetRotation = startTargetRotBigArm;

		smallArm.localRotation = startSmallArmRotation;
		smallArm.localPosition = startSmallArmPosition;

		if (shovel != null)
		{
			shovel.localRotation = startShovelRotation;
			shovel.localPosition = startShovelPosition;
		}

		mainArm.localRotation = startBigArmRotation;
		mainArm.localPosition = startBigArmPosition;
	}

	private void Update()
	{
		if (isPaused)
		{
			return;
		}

		// Pressing M drops the tool directly, bypassing ReceiveInput.
		if (UnityEngine.Input.GetKeyDown(KeyCode.M))
		{
			DisconnectTool();
		}

		// While the scoop is on its ignore-ground layer, the stored body-rotation input is cleared
		// and stays zero until new input arrives.
		if (scoop.gameObject.layer == LayerMask.NameToLayer(scoop.ignoreGroundLayerName))
		{
			bodyRotation = 0.0f;
		}

		// Woken every frame so a changed spring target takes effect on a sleeping body.
		bodyRig.WakeUp();

		if (bodyRotation != 0.0f)
		{
			// Example: input 1, bodySpeed 40 and a 0.02 s frame add 0.8 degrees.
			chasisRotation += bodyRotation * bodySpeed * Time.deltaTime;

			// This keeps the spring target within ±180. For example, 190 becomes -170 and -190
			// becomes 170.
			if (chasisRotation > 180.0f)
			{
				chasisRotation = -180.0f + (chasisRotation - 180.0f);
			}

			if (chasisRotation < -180.0f)
			{
				chasisRotation = 180.0f + (chasisRotation + 180.0f);
			}

			js = chasisJoint.spring;
			js.targetPosition = chasisRotation;
			chasisJoint.spring = js;
		}

		// Movement is allowed only back toward the range. Example: at angleBig -50, input -1 fails
		// the first test and stops, while input +1 passes because -50 < 30.
		if ((angleBig > bigArmMax && bigArmRotation < 0.0f) || (angleBig < bigArmMin && bigArmRotation > 0.0f))
		{
			angleBig += bigArmRotation * bigArmSpeed * Time.deltaTime * slowBigArm;

			bigArmJoint.targetRotation = Quaternion.AngleAxis(angleBig, Vector3.right);   //bigArm up,down

			bigArmRig.WakeUp();
		}

		if ((angleSmall < smallArmMax && smallArmRotation > 0.0f) || (angleSmall > smallArmMin && smallArmRotation < 0.0f))
		{
			// With a dragged product, only negative input is affected: when the scoop reports
			// forward blocked, the arm moves at 1% speed for this frame.
			if (jointConnector.curDragableProduct != null)				// Comment this if to enable the shovel limits for an attached product.
			{
				if ((!scoop.canMoveInDirection(-Vector3.forward) && smallArmRotation > 0) ||
					(!scoop.canMoveInDirection(Vector3.forward) && smallArmRotation < 0))
				{
					if (smallArmRotation < 0)
					{
						slowSmallArm = 0.01f;
					}
				}
			}

			// On the ignore-ground layer, positive small-arm input is frozen.
			if (scoop.gameObject.layer == LayerMask.NameToLayer(scoop.ignoreGroundLayerName) && smallArmRotation > 0.0f)
			{
				slowSmallArm = 0.0f;
			}

			angleSmall += smallArmRotation * smallArmSpeed * Time.deltaTime * slowSmallArm;

			smallArmJoint.targetRotation = Quaternion.AngleAxis(angleSmall, Vector3.right);	//smallArm

			smallArmRig.WakeUp();
		}

		if (bucketRotation != 0.0f && shovel != null)
		{
			if ((angleShovel > bucketMinAngle && bucketRotation > 0.0f) || (angleShovel < bucketMaxAngle && bucketRotation < 0.0f))
			{
				if (scoop.gameObject.layer == LayerMask.NameToLayer(scoop.ignoreGroundLayerName) && bucketRotation > 0.0f)
				{
					slowShovel = 0.0f;
				}

				// The step is negated, so positive input lowers angleShovel; that is why the check
				// above pairs positive input with the minimum angle. Example: input 1, shovelSpeed
				// 20, 0.02 s gives -0.4 degrees.
				newShovelAngle = -(bucketRotation * shovelSpeed * Time.deltaTime * slowShovel);

				// A step that would cross either limit is dropped rather than clamped, so the tool
				// can stop up to one step short of a limit.
				if (angleShovel + newShovelAngle > bucketMaxAngle || angleShovel + newShovelAngle < bucketMinAngle)
				{
					newShovelAngle = 0.0f;
				}

				angleShovel += newShovelAngle;

				shovel.Rotate(newShovelAngle * Vector3.right, Space.Self);

				_rigidbody.WakeUp();
				bodyRig.WakeUp();
			}
		}

		// Cleared each frame after canMoveInDirection has been consulted for this frame.
		scoop.collisions.Clear();

		slowShovel = 1.0f;
		slowBigArm = 1.0f;
		slowSmallArm = 1.0f;
	}

	#region Save-Load

	private static Dictionary<string, int> arx;

	/// <summary>
	/// No excavator-specific state is saved; an empty dictionary is returned.
	/// </summary>
	public override Dictionary<string, string> SaveVariables()
	{
		Dictionary<string, string> variables = new Dictionary<string, string>();

		return variables;
	}

	public override void LoadVariables(Dictionary<string, string> variables)
	{
		
	}
	#endregion

	protected override void StartVehicle()
	{
		// Switches the vehicle UI category, unpauses the scoop and enables the dig trigger.
		MgEvents<MgEventString>.instance["VehicleUiCategory"].Run("VehicleExcavator");

		scoop.paused = false;

		if (digTrigger != null)
		{//only activate digging trigger on work mode
			digTrigger.gameObject.SetActive(true);
		}
	}

	protected override void StopVehicle()
	{
		base.StopVehicle();
		// Pausing the scoop and hiding the dig trigger mirror StartVehicle.
		scoop.paused = true;

		if (digTrigger != null)
		{
			digTrigger.gameObject.SetActive(false);
		}
	}

	public override void MoveToPosition(Vector3 pos, Quaternion rotation)
	{
		Vector3 hookOffset = Vector3.zero;
		Vector3 toConnectOffset = Vector3.zero;

		// Offsets are captured before the base move so the dragged product can be placed again
		// relative to the vehicle afterwards.
		if (jointConnector.curDragableProduct != null)
		{ //get offset from current object 
			hookOffset = transform.InverseTransformPoint(jointConnector.curDragableProduct.transform.position);
			toConnectOffset = jointConnector.curDragableProduct.transform.InverseTransformPoint(jointConnector.curDragableProduct.ToConnect.position);
		}

		base.MoveToPosition(pos, rotation);

		ResetHookAndProduct(pos, hookOffset, toConnectOffset);					// Re-Parent the currently dragged product
	}

	public override void MoveToPosition(Transform t)
	{
		// Arms, scoop layers and mode are reset before teleporting, so the vehicle always arrives
		// in drive mode with its start pose.
		ResetJoints();
		scoop.ResetLayers();
		PrepareToDrive();
		MoveToPosition(t.position, t.rotation);
	}

	private void ResetHookAndProduct(Vector3 position, Vector3 offset = new Vector3(), Vector3 toConnectOffset = new Vector3())
	{
		if (jointConnector.curDragableProduct != null)
		{
			// Both bodies are kinematic during MovePosition and made dynamic again right after.
			jointConnector.curDragableProduct._rigidbody.isKinematic	= true;
			jointConnector.curDragableProduct.ToConnect.isKinematic		= true;

			jointConnector.curDragableProduct._rigidbody.MovePosition(transform.TransformPoint(offset));
			jointConnector.curDragableProduct.ToConnect.MovePosition(transform.TransformPoint(toConnectOffset));

			jointConnector.curDragableProduct._rigidbody.isKinematic	= false;
			jointConnector.curDragableProduct.ToConnect.isKinematic		= false;
		}
	}

	public override float GetCargoPercentage()
	{
		if (scoop != null)
		{
			// Fill fraction of the scoop as curQuantity over capacity; the base value is used only
			// when no scoop is set.
			return scoop.curQuantity / scoop.capacity;
		}

		return base.GetCargoPercentage();
	}

	public override void PrepareToWork()
	{
		// Velocities are zeroed along with the mass change so the heavy body does not keep its
		// driving motion.
		mMainRigidbody.mass				= workMass;
		mMainRigidbody.velocity			= Vector3.zero;
		mMainRigidbody.angularVelocity	= Vector3.zero;
		isWorking						= true;
	}

	public override bool PrepareToDrive()
	{
		// Only mass, gravity and the flag are restored, and it always reports success.
		mMainRigidbody.mass				= mBaseMass;
		mMainRigidbody.useGravity		= true;
		isWorking						= false;
		return true;
	}
	#endregion


	protected override void ChangeSteeringToDriveMode()
	{
		// Goes through ReceiveInput, so nothing happens while paused or already driving, and then
		// the steering UI switches to Drive.
		ReceiveInput("ChangeMode", -1.0f);
		EventsManager.GetInstance().ChangeSteeringType("Excavator", "Drive");
	}
}
