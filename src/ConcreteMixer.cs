/*
 * Runs a concrete mixer truck that pours its cargo through a dropper and animates the stream with
 * shader values. Input either toggles unloading or switches between work mode and drive mode. The
 * UnloadCargo coroutine pours cargo, and FinishUnloading then starts the Finishing coroutine,
 * which closes the stream while still dropping whatever lands. The isFinishing flag keeps a second
 * Finishing from starting, and ForcedFinish aborts the running one. The _FlowCutoff and
 * _FlowCutoff2 shader floats are compared with cementOffsetPerChute at the chute's current index
 * and at index + 1, so the array needs at least currChuteIndex + 2 entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using Rewired.Components;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

public class ConcreteMixer : CargoVehicle
{
    /// <summary>
    /// ResetDropperPosition moves the dropper back under this transform.
    /// </summary>
    [Header("ConcreteMixer")] public Transform defaultDropperParent;
    public bool isDropingCement = false;
    public float unloadingFactor;
    public CementDropper dropper;
    public bool isReady = false;

    private ChuteControl chuteControl;
    public GameObject projector;
    private Quaternion dropperInitialRotation;
    [HideInInspector] public bool isConnectedToPomp = false;

    [Header("Animations")] public Animator animator;

    private float startDriveForce;
    public float DriveForceWithFullCargo;
    /// <summary>
    /// Extra drive force that WeightChange adds in proportion to fill. For example, a starting
    /// force of 100 and a full-cargo force of 160 give a difference of 60.
    /// </summary>
    private float driveForceDiff;

    public MeshRenderer concreteMesh;

    public Material wetConcrete;
    /// <summary>
    /// Entry 0 is the stream's starting cutoff, and entry currChuteIndex + 1 is the cutoff the
    /// stream moves toward for the current chute.
    /// </summary>
    public float[] cementOffsetPerChute;
    public float slowDownSpeed = 0.75f;
    public float targetRotation = 1f;
    public float cementFlowSpeed = 0.5f;
    public float cementExpansionSpeed = 0.1f;
    public float cementPauseOffset = 0.1f;
    public float minCementCutout = 0.09f;
    public float maxCementCutout = 0.2f;

    /// <summary>
    /// Awake fills both curves from the particle rate. The zero curve has its constantMax set to 0,
    /// and assigning one curve or the other switches the unloading particles on or off.
    /// </summary>
    public ParticleSystem.MinMaxCurve particleStartingEmision;
    public ParticleSystem.MinMaxCurve particleZeroEmision;

    [Header("Input")] public string DropCementKeyName;

    public string DropCemantParameterName;
    public float DropCementParameterSpeed;
    public float DropCementParameterUpLimit;
    public float DropCementParameterDownLimit;

    private float lastAmount = 0;

    private float defaultMaxSpeed;

    private ParticleSystem.EmissionModule emission;

    public bool connectedToPomp = false;
    /// <summary>
    /// While true, the wait loop in UnloadCargo does not scroll the flow. UnloadCargo clears it at
    /// the start and after each successful drop.
    /// </summary>
    private bool pausedCement = false;
    /// <summary>
    /// True while the Finishing coroutine runs, so FinishUnloading never starts a second one.
    /// ForcedFinish clears it.
    /// </summary>
    private bool isFinishing = false;

    /// <summary>
    /// Captures the controller's drive force and top speed before any mode change alters them, so
    /// that WeightChange and PrepareToDrive can work from the original values.
    /// </summary>
    private void Awake()
    {
        if (controller == null)
            controller = GetComponent<EVP.VehicleController>();
        startDriveForce = controller.maxDriveForce;
        driveForceDiff = DriveForceWithFullCargo - startDriveForce;
        chuteControl = GetComponentInChildren<ChuteControl>();
        emission = unloadingParticleSystem.emission;
        particleStartingEmision = emission.rate;
        particleZeroEmision = emission.rate;
        // MinMaxCurve is a struct, so setting the maximum to zero here changes only the zero copy
        // and leaves the starting curve as it was.
        particleZeroEmision.constantMax = 0f;
        defaultMaxSpeed = controller.maxSpeedForward;
        dropperInitialRotation = dropper.transform.rotation;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        SetUp();
        // Renderer.material gives this renderer its own material instance, so the shader edits
        // below affect only this mixer. Each enable resets both cutoffs to the first chute's
        // offset.
        wetConcrete = concreteMesh.material;
        wetConcrete.SetFloat("_Cutout", 0.002f);
        wetConcrete.SetFloat("_FlowCutoff", cementOffsetPerChute[0]);
        wetConcrete.SetFloat("_FlowCutoff2", cementOffsetPerChute[0]);
    }

    /// <summary>
    /// Acts only when a GameController exists. A nonzero Cargo value toggles unloading when this
    /// mixer is the current vehicle, or when the current vehicle is a CementPomp connected to this
    /// mixer. ChangeMode is handled only for the current vehicle and only when the game is not
    /// paused.
    /// </summary>
    protected override void ReceiveInput(string name, float value)
    {
        if (GameController.getInstance() != null)
        {
            if (GameController.getInstance().currentVehicle == this)
            {
                if (name == "Cargo" && value != 0)
                {
                    // A running Finishing is aborted first, which sets unloading to false. The
                    // toggle below therefore always restarts the pour instead of stopping it.
                    if (isFinishing)
                    {
                        ForcedFinish();
                    }
                    if (!unloading)
                        StartUnloadingCargo();
                    else
                        StopUnloadingCargo();
                }


                // Pausing blocks mode changes but not the Cargo toggle above.
                if (isPaused)
                    return;

                if (name == "ChangeMode")
                {
                    // A value of 0 is a key release. A positive value while already working, or a
                    // negative value while driving, is ignored, so repeated presses cannot flip
                    // the mode back.
                    if (value == 0 || (value > 0 && isWorking) || (value < 0 && !isWorking))
                        return;
                    isWorking = !isWorking;
                    // Blocks drive input for as long as work mode lasts.
                    if (input != null)
                        input.stopInput = isWorking;
                    if (isWorking) {
                        PrepareToWork();
                    }
                    else
                    {
                        PrepareToDrive();
                    }
                }
            }
            else
            {
                if (name == "Cargo" && GameController.getInstance().currentVehicle != null &&
                    GameController.getInstance().currentVehicle is CementPomp &&
                    (GameController.getInstance().currentVehicle as CementPomp).connectedCementMixer == this &&
                    value != 0)
                {
                    if (isFinishing)
                    {
                        ForcedFinish();
                    }
                    if (!unloading)
                        StartUnloadingCargo();
                    else
                        StopUnloadingCargo();
                }
            }
        }
    }
    
    private void ForcedFinish()
    {
        StopCoroutine("Finishing");
        isFinishing = false;
        unloading = false;
    }

    /// <summary>
    /// In work mode, cuts velocity to 10% every frame and shows the projector. It also keeps the
    /// dropper at its initial tilt while turning it with its parent's yaw.
    /// </summary>
    private void Update()
    {
        if (isWorking)
        {
            _rigidbody.velocity *= 0.1f;
            if (!projector.activeSelf)
                projector.SetActive(true);
            if (dropper.connectedVehicle == this)
            {
                var _euler = dropperInitialRotation.eulerAngles;
                _euler.y = dropper.transform.parent.eulerAngles.y;
                dropper.transform.rotation = Quaternion.Euler(_euler);
            }
        }
        
        if(!isWorking && projector.activeSelf)
            projector.SetActive(false);
        
        // HandsInVehicleController is called every frame, in both modes.
        HandsInVehicleController(handsVisible);
    }
    
    public void AddCementDebugMode()
    {
        // Adds 20000 × deltaTime of cargo, which is about 333 at 60 fps.
        ReceiveLoad(1000f * Time.deltaTime * 20f);
    }

    protected override void WeightChange()
    {
        base.WeightChange();
        // Drive force grows linearly with fill. With a start force of 100, a full-cargo force of
        // 160 and fillPercentage at half of maxFillRatio, the result is 100 + 0.5 × 60 = 130.
        controller.maxDriveForce = startDriveForce + (fillPercentage / maxFillRatio) * driveForceDiff;
    }

    /// <summary>
    /// The Active state enters work mode and prepares the chute. Every other state returns the
    /// truck to drive mode.
    /// </summary>
    public override void ModeChanged(Vehicle.VehicleState mod)
    {
        base.ModeChanged(mod);

        switch (mod)
        {
            case Vehicle.VehicleState.Active:
                PrepareToWork();
                chuteControl.Prepare();
                break;
            case VehicleState.None:
                PrepareToDrive();
                break;
            default: PrepareToDrive(); break;
        }
    }

    /// <summary>
    /// Limits forward speed to workingSpeed, applies the working handbrake and lets the chute drop
    /// cement.
    /// </summary>
    public override void PrepareToWork()
    {
        if (controller != null)
        {
            controller.maxSpeedForward = workingSpeed;
            controller.workingHandbrake = true;
        }

        if (chuteControl != null)
        {
            chuteControl.DropCement = true;
        }
    }

    /// <summary>
    /// Restores the top speed saved in Awake, releases the working handbrake, stops the chute's
    /// cement and always returns true.
    /// </summary>
    public override bool PrepareToDrive()
    {
        if (controller != null)
        {
            controller.maxSpeedForward = defaultMaxSpeed;
            controller.workingHandbrake = false;
        }

        if (chuteControl != null) {
            chuteControl.DropCement = false;
        }
        return true;
    }

    protected override void StartVehicle()
    {
        MgEvents<MgEventString>.instance["VehicleUiCategory"].Run("CementMixer");
    }

    /// <summary>
    /// Reparents the dropper only when its position differs from the target's. Zeroing the local
    /// position then snaps it onto the new parent.
    /// </summary>
    public void SetDropperPosition(Transform newPostion)
    {
        if (dropper.transform.position != newPostion.position)
        {
            dropper.transform.parent = newPostion;
            dropper.transform.localPosition = Vector3.zero;
        }
    }

    public void ResetDropperPosition()
    {
        if (dropper.transform.position != defaultDropperParent.position)
        {
            dropper.transform.parent = defaultDropperParent;
            dropper.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// The coroutine is stopped by name before it is started, so only one pour runs at a time. An
    /// empty drum only sends the no-concrete notification.
    /// </summary>
    public override void StartUnloadingCargo()
    {
        base.StartUnloadingCargo();
        if (!unloading && cargo > 0)
        {
            StopCoroutine("UnloadCargo");
            StartCoroutine("UnloadCargo");
        }
        else if (!unloading && cargo <= 0f)
        {
            MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CEMENT_MIXER_NO_CONCRETE);
        }
    }

    /// <summary>
    /// Stops pouring but hands over to Finishing, which closes the stream gradually instead of
    /// cutting it off at once.
    /// </summary>
    public override void StopUnloadingCargo()
    {
        base.StopUnloadingCargo();
        StopCoroutine("UnloadCargo");
        FinishUnloading();
    }
    
    /// <summary>
    /// Each call raises _FlowCutoff toward the current chute's target while PourCement keeps
    /// _FlowCutoff2 at that target. Particles stop once _FlowCutoff is within 0.1 of the target.
    /// When the target is reached, _FlowCutoff is set to 1 and the method returns true, which ends
    /// the loop in Finishing.
    /// </summary>
    private bool StopPouringCement()
    {
        if (wetConcrete.GetFloat("_FlowCutoff") < cementOffsetPerChute[chuteControl.currChuteIndex + 1])
        {
            wetConcrete.SetFloat("_FlowCutoff", Mathf.Clamp01(wetConcrete.GetFloat("_FlowCutoff") + Time.deltaTime * cementExpansionSpeed));
            PourCement();
            if (wetConcrete.GetFloat("_FlowCutoff") > cementOffsetPerChute[chuteControl.currChuteIndex + 1] - 0.1f && unloadingParticleSystem != null)
            {
                unloadingParticleSystem.Stop();
            }
            return false;
        }
        else
        {
            wetConcrete.SetFloat("_FlowCutoff", 1.0f);
            return true;
        }
    }

    private bool ChangeCementSwitch()
    {
        if (wetConcrete.GetFloat("_FlowCutoff2") > cementOffsetPerChute[chuteControl.currChuteIndex + 1])
        {
            wetConcrete.SetFloat("_FlowCutoff2", Mathf.Clamp(wetConcrete.GetFloat("_FlowCutoff2") + Time.deltaTime * cementExpansionSpeed, cementOffsetPerChute[chuteControl.currChuteIndex + 1], 1.0f));
        }

        if (wetConcrete.GetFloat("_FlowCutoff") < cementOffsetPerChute[chuteControl.currChuteIndex])
        {
            wetConcrete.SetFloat("_FlowCutoff", Mathf.Clamp01(wetConcrete.GetFloat("_FlowCutoff") + Time.deltaTime * cementExpansionSpeed));
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Moves _FlowCutoff2 toward the current chute's target by cementExpansionSpeed × deltaTime
    /// from either side, clamped so that it lands exactly on the target. For example, at 0.3 with a
    /// target of 0.4, a speed of 0.1 and a deltaTime of 0.02, it becomes 0.302. The method returns
    /// true only once the value equals the target.
    /// </summary>
    private bool PourCement()
    {
        if (wetConcrete.GetFloat("_FlowCutoff2") < cementOffsetPerChute[chuteControl.currChuteIndex + 1])
        {
            wetConcrete.SetFloat("_FlowCutoff2", Mathf.Clamp(wetConcrete.GetFloat("_FlowCutoff2") + Time.deltaTime * cementExpansionSpeed, 0.0f, cementOffsetPerChute[chuteControl.currChuteIndex + 1]));
            return false;
        }
        else if (wetConcrete.GetFloat("_FlowCutoff2") > cementOffsetPerChute[chuteControl.currChuteIndex + 1])
        {
            wetConcrete.SetFloat("_FlowCutoff2", Mathf.Clamp(wetConcrete.GetFloat("_FlowCutoff2") - Time.deltaTime * cementExpansionSpeed, cementOffsetPerChute[chuteControl.currChuteIndex + 1], 1.0f));
            return false;
        }
        return true;
    }

    private bool PauseCement()
    {
        if (wetConcrete.GetFloat("_FlowCutoff2") > (cementOffsetPerChute[chuteControl.currChuteIndex + 1] - 0.07f))
        {
            wetConcrete.SetFloat("_FlowCutoff2", Mathf.Clamp01(wetConcrete.GetFloat("_FlowCutoff2") - Time.deltaTime * cementExpansionSpeed));
            return false;
        }
        return true;
    }

    /// <summary>
    /// Resets the stream to the first chute and starts the particles. Each pass first waits, with
    /// emission off, until PourCement reports that the stream has reached the chute. It then asks
    /// the dropper to take maxUnloadingSpeed × deltaTime.
    /// </summary>
    IEnumerator UnloadCargo()
    {
        unloading = true;

        wetConcrete.SetFloat("_FlowCutoff", cementOffsetPerChute[0]);
        wetConcrete.SetFloat("_FlowCutoff2", cementOffsetPerChute[0]);
        unloadingParticleSystem.Play();

        float amountUsed = 0;
        pausedCement = false;

        while (cargo > 0)
        {
            while (!PourCement())
            {
                if(!pausedCement)
                    CementFlow();
                if (emission.rate.constantMax > 0)
                {
                    emission.rate = particleZeroEmision;
                }

                // Resumes once per frame.
                yield return new WaitForEndOfFrame();
            }

            unloadingSpeed = maxUnloadingSpeed * Time.deltaTime;
            amountUsed = dropper.DoADrop(unloadingSpeed);

            if (amountUsed > 0.001f)
            {
                CementFlow();
                pausedCement = false;
                // Cargo is reduced by the amount the dropper reports it took, not by the amount
                // requested.
                cargo -= amountUsed;

                if (emission.rate.constantMax == 0)
                {
                    emission.rate = particleStartingEmision;
                }
            }
            else
            {
                // A failed drop turns emission off if it was on. The wrong-place notification is
                // sent only when emission was already off, meaning no drop has succeeded since
                // emission was last turned off.
                if (emission.rate.constantMax > 0)
                {
                    emission.rate = particleZeroEmision;
                }
                else
                {
                    MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CEMENT_MIXER_WRONG_PLEACE_FOR_CONCRETE);
                }
                FinishUnloading();
                yield break;
            }

            yield return new WaitForEndOfFrame();
        }

        // Reached when the cargo runs out. The stream is then closed through Finishing.
        FinishUnloading();
    }

    private void FinishUnloading()
    {
        if (!isFinishing)
        {
            StartCoroutine("Finishing");
        }
    }

    /// <summary>
    /// Scrolls _FlowOffset by cementFlowSpeed × deltaTime and wraps it back to 0 once it reaches 1.
    /// For example, 0.98 + 0.03 is clamped to 1 and then wraps to 0. _Offset follows at four times
    /// that value, in the range 0 to 4.
    /// </summary>
    private void CementFlow()
    {
        wetConcrete.SetFloat("_FlowOffset", Mathf.Clamp01(wetConcrete.GetFloat("_FlowOffset") + Time.deltaTime * cementFlowSpeed) % 1f);
        wetConcrete.SetFloat("_Offset", Mathf.Clamp(wetConcrete.GetFloat("_FlowOffset") * 4f, 0f, 4f));
    }
    
    /// <summary>
    /// Keeps the flow moving until StopPouringCement finishes. Cargo is dropped only while some
    /// remains and _FlowCutoff2 has reached the chute's target. Each drop is capped at the
    /// remaining cargo, so a single step never asks for more than is left.
    /// </summary>
    IEnumerator Finishing()
    {
        isFinishing = true;
        float amountUsed = 0;
        if (cargo <= 0)
        {
            MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CEMENT_MIXER_NO_CONCRETE);
        }

        while (!StopPouringCement())
        {
           CementFlow();
            unloadingSpeed = maxUnloadingSpeed * Time.deltaTime;
            if (cargo > 0 && wetConcrete.GetFloat("_FlowCutoff2") >= cementOffsetPerChute[chuteControl.currChuteIndex + 1])
            {
                amountUsed = dropper.DoADrop(Mathf.Min(unloadingSpeed, cargo));
                if (amountUsed > 0)
                {
                    cargo -= amountUsed;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        unloading = false;
        isFinishing = false;
    }


    public int GetAvailableCapacity()
    {
        // Returns the remaining room in thousands, rounded up. For example, maxCargo 10000,
        // maxFillRatio 0.8 and cargo 5500 give 2500 / 1000 = 2.5, which rounds up to 3.
        int __res = Mathf.CeilToInt((maxCargo * maxFillRatio - cargo) / 1000);
        return __res;
    }

    public override float GetCargoPercentage()
    {
        // Rescales the base percentage by 1 / maxFillRatio.
        return base.GetCargoPercentage() / maxFillRatio;
    }

    /// <summary>
    /// Sends ChangeMode -1, which ReceiveInput ignores if the truck is already driving.
    /// </summary>
    protected override void ChangeSteeringToDriveMode()
    {
        ReceiveInput("ChangeMode", -1f);
        if (EventsManager.GetInstance() != null)
            EventsManager.GetInstance().ChangeSteeringType("CementMixer", "Drive");
    }

    /// <summary>
    /// Works only while the object is active. It adds a velocity cut on top of the one in Update.
    /// </summary>
    public void ChangeSteeringToWorkMode() {
        if (gameObject != null && gameObject.activeSelf)
        {
            ReceiveInput("ChangeMode", 1f);
            if (_rigidbody != null)
            {
                _rigidbody.velocity *= 0.1f;
            }
            if (EventsManager.GetInstance() != null)
                EventsManager.GetInstance().ChangeSteeringType("CementMixer", "Work");
        }
    }
}
