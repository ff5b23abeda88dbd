/*
 * Steers an articulated dump truck by turning its front section one way and its chassis the other,
 * then re-seating the front on a shared root. It also switches cargo unloading on and off
 * according to the tipper animation. ReceiveInput only stores the steering value, and Update
 * applies it each unpaused frame, easing back toward straight when the input is zero.
 * currentRotation holds the accumulated steering angle, so ResetJoints can undo it exactly.
 */
using UnityEngine;
using Rewired;

public class DumpTruckBig : DumpTruck
{
    [Header("Dump Truck Big")]
    public float steeringLimitAngles;
    public float steeringSpeed;
    public float rotationOffset = 0.02f;
    public float rotationDistOffset = 0.01f;
    public float rotationSpeed = 0.05f;

    private float currentRotation;

    public Transform rotationTarget;
    public Transform front;
    public Transform chasis;
    public Transform chasisRoot;
    public Transform frontWheelColliders;

    private float tmpRot;
    private float steerRotation = 0;

    public override void OnEnable()
    {
        base.OnEnable();
        // Made positive because it is only compared with absolute angles.
        steeringLimitAngles = Mathf.Abs(steeringLimitAngles);
        // DeltaAngle maps the 0–360 Euler value into −180..180, so a front resting at 350° starts
        // at −10 and compares correctly with the limit.
        currentRotation = Mathf.DeltaAngle(0f, front.localEulerAngles.y);
    }



    #region UPDATE HERE!!!!!!
    protected override void Update()
    {
        base.Update();

        if (!isPaused)
        {
            if (steerRotation != 0)
            {
                tmpRot = rotationSpeed * steerRotation * Time.deltaTime;

                // A step that would reach or pass the limit is dropped whole rather than clamped,
                // so the front stops just short of steeringLimitAngles.
                if (Mathf.Abs(currentRotation + tmpRot) < steeringLimitAngles)
                {
                    currentRotation += tmpRot;
                    front.Rotate(0, tmpRot, 0);
                    chasis.Rotate(0, -tmpRot, 0);
                    // Rotating the two parts shifts the front's pivot, and snapping it back to
                    // chasisRoot keeps both sections joined.
                    front.transform.position = chasisRoot.transform.position;
                }
            }
            else
            {
                // The return step always points toward zero and scales with
                // 1−exp(−|4·angle/limit|). With limit 30 and angle 15, the factor is 1−e^−2 ≈
                // 0.86, and at angle 0 it is 0, so the front slows as it straightens.
                tmpRot = (
                            -Mathf.Sign(currentRotation) *
                            (
                                1 - Mathf.Exp(
                                                -Mathf.Abs(4 * currentRotation / steeringLimitAngles)
                                             )
                            )
                         ) * rotationSpeed * Time.deltaTime;
                currentRotation += tmpRot;
                front.Rotate(0, tmpRot, 0);
                chasis.Rotate(0, -tmpRot, 0);
                front.transform.position = chasisRoot.transform.position;
            }
        }

        if (Input.GetKey(KeyCode.Q) && !isPaused)
            ReceiveLoad(500 * Time.deltaTime * 20);

        // Called with 0 every frame; a nonzero value reaches TipperControl only through the Tipper
        // input.
        TipperControl(0);

        // Unloading follows the animator's current state rather than the input, so cargo flows
        // only while ControlTipper is playing.
        if (anim.GetCurrentAnimatorStateInfo(anim.GetLayerIndex("Base Layer")).IsName("ControlTipper"))
        {
            SlowDownToWork();
            StartUnloadingCargo();
        }
        else
        {
            SpeedUpAfterWork();
            StopUnloadingCargo();
        }

        HandsInVehicleController(handsVisible);
    }
    #endregion



    #region INPUT HERE!!!!
    protected override void ReceiveInput(string str, float val)
    {
        base.ReceiveInput(str, val);

        if (!isPaused)
            switch (str)
            {
                case "SteerX":
                    steerRotation = val;
                    break;
                case "Tipper":
                    TipperControl(val);
                    break;
                default:
                    break;
            }
    }
    #endregion

    public override void ResetJoints()
    {
        base.ResetJoints();

        // The stored angle must be reversed on both parts before it is zeroed, or the model would
        // keep its last steering pose.
        front.transform.Rotate(0, -currentRotation, 0);
        chasis.Rotate(0, currentRotation, 0);
        front.transform.position = chasisRoot.transform.position;

        currentRotation = 0;
        anim.Play("ControlTipper", 0, 0);
        anim.Play("Default", 0, 0);
    }
}
