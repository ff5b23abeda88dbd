/*
 * Drives a wheel loader whose inputs set frame lift, shovel tilt and steering values that Update
 * applies each frame by rotating transforms directly. Lift and tilt are clamped to angle ranges
 * and gated by the RollingTool's collision count and a short raycast from the tool. The raycast
 * hit is also passed to RollingTool.Roll to collect ground. Steering turns the front one way and
 * the chassis the other, and eases back to centre when there is no input. The pistons animator
 * stays frozen and is scrubbed to match the shovel angle.
 */
using UnityEngine;

public class Loader : Vehicle
{
    public float steeringLimitAngles;
    public float steeringSpeed;
    private float currentRotation = 0;

    public float shovelDingsFactor;
    private float tmpRot;
    public Transform rotationTarget;
    public Transform front;
    public Transform chasis;
    public Transform chasisRoot;
    public Transform shovel;

    public Transform frontWheelColliders;

    public float maxFrameAngle = 5;
    public float minFrameAngle = -50;
    public float frameRotationSpeed = 1;
    public float maxShovelAngle = 90;
    public float minShovelAngle = 5;
    public float shovelRotationSpeed = 1;
    public Animator pistonsAnimator;

    [Header("Jointy")]
    public ConfigurableJoint loaderShovelJoint;
    public ConfigurableJoint shovelRotationJoint;
    public Transform loaderToShovel;

    public float rotationOffset = 0.02f;
    public float rotationDistOffset = 0.01f;
    public float rotationSpeed = 0.05f;

    public float loaderShovelJointHighLimit = 1.3f;
    public float loaderShovelJointLowLimit = -0.01f;
    public float shovelRotationJointtHighLimit = 0.7f;
    public float shovelRotationJointLowLimit = -0.3f;


	public Rigidbody rollingRigidbody;
    public RollingTool rollingTool;
    private Vector3 frameLocalPosition = new Vector3();
    private Quaternion tmpQ = new Quaternion();
    private Vector3 tmpV = new Vector3();

    private float currentFrameAngle;
    private float currentShovelAngle;
    private RaycastHit hitOutput;
    private bool hit;
    public LayerMask frameHitMask;
    private Quaternion tmpRotation;
    private JointSpring tmpSpr = new JointSpring();
    private float shovelRotation;
    private float shovelMovement;
    private float steerRotation;

    public override void Start()
    {
        base.Start();
        if(rollingTool == null)
        {
            rollingTool = GetComponentInChildren<RollingTool>();
        }
		if(rollingRigidbody == null && rollingTool != null)
		{
			rollingRigidbody = rollingTool.GetComponent<Rigidbody>();
		}
        SetUp();
		// Scrubs the frozen piston animation to a normalized time taken from the joint limits:
		// high 0.7 and low -0.3 give 0.7 / 1.0 = 0.7.
		pistonsAnimator.Play("LoaderPistons",0,Mathf.Abs(shovelRotationJointtHighLimit)/(Mathf.Abs(shovelRotationJointLowLimit)+Mathf.Abs(shovelRotationJointtHighLimit)));
		pistonsAnimator.speed=0;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // The limit is made positive so a negative setting still works; localEulerAngles.y reads
        // in the 0 to 360 range, so DeltaAngle turns it into -180 to 180.
        steeringLimitAngles = Mathf.Abs(steeringLimitAngles);
        currentRotation = Mathf.DeltaAngle(0, front.localEulerAngles.y);
    }

    protected override void StartVehicle()
    {
        MgEvents<MgEventString>.instance["VehicleUiCategory"].Run("Loader");
    }

    void Update()
    {
        if (isPaused)
        {
            return;
        }

        if (rollingTool == null)
        {
            rollingTool = GetComponentInChildren<RollingTool>();
        }
		if (rollingTool != null&&rollingRigidbody==null) 
		{
			rollingRigidbody= rollingTool.GetComponent<Rigidbody> ();
		}
		if (rollingTool != null) 
		{
			if (shovelMovement == 0)
			{
				// The ray reaches 0.5 from the tool. While shovelMovement is negative its
				// direction flips upward; otherwise it points down.
				hit = Physics.Raycast (rollingTool.transform.position, Vector3.down*.3f, out hitOutput, .5f, frameHitMask.value, QueryTriggerInteraction.Ignore);
			} else 
			{
				hit = Physics.Raycast (rollingTool.transform.position, Vector3.down*shovelMovement, out hitOutput, .5f, frameHitMask.value, QueryTriggerInteraction.Ignore);
			}
		}



		if (shovelMovement != 0)
		{

            // Raising needs the frame below maxFrameAngle and no tool contacts in the last physics
            // step. Lowering is allowed above minFrameAngle, and raising from below minFrameAngle
            // ignores contacts.
            if (currentFrameAngle < maxFrameAngle && shovelMovement > 0 && rollingTool != null && rollingTool.collidionCount == 0 ||
               (currentFrameAngle > maxFrameAngle && shovelMovement < 0 || currentFrameAngle > minFrameAngle && shovelMovement < 0 || currentFrameAngle< minFrameAngle && shovelMovement > 0))
            {
				// The move goes ahead when the ray hits nothing, or hits a Loader-tagged collider,
				// a trigger, the Ground layer or DiggingGround; any other hit blocks it.
				if ((hit && hitOutput.collider != null && (hitOutput.collider.CompareTag("Loader") || hitOutput.collider.isTrigger || hitOutput.collider.gameObject.layer == LayerMask.NameToLayer("Ground") || hitOutput.collider.gameObject.CompareTag ("DiggingGround"))) || !hit)
				{
					tmpRot = currentFrameAngle;
					// Each frame's step is shovelMovement times frameRotationSpeed degrees, and
					// the transform turns only by the clamped change: at 4.5 with step 1 and max 5
					// it turns 0.5.
					currentFrameAngle = Mathf.Clamp(currentFrameAngle + shovelMovement * frameRotationSpeed, minFrameAngle, maxFrameAngle);
					loaderToShovel.Rotate(currentFrameAngle - tmpRot, 0, 0);
				}

			}
		}


        if (shovelRotation != 0)
        {
			
            // If the angle times the input is zero or positive, both checks pass, bypassing the
            // limit and contact tests; the clamp below still bounds the result.
            if ( currentShovelAngle < maxShovelAngle && rollingTool!=null && rollingTool.collidionCount == 0 || (currentShovelAngle * shovelRotation) >= 0)
            {
                if (currentShovelAngle > minShovelAngle || (currentShovelAngle * shovelRotation) >= 0)
                {
                    tmpRot = currentShovelAngle;
                    currentShovelAngle = Mathf.Clamp(currentShovelAngle - shovelRotation * shovelRotationSpeed, minShovelAngle, maxShovelAngle);
                    shovel.Rotate(currentShovelAngle - tmpRot, 0, 0);
                    // Normalized time is the angle's offset from the minimum over the full range:
                    // min 5, max 90 and angle 47.5 give 42.5 / 95 ≈ 0.45.
                    pistonsAnimator.Play("LoaderPistons", 0, ((float)currentShovelAngle - minShovelAngle) / (Mathf.Abs(minShovelAngle) + Mathf.Abs(maxShovelAngle)));
                }
            }

		
        }
        tmpRot = 0;
        float tmpSteering = steerRotation;
		
        if (tmpSteering != 0)
        {
            tmpRot = rotationSpeed * tmpSteering * Time.deltaTime;
        }
        else if (currentRotation != 0)
        {
            // Without input, the steering returns toward zero. A step that would cross zero is cut
            // to land exactly on it, so rotation 0.0005 with step -0.0008 becomes a step of
            // -0.0005.
            tmpSteering = -Mathf.Sign(currentRotation);
            tmpRot = rotationSpeed * tmpSteering * Time.deltaTime;
            if (Mathf.Sign(currentRotation + tmpRot) == Mathf.Sign(tmpRot))
            {
                tmpRot = -currentRotation;
            }
        }

        if (Mathf.Abs(currentRotation + tmpRot) < steeringLimitAngles)
        {
            currentRotation += tmpRot;
			front.Rotate (0, tmpRot, 0);
            // The chassis turns the opposite way, and the front is moved back onto chasisRoot
            // after both rotations.
            chasis.Rotate(0, -tmpRot, 0);

            front.position = chasisRoot.position;
        }



        if (hit && rollingTool != null)
        {
            rollingTool.Roll(hitOutput);
        }

        HandsInVehicleController(handsVisible);
    }

    protected override void ReceiveInput(string str, float val)
    {
        if (!isPaused)
        {
            switch (str)
            {
                case "RollerShovelMovement":
                    // Shovel inputs are negated here, so positive input lowers the frame angle and
                    // raises the shovel angle.
                    shovelMovement = -val;
                    break;
                case "RollerShovelRotation":
                    shovelRotation = -val;
                    break;
                case "SteerX":
                    steerRotation = val;
                    break;
                default:
                    break;
            }
        }
    }

    public override void ResetJoints()
    {
        // Rotations are undone by the accumulated angles before those angles are zeroed, returning
        // the transforms to where the counters started.
        loaderToShovel.Rotate(-currentFrameAngle, 0, 0);
        shovel.Rotate(-currentShovelAngle, 0, 0);
        front.Rotate(0, -currentRotation, 0);

        chasis.Rotate(0, currentRotation, 0);

        currentShovelAngle = 0;
        currentRotation = 0;
        currentFrameAngle = 0;
		pistonsAnimator.Play("LoaderPistons",0,((float)currentShovelAngle-minShovelAngle)/(Mathf.Abs(minShovelAngle)+Mathf.Abs(maxShovelAngle)));
        front.position = chasisRoot.position;
    }

    public override float GetCargoPercentage()
    {
        if(rollingTool != null)
        {
            return rollingTool.quantity / rollingTool.capacity;
        }
        else
        {
            return base.GetCargoPercentage();
        }
    }

}
