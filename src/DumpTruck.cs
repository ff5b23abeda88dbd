/*
 * Controls a tipping truck whose tipper animation drives unloading. Each frame, Update reads the
 * animator's base layer: while the ControlTipper state plays it starts the UnloadCargo coroutine,
 * and otherwise it stops it. The coroutine scales the drop rate by the state's normalised time and
 * hands drops to the child DirtDropper. It also charges delivered amounts against productLocations
 * entries and lowers cargo until the truck is empty or a drop returns zero. FinishUnloading resets
 * the shared unloading flag, the dropper and the particles when the coroutine ends or is stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class DumpTruck : CargoVehicle
{
    [Header("DumpTruck")]
    public DirtDropper dirtDropper;

    private float droppedValue;
    private ParticleSystem.MinMaxCurve newRate;
    public float dirtMulitplier = 6;

    protected void Awake()
    {
    }

    public override void OnEnable()
    {
        base.OnEnable();
        SetUp();
        cargoMesh = GetComponentInChildren<MeshMixer>();
        dirtDropper = GetComponentInChildren<DirtDropper>();
        // Mass tracks the load; for example, startMass 10000, cargo 5 and cargoWeight 100 give
        // 10500.
        _rigidbody.mass = startMass + cargo * cargoWeight;
    }

    protected virtual void Update()
    {
        // Holding Q while unpaused adds 500 × deltaTime × 20 load per frame, which is 200 at a
        // 0.02 s frame.
        if (Input.GetKey(KeyCode.Q) && !isPaused)
        {
            ReceiveLoad(500 * Time.deltaTime * 20);
        }
        // Zeroes the tipper parameter every frame, so a value set by ReceiveInput lasts only until
        // the next Update.
        TipperControl(0);

        // Unloading follows the animation state rather than the input, so the load keeps flowing
        // while ControlTipper plays.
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

    protected override void ReceiveInput(string name, float value)
    {
        if (!isPaused && name == "Tipper")
        {
            TipperControl(value);
        }
    }

    public void TipperControl(float value)
    {
        anim.SetFloat("TipperControl", value);
    }

    protected override void WeightChange()
    {
        base.WeightChange();

        // For example, fillPercentage 0.4 with maxFillRatio 0.8 sets the mesh quantity to 0.5.
        if (cargoMesh != null) cargoMesh.quantity = fillPercentage / maxFillRatio;
    }

    public override void PrepareToWork()
    {
        base.PrepareToWork();
    }

    public override bool PrepareToDrive()
    {
        base.PrepareToDrive();
        return true;
    }

    protected override void StartVehicle()
    {
        MgEvents<MgEventString>.instance["VehicleUiCategory"].Run("VehicleDumper");
    }

    public override void StartUnloadingCargo()
    {
        base.StartUnloadingCargo();
        cargoMesh.meshBfactor = Mathf.Clamp01(anim.GetCurrentAnimatorStateInfo(anim.GetLayerIndex("Base Layer")).normalizedTime);
        // Called every frame while tipping. The unloading flag keeps the coroutine from being
        // restarted, and an empty truck never starts it.
        if (!unloading)
        {
            if (cargo > 0)
            {
                StopCoroutine("UnloadCargo");
                StartCoroutine("UnloadCargo");
            }
        }
    }

    public override void StopUnloadingCargo()
    {
        base.StopUnloadingCargo();
        // Called every frame while not tipping, so the reset also runs after a coroutine that
        // already ended.
        StopCoroutine("UnloadCargo");
        FinishUnloading();
    }

    protected IEnumerator UnloadCargo()
    {
        unloading = true;
        if (cargo > 0 && unloadingParticleSystem != null)
        {
            unloadingParticleSystem.Play();
        }

        dirtDropper.isDropping = true;
        dirtDropper.product = currentProductType;
        cargoMesh.meshBfactor = Mathf.Clamp01(anim.GetCurrentAnimatorStateInfo(anim.GetLayerIndex("Base Layer")).normalizedTime);
        while (cargo > 0)
        {

            Queue<Building> removeQueue = new Queue<Building>();
            float usedQuantity = 0;

            if (cargo > 0 && unloadingParticleSystem != null)
            {
                if (unloadingParticleSystem.isPaused || !unloadingParticleSystem.isPlaying)
                {
                    unloadingParticleSystem.Play();
                }
            }

            // Unloading speeds up as the tipper animation progresses. Factor 0.5,
            // maxUnloadingSpeed 2 and a 0.02 s frame give 0.5 × 2 × 0.02 × 20 = 0.4, so 2.4 is
            // requested per drop with the multiplier of 6, capped at the cargo left.
            float factor = Mathf.Clamp01(anim.GetCurrentAnimatorStateInfo(anim.GetLayerIndex("Base Layer")).normalizedTime);

            unloadingSpeed = factor * maxUnloadingSpeed * Time.deltaTime * 20;
            dirtDropper.quantityPerDrop = Mathf.Clamp(unloadingSpeed * dirtMulitplier, 0, cargo);
            dirtDropper.frequency = factor;

            newRate = unloadingParticleSystem.emission.rate;
            newRate.constantMax = particlesStartEmmisionRate * factor;
            newRate.constantMin = newRate.constantMax;

            droppedValue = dirtDropper.DoADrop();

            // A zero drop ends unloading at once.
            if (droppedValue == 0)
            {
                FinishUnloading();
                yield break;
            }
            if ( productLocations.Count > 0)
            {
                // A positive drop charges unloadingSpeed and a negative one charges its magnitude.
                // The amount is taken from the first productLocations entry; if it exceeds the
                // entry, only what the entry had left is charged and the entry is removed.
                usedQuantity = droppedValue > 0 ? unloadingSpeed : -droppedValue;
                int tmpBuild = productLocations.Keys.ElementAt(0);
                dirtDropper.building = tmpBuild;
                if (usedQuantity > productLocations[tmpBuild])
                {
                    usedQuantity = productLocations[tmpBuild];
                    productLocations.Remove(tmpBuild);
                }
                else
                {
                    productLocations[tmpBuild] -= usedQuantity;
                }

                dirtDropper.quantityPerDrop = Mathf.Clamp(usedQuantity * dirtMulitplier, 0, cargo);

                unloadingSpeed = usedQuantity;
            }

            cargoMesh.quantity = fillPercentage / maxFillRatio;
            // Cargo falls by the same amount and is kept within 0 and maxCargo.
            cargo = Mathf.Clamp(cargo - (droppedValue > 0 ? unloadingSpeed : -droppedValue), 0, maxCargo);

            yield return new WaitForEndOfFrame();
        }

        FinishUnloading();
    }

    protected void FinishUnloading()
    {
        unloading = false;
        dirtDropper.isDropping = false;

        if (unloadingParticleSystem.isPlaying)
        {
            unloadingParticleSystem.Stop();
        }
    }

    public override void ResetJoints()
    {
        // Jumps layer 0 to the start of ControlTipper and then to the start of Default.
        anim.Play("ControlTipper", 0, 0);
        anim.Play("Default", 0, 0);
    }

    protected override void ChangeSteeringToDriveMode()
    {
        EventsManager.GetInstance().ChangeSteeringType("DumpTruck", "Drive");
    }
}
