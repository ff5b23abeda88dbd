/*
 * Controls a vehicle with a rotating turret, a chain of animated booms, a tilting cup and front
 * legs, and switches it between driving and working modes. ReceiveInput stores joystick values and
 * leg targets. FixedUpdate turns those stored rates into turret spring targets and 0 to 1 boom
 * animator parameters on each physics step. Boom 2 must reach 0.42 before booms 3 to 5 respond,
 * and it cannot be lowered below that while any of them is unfolded. When something is still
 * unfolded, leaving work mode runs the ClosingBooms coroutine first; it folds the booms and
 * recentres the turret before the mode flips. Boom1Up, AnimateBoom1 and the cup code share
 * isWorking, cupSpeed and canDwoningBooms, so isWorking is toggled before they run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CementPomp : ConnectingVehicle
{
    private static Dictionary<string, int> bon = new Dictionary<string, int>
    {
        {"Drive", 0 },
        {"Paused", 1 },
        {"Working", 2 }
    };
    [Header("Cement Pomp")]
    public CameraPoint drivingCam;
    public CameraPoint workingCam;
    public Rigidbody chasisRigidbody;
    public ConfigurableJoint armJoint;
    public Rigidbody[] smallArmsRigidbodies;
    public JointConnector connector;
    public Vehicle connectedCementMixer;

    [Header("Dzialanie")]
    public CranesArm currentArm;
    public Rigidbody hooksRigidbody;
    public ConfigurableJoint craneHookJoint;
    public float hookMovUpperLimit = 10;
    public float hookMovLowerLimit = 0.75F;
    public float hookFeedbackLimit = 8;

    [Header("Sterowanie")]
    public string changeCurrentMode;
    [Tooltip("Gora dol")]
    public string hookMovement;
    public float hookMovSpeed;
    [Tooltip("Ramie gora dol")]
    public string hookYRotation;
    public float hookYSpeed;
    [Tooltip("Ramie gora dol")]
    public string armXRotation;
    public float armXSpeed;
    [Tooltip("Wysuawnie ramienia")]
    public string armZAxisMovement;
    public float armZSpeed;
    public float armUpperLimit;
    public float armLowerLimit;
    public float currentArmAngle;
    private float armZMov;
    private float hookMov;
    private float hookYRot;
    public CollisionDirections forwardDetection;
    [Tooltip("Lewo Prawo")]
    public string chassisRotation;
    public float chassisSpeed;
    private float chasisFactor;
    private float chasisRotationSpeed;
    public PullObject pullObj;
    private Quaternion newRot, tmpRot;
    private RaycastHit rh;
    public Rigidbody boom;
    public Rigidbody _rig;
    private Vector3 feedback;
    public Animator animator;
    public Animator animatorBoom1;
    public Animator animatorBoom1L1;
    public Animator animatorBoom1L2;
    public Animator animatorBoom2;
    public Animator animatorBoom2L1;
    public Animator animatorBoom2L2;
    public Animator animatorBoom3;
    public Animator animatorBoom3L1;
    public Animator animatorBoom3L2;
    public Animator animatorBoom4;
    public Animator animatorBoom4L1;
    public Animator animatorBoom4L2;
    public Animator animatorBoom5;
    public Animator animatorBoom5L1;
    public Animator animatorBoom5L2;
    public HingeJoint turret;
    /// <summary>
    /// Holds a copy of the turret hinge spring. ChangeMode and ClosingBooms read its targetPosition
    /// to decide whether the turret is centred, so it reflects the last value written back.
    /// </summary>
    public JointSpring turretTmp;
    /// <summary>
    /// These are 0 to 1 boom positions fed to the animators' Boom2 to Boom5 floats. FixedUpdate
    /// copies boom 3 into boom 4, while ClosingBooms lowers them separately.
    /// </summary>
    public float tempBoom2Rot;
    public float tempBoom3Rot;
    public float tempBoom4Rot;
    public float tempBoom5Rot;
    /// <summary>
    /// This is the per-second rate at which ClosingBooms lowers each boom value and moves the
    /// turret target toward zero.
    /// </summary>
    public float downingSpeed;
    /// <summary>
    /// Non-null while boom 6 still needs easing back to its folded rotation; it is cleared once its
    /// local rotation z reaches exactly zero.
    /// </summary>
    public Transform boom6LastFreePosition;
    /// <summary>
    /// Set while a fold back to driving is pending. It blocks entering work mode and is cleared by
    /// Boom1Up.
    /// </summary>
    public bool canDwoningBooms;

    [System.Serializable]
    public struct AnimationParams
    {
        public AnimationPhase[] phases;

        public string animationName;
    }

    [System.Serializable]
    public struct AnimationPhase
    {
        /// <summary>
        /// Hidden from the inspector because ReceiveInput writes targetPercent at run time. With
        /// zero input the target is set to currentPercent, which holds the phase where it is.
        /// </summary>
        [HideInInspector]
        public float currentPercent;
        [HideInInspector]
        public float targetPercent;
        public int animationLayer;
    }

    public AnimationParams[] animationsList;

    /// <summary>
    /// Accumulated turret angle in degrees, kept within -180 to 180 and written as the hinge spring
    /// target.
    /// </summary>
    private float currentTowerRotation;


    private bool collision = false;

    public Projector proj;
    public CollisionDirections cd;

    public Collider cupTrigger;

    public Rigidbody cupRB;


    private void Awake()
    {
        _rig = this.GetComponent<Rigidbody>();
        SetUp();
        // Starting at the positive base speed means the first Boom1Up flips it negative, which
        // makes FixedUpdate raise the cup toward 70.
        cupSpeed = CupSpeedbase;
    }

    /// <summary>
    /// Only the Active state prepares for work; None and every other state fall back to driving.
    /// </summary>
    public override void ModeChanged(VehicleState currentMode)
    {
        switch (currentMode)
        {
            case VehicleState.Active:
                PrepareToWork();
                break;
            case VehicleState.None:
                PrepareToDrive();
                break;
            default:
                PrepareToDrive();
                break;
        }
    }

    private float chasisRot;
    private float arm2Rot;
    private float arm34Rot;
    private float arm5Rot;


    /// <summary>
    /// FixedUpdate sets this from boom 1's z angle, and boom 2 only moves while it is true.
    /// </summary>
    public bool canUse2AxisOnFirstJoy;
    /// <summary>
    /// True once boom 2 reaches 0.42; it gates booms 3 to 5 and is recomputed only while boom 2
    /// input is nonzero.
    /// </summary>
    private bool canUseSecondJoy;

    public Transform boom1;
    public Transform boom2;
    public Transform boom3;
    public Transform boom4;
    public Transform boom5;
    public Transform boom6;
    public Rigidbody boom6RB;
    /// <summary>
    /// These scale the leg targets: full positive input targets 1.3 and full negative input targets
    /// -0.3.
    /// </summary>
    private float maxLegAnimValue = 1.3f;
    private float minLegAnimValue = -0.3f;

    /// <summary>
    /// While true, FixedUpdate moves the cup hinge target by cupSpeed each step until it reaches 0
    /// or 70.
    /// </summary>
    public bool cupUpDown;
    public float cupCurrentAngle;
    public HingeJoint cup;
    public JointSpring cupTmp;
    /// <summary>
    /// CupSpeedbase is the magnitude, and cupSpeed carries it with a sign that Boom1Up flips to
    /// choose the cup direction.
    /// </summary>
    public float CupSpeedbase;
    public float cupSpeed;
    /// <summary>
    /// Axis cases store negated values that FixedUpdate applies on every step, so a rate persists
    /// until the next input with that name replaces it.
    /// </summary>
    protected override void ReceiveInput(string name, float value)
    {
        switch (name)
        {
            case "TowerRotation":
                chasisRot = -value;
                break;
            case "Boom2Move":
                arm2Rot = -value;
                break;
            case "Boom3and4Move":
                arm34Rot = -value;
                break;
            case "Boom5Move":
                arm5Rot = -value;
                break;
            case "Cargo":
                break;
            // Value 0.5 sets both phases to 0.65 and value -0.5 sets them to -0.15; exactly zero
            // freezes each phase at its current percent.
            case "LegsFrontX":
                if (value > 0)
                {
                    animationsList[0].phases[0].targetPercent = maxLegAnimValue * Mathf.Abs(value);
                    animationsList[0].phases[1].targetPercent = maxLegAnimValue * Mathf.Abs(value);
                }
                else if (value < 0)
                {
                    animationsList[0].phases[0].targetPercent = minLegAnimValue * Mathf.Abs(value);
                    animationsList[0].phases[1].targetPercent = minLegAnimValue * Mathf.Abs(value);
                }
                else
                {
                    animationsList[0].phases[0].targetPercent = animationsList[0].phases[0].currentPercent;
                    animationsList[0].phases[1].targetPercent = animationsList[0].phases[1].currentPercent;
                }
                break;
            // Same mapping as LegsFrontX with the sign reversed, so negative input targets the 1.3
            // side.
            case "LegsFrontY":
                if (value < 0)
                {
                    animationsList[1].phases[0].targetPercent = maxLegAnimValue * Mathf.Abs(value);
                    animationsList[1].phases[1].targetPercent = maxLegAnimValue * Mathf.Abs(value);

                }
                else if (value > 0)
                {
                    animationsList[1].phases[0].targetPercent = minLegAnimValue * Mathf.Abs(value);
                    animationsList[1].phases[1].targetPercent = minLegAnimValue * Mathf.Abs(value);

                }
                else
                {
                    animationsList[1].phases[0].targetPercent = animationsList[1].phases[0].currentPercent;
                    animationsList[1].phases[1].targetPercent = animationsList[1].phases[1].currentPercent;
                }
                break;

            case "ChangeMode":
                // A positive value asks for work mode and a negative value for driving. The press
                // is dropped when paused, when the value is zero, or when already in the requested
                // mode.
                if (isPaused || value == 0 || (value > 0 && isWorking || (value < 0 && !isWorking)))
                {
                    break;
                }
                if (isWorking)
                {
                    // Everything is folded and the turret target is zero, so the mode flips at
                    // once. Boom1Up reverses the cup and clears canDwoningBooms, and the base
                    // animator follows one second later.
                    if (tempBoom2Rot == 0 && tempBoom3Rot == 0 && tempBoom4Rot == 0 && tempBoom5Rot == 0 && turretTmp.targetPosition == 0)
                    {

                        if (!canDwoningBooms)
                        {
                            canDwoningBooms = true;
                            isWorking = !isWorking;
                            Boom1Up();
                            Invoke("AnimateBoom1", 1f);
                            controller.ChangeMask(isWorking);
                            PrepareToDrive();
                        }
                    }
                    else
                    {
                        if (!canDwoningBooms)
                        {
                            canDwoningBooms = true;
                            // Starting and stopping by name lets the string overload of
                            // StopCoroutine end a previous run before a new one starts.
                            StopCoroutine("ClosingBooms");
                            StartCoroutine("ClosingBooms");
                        }
                        else
                        {
                            // A repeat press while the fold is pending clears the flag again.
                            canDwoningBooms = false;
                        }
                    }
                }
                else
                {
                    // Entering work mode is refused while a fold is pending. Otherwise the base
                    // animator starts at once and Boom1Up runs one second later.
                    if (!canDwoningBooms)
                    {
                        isWorking = !isWorking;
                        animator.SetBool("Prepare", isWorking);
                        Invoke("Boom1Up", 1f);
                        controller.ChangeMask(isWorking);
                        PrepareToWork();
                    }
                }

                break;
        }
    }

    public override void PrepareToWork()
    {
        driverCam = workingCam;
        isWorking = true;
    }

    public override bool PrepareToDrive()
    {
        isWorking = false;
        driverCam = drivingCam;
        return true;
    }

    protected override void StartVehicle()
    {
        // Raises the VehicleUiCategory string event with this vehicle's category name.
        MgEvents<MgEventString>.instance["VehicleUiCategory"].Run("CementPomp");
    }

    public override float GetCargoPercentage()
    {
        // Reports the connected mixer's cargo, or 0 when none is attached.
        if (connectedCementMixer != null)
        {
            return connectedCementMixer.GetCargoPercentage();
        }
        return 0F;
    }

    /// <summary>
    /// Every state is accepted, because the switch cases do nothing.
    /// </summary>
    public override bool CanChangeMode(VehicleState mod)
    {
        switch (mod)
        {
            case VehicleState.CHANGED:
                break;
            case VehicleState.None:
                break;
        }
        return true;
    }

    public void Raise()
    {
        // The body is kinematic exactly while in work mode, so physics stops moving the chassis.
        _rig.isKinematic = isWorking;
    }

    /// <summary>
    /// Hides the base FixedUpdate. Inside FixedUpdate, Time.deltaTime returns the fixed step.
    /// </summary>
    new private void FixedUpdate()
    {
        if (cupUpDown)
        {
            // cupCurrentAngle falls by cupSpeed per second. A negative speed raises it to 70; a
            // positive speed lowers it to 0, where the cup stops and its trigger is disabled.
            float spiningValue = cupSpeed * Time.deltaTime;
            // JointSpring is a struct, so it is copied, edited and assigned back before the hinge
            // sees the change; the turret code follows the same pattern.
            cupTmp = cup.spring;
            cupCurrentAngle -= spiningValue;
            cupTmp.targetPosition = cupCurrentAngle;
            cup.spring = cupTmp;
            if (cupSpeed < 0 && cupTmp.targetPosition >= 70)
            {
                cupUpDown = false;
                cupTmp.targetPosition = 70f;
                cup.spring = cupTmp;
            }
            else if (cupSpeed > 0 && cupTmp.targetPosition <= 0)
            {
                cupUpDown = false;
                cupTrigger.enabled = false;
                cupTmp.targetPosition = 0f;
                cup.spring = cupTmp;
            }
        }

        // Only exact 180 and 270 change the flag; any other angle keeps the last value.
        if (boom1.localRotation.eulerAngles.z == 180f)
        {
            canUse2AxisOnFirstJoy = true;
        }
        else if (boom1.localRotation.eulerAngles.z == 270f)
        {
            canUse2AxisOnFirstJoy = false;
        }

        if (chasisRot != 0)
        {
            var spiningValue = chasisRot * chassisSpeed * Time.deltaTime;
            turretTmp = turret.spring;
            currentTowerRotation += spiningValue;
            // Wraps the angle into -180 to 180; for example, 185 becomes 185 - 360 = -175.
            if (currentTowerRotation > 180f || currentTowerRotation < -180)
            {
                currentTowerRotation += 360 * -Mathf.Sign(currentTowerRotation);
            }
            turretTmp.targetPosition = currentTowerRotation;
            turret.spring = turretTmp;
        }



        if (arm2Rot != 0 && canUse2AxisOnFirstJoy)
        {

            // arm2Rot is the negated input, so subtracting makes positive input raise
            // tempBoom2Rot. Input 1 at a 0.02 step adds 0.002.
            float boom2RotValue = arm2Rot * 0.1f * Time.deltaTime;

            // At or below 0.42 with any upper boom unfolded, boom 2 can only be raised, and only
            // from above zero, so it cannot fold beneath them.
            if (tempBoom2Rot <= 0.42f && (tempBoom3Rot != 0 || tempBoom4Rot != 0 || tempBoom5Rot != 0))
            {
                if (tempBoom2Rot > 0 && boom2RotValue < 0)
                {
                    tempBoom2Rot += Mathf.Abs(boom2RotValue);
                }
            }
            else
            {
                tempBoom2Rot -= boom2RotValue;
            }

            if (tempBoom2Rot <= 0f)
            {
                tempBoom2Rot = 0f;
            }
            else if (tempBoom2Rot >= 1f)
            {
                tempBoom2Rot = 1f;
            }

            animatorBoom2.SetFloat("Boom2", tempBoom2Rot);
            animatorBoom2L1.SetFloat("Boom2", tempBoom2Rot);
            animatorBoom2L2.SetFloat("Boom2", tempBoom2Rot);


            // Booms 3 to 5 respond only once boom 2 is at least 0.42.
            if (tempBoom2Rot >= 0.42)
            {
                canUseSecondJoy = true;
            }
            else
            {
                canUseSecondJoy = false;
            }
        }

        if (arm34Rot != 0 && canUseSecondJoy)
        {
            float boom34RotValue = arm34Rot * 0.1f * Time.deltaTime;
            tempBoom3Rot -= boom34RotValue;

            if (tempBoom3Rot <= 0)
            {
                tempBoom3Rot = 0;
            }
            else if (tempBoom3Rot >= 1f)
            {
                tempBoom3Rot = 1f;
            }

            // Boom 4 moves with boom 3 from one input.
            tempBoom4Rot = tempBoom3Rot;

            animatorBoom3.SetFloat("Boom3", tempBoom3Rot);
            animatorBoom4.SetFloat("Boom4", tempBoom4Rot);

            animatorBoom3L1.SetFloat("Boom3", tempBoom3Rot);
            animatorBoom4L1.SetFloat("Boom4", tempBoom4Rot);

            animatorBoom3L2.SetFloat("Boom3", tempBoom3Rot);
            animatorBoom4L2.SetFloat("Boom4", tempBoom4Rot);
        }

        if (arm5Rot != 0 && canUseSecondJoy)
        {
            float boom5RotValue = arm5Rot * 0.1f * Time.deltaTime;
            tempBoom5Rot -= boom5RotValue;

            if (tempBoom5Rot <= 0)
            {
                tempBoom5Rot = 0;
            }
            else if (tempBoom5Rot >= 1f)
            {
                tempBoom5Rot = 1f;
            }

            // Above 0.5, boom 6 hangs under physics. At or below it, the rigidbody is kinematic
            // and the transform is eased back toward Euler(270, 90, 0).
            if (tempBoom5Rot > 0.5f)
            {
                boom6RB.isKinematic = false;
                // Stores boom 6's own Transform reference. The later Lerp therefore starts from
                // its current rotation and moves a Time.deltaTime fraction of the remaining way
                // each step.
                boom6LastFreePosition = boom6.transform;
            }
            else
            {
                if (boom6LastFreePosition != null)
                {
                    boom6.transform.localRotation = Quaternion.Lerp(boom6LastFreePosition.localRotation, Quaternion.Euler(new Vector3(270f, 90f, 0f)), Time.deltaTime);
                    // This compares the quaternion z component, not an Euler angle.
                    if (boom6.transform.localRotation.z == 0f)
                    {
                        boom6LastFreePosition = null;
                    }
                }
                boom6RB.isKinematic = true;
            }

            animatorBoom5.SetFloat("Boom5", tempBoom5Rot);
            animatorBoom5L1.SetFloat("Boom5", tempBoom5Rot);
            animatorBoom5L2.SetFloat("Boom5", tempBoom5Rot);
        }
    }

    /// <summary>
    /// Saved variables are not read back here.
    /// </summary>
    public override void LoadVariables(Dictionary<string, string> variables)
    {
    }

    public override Dictionary<string, string> SaveVariables()
    {
        return base.SaveVariables();
    }

    public override void MoveToPosition(Transform t)
    {
        // Captures the dragged product's offset before the base call moves the vehicle, so the
        // product can be placed at the same offset from t afterwards.
        Vector3 offset = Vector3.zero;
        if (connector != null && connector.curDragableProduct != null)
        {
            offset = connector.curDragableProduct.transform.position - transform.position;
        }
        Quaternion tmpRotOffset = Quaternion.FromToRotation(this.transform.rotation.eulerAngles, t.rotation.eulerAngles);
        base.MoveToPosition(t);
        // The newRot field is passed as the rotation the product is turned by.
        ResetHookAndProduct(t, newRot, offset);
    }

    public override void ResetJoints()
    {
        // Walks back along the arm chain. Each ResetPosition snaps an arm to its lower limit and
        // returns true while a previous arm exists, which leaves currentArm at the first arm.
        currentTowerRotation = currentArmAngle = 0.0F;

        if (currentArm != null)
        {
            while (currentArm.ResetPosition())
            {
                currentArm = currentArm.previous;
            }
        }

        if (connector != null && connector.curDragableProduct != null)
        {
            // Passing the current offset and an identity rotation re-places the product where it
            // already is relative to the vehicle.
            ResetHookAndProduct(this.transform, Quaternion.identity, connector.curDragableProduct.transform.position - this.transform.position);
        }
    }

    private void ResetHookAndProduct(Transform t = null, Quaternion rotOffset = new Quaternion(), Vector3 offset = new Vector3())
    {
        if (t == null)
        {
            t = transform;
        }

        if (connector != null && connector.curDragableProduct != null)
        {
            // The body is kinematic during the teleport and is then set non-kinematic, whatever
            // its state was before.
            connector.curDragableProduct.GetComponent<Rigidbody>().isKinematic = true;
            connector.curDragableProduct.transform.position = t.transform.position + offset;
            connector.curDragableProduct.transform.Rotate(rotOffset.eulerAngles);
            connector.curDragableProduct.GetComponent<Rigidbody>().isKinematic = false;
        }
    }


    protected override void OnUnpauseRigidbodies()
    {
        base.OnUnpauseRigidbodies();
    }

    protected override void OnPauseRigidbodies()
    {
        base.OnPauseRigidbodies();
    }

    /// <summary>
    /// Flips cupSpeed between +CupSpeedbase and -CupSpeedbase to reverse the cup and restart its
    /// motion; any other cupSpeed value keeps its sign. Clearing canDwoningBooms here ends a
    /// pending fold.
    /// </summary>
    public void Boom1Up()
    {
        animatorBoom1.SetBool("Prepare", isWorking);
        cupUpDown = true;
        cupTrigger.enabled = true;
        if (cupSpeed == -CupSpeedbase)
        {
            cupSpeed = CupSpeedbase;
        }
        else if (cupSpeed == CupSpeedbase)
        {
            cupSpeed = -CupSpeedbase;
        }
        if (canDwoningBooms)
        {
            canDwoningBooms = false;
        }
    }

    public void CheckIfCanUse2Joy()
    {
    }

    /// <summary>
    /// Folds one boom at a time, highest first: boom 5, then 4, then 3, then 2. Each is lowered by
    /// downingSpeed per second, with a yield per step. A value that overshoots below zero is zeroed
    /// by the next branch.
    /// </summary>
    IEnumerator ClosingBooms()
    {
        while (tempBoom5Rot != 0 || tempBoom4Rot != 0 || tempBoom3Rot != 0 || tempBoom2Rot != 0)
        {
            // Boom 6 is eased back and made kinematic while its rotation z is nonzero, matching
            // the lowering branch in FixedUpdate.
            if (boom6.transform.localRotation.z != 0f)
            {
                if (boom6LastFreePosition != null)
                {
                    boom6.transform.localRotation = Quaternion.Lerp(boom6LastFreePosition.localRotation, Quaternion.Euler(new Vector3(270f, 90f, 0f)), Time.deltaTime);
                    if (boom6.transform.localRotation.z == 0f)
                    {
                        boom6LastFreePosition = null;
                    }
                }
                boom6RB.isKinematic = true;
            }
            if (tempBoom5Rot > 0)
            {
                tempBoom5Rot -= downingSpeed * Time.deltaTime;
                animatorBoom5.SetFloat("Boom5", tempBoom5Rot);
                animatorBoom5L1.SetFloat("Boom5", tempBoom5Rot);
                animatorBoom5L2.SetFloat("Boom5", tempBoom5Rot);
            }
            else if (tempBoom5Rot <= 0 && tempBoom4Rot > 0)
            {
                tempBoom5Rot = 0;
                tempBoom4Rot -= downingSpeed * Time.deltaTime;
                animatorBoom4.SetFloat("Boom4", tempBoom4Rot);
                animatorBoom4L1.SetFloat("Boom4", tempBoom4Rot);
                animatorBoom4L2.SetFloat("Boom4", tempBoom4Rot);
            }
            else if (tempBoom5Rot <= 0 && tempBoom4Rot <= 0 && tempBoom3Rot > 0)
            {
                tempBoom5Rot = 0;
                tempBoom4Rot = 0;
                tempBoom3Rot -= downingSpeed * Time.deltaTime;
                animatorBoom3.SetFloat("Boom3", tempBoom3Rot);
                animatorBoom3L1.SetFloat("Boom3", tempBoom3Rot);
                animatorBoom3L2.SetFloat("Boom3", tempBoom3Rot);
            }
            else if (tempBoom5Rot <= 0 && tempBoom4Rot <= 0 && tempBoom3Rot <= 0 && tempBoom2Rot > 0)
            {
                tempBoom5Rot = 0;
                tempBoom4Rot = 0;
                tempBoom3Rot = 0;
                tempBoom2Rot -= downingSpeed * Time.deltaTime;
                animatorBoom2.SetFloat("Boom2", tempBoom2Rot);
                animatorBoom2L1.SetFloat("Boom2", tempBoom2Rot);
                animatorBoom2L2.SetFloat("Boom2", tempBoom2Rot);
            }
            else
            {
                tempBoom5Rot = 0;
                tempBoom4Rot = 0;
                tempBoom3Rot = 0;
                tempBoom2Rot = 0;
            }
            // Once all booms read zero, the turret target is eased to zero before the outer loop
            // ends. With target 10, downingSpeed 1 and a 0.02 step, MoveTowards gives 9.98 and the
            // Lerp by 0.04 gives about 9.58; within ±0.1 it snaps to 0.
            while (turretTmp.targetPosition != 0 && tempBoom5Rot == 0 && tempBoom4Rot == 0 && tempBoom3Rot == 0 && tempBoom2Rot == 0)
            {
                if (turretTmp.targetPosition >= 0.1f || turretTmp.targetPosition <= -0.1f)
                {
                    turretTmp.targetPosition = Mathf.MoveTowards(turretTmp.targetPosition, 0, downingSpeed * Time.deltaTime);
                    turretTmp.targetPosition = Mathf.Lerp(turretTmp.targetPosition, 0, Time.deltaTime * 2);
                    turret.spring = turretTmp;
                }
                else if (turretTmp.targetPosition < 0.1f && turretTmp.targetPosition > -0.1f)
                {
                    turretTmp.targetPosition = 0;
                    currentTowerRotation = 0;
                    turret.spring = turretTmp;
                }
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        // The mode flips only after folding. Boom1Up then reverses the cup and clears
        // canDwoningBooms, and the base animator follows one second later.
        isWorking = !isWorking;
        Boom1Up();
        Invoke("AnimateBoom1", 1f);
        controller.ChangeMask(isWorking);
        if (isWorking)
        {
            PrepareToWork();
        }
        else
        {
            PrepareToDrive();
        }
        yield return true;
    }

    /// <summary>
    /// Called through Invoke by name, one second after a mode change.
    /// </summary>
    private void AnimateBoom1()
    {
        animator.SetBool("Prepare", isWorking);
    }

    /// <summary>
    /// The drive request follows the same ChangeMode rules, including folding, while the steering
    /// type switches immediately.
    /// </summary>
    protected override void ChangeSteeringToDriveMode()
    {
        ReceiveInput("ChangeMode", -1);
        EventsManager.GetInstance().ChangeSteeringType("CementPomp", "Drive");
    }
}
