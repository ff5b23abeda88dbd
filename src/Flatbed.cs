/*
 * Runs a flatbed vehicle whose cargo panels open and close on the "Platforms" input, but only
 * while the vehicle is moving slower than maxOpenSpeed. Packing, joint linking and the open state
 * itself live in the CargoContainer, and the panel animator is synced to that state after each
 * change and on load. Bumping into a rigidbody that is not cargo freezes the closing animation and
 * asks for the vehicle to be moved aside. Pausing and unpausing also switch every cargo
 * rigidbody's kinematic flag, so loose cargo freezes along with the vehicle.
 */
using UnityEngine;
using System.Collections.Generic;

public class Flatbed : ConnectingVehicle {
    [Header("Flatbed")]
    public Animator panelsAnimator;
    public GameObject[] platforms;
    MgEventStringFloat steeringInstance;
    public CargoContainer cargoContainer;
    /// <summary>
    /// Speed threshold compared against the rigidbody's velocity magnitude when the platforms are
    /// toggled.
    /// </summary>
    float maxOpenSpeed = 1;

    protected override void StartVehicle() {
        // Tells the UI which category of vehicle controls to show.
        MgEvents<MgEventString>.instance["VehicleUiCategory"].Run("Flatbed");
    }

    void Awake() {
        // Falls back to a CargoContainer among the children only when none was assigned in the
        // inspector.
        SetUp();
        if (cargoContainer == null) {
            cargoContainer = GetComponentInChildren<CargoContainer>();
        }
    }
    protected override void ReceiveInput(string name, float value) {
        
        if (isPaused == false) {
            if (name == "Platforms" && value > 0)
            {
                // Strictly below the threshold opens or closes. At exactly maxOpenSpeed neither
                // this branch nor the warning below fires, so the input is silently ignored.
                if (_rigidbody.velocity.magnitude < maxOpenSpeed)//allowedToOpen
                {
                    try
                    {
                        panelsAnimator.speed = 1;
                        cargoContainer.StopWaitForStopAndAddToCargo();
                        TutorialManager.GetInstance().TriggerTutorial(19);
                        if (cargoContainer != null)
                        {
                            // The container's current state picks the path: when open, cargo is
                            // unpacked, repacked and joined by joints; when closed, all joints are
                            // released.
                            if(cargoContainer.isOpen)
                            {
                                cargoContainer.PackCargo(false);//unpack itemsPosition
                                cargoContainer.PackCargo(true);//pack itemsPosition (wait for stop !)
                                cargoContainer.ConnectJoints();
                            } else
                            {
                                cargoContainer.DisconectAllJoints();
                            }
                        }
                        // The animator bool is taken from the container after the calls above, so
                        // the panels follow whatever state the container ended up in.
                        panelsAnimator.SetBool("IsOpen", cargoContainer.isOpen);
                    } catch (CargoContainer.NoCargoSpaceException) {
                        MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CANT_CLOSE);
                    }
                }
                else
                {
                    if (_rigidbody.velocity.magnitude > maxOpenSpeed)//allowedToOpen
                    {
                        MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.FORKLIFT_CARGO_ISNT_SAFE);

                    }
                }

            }
        }
    }

    public override float GetCargoPercentage() {
        return cargoContainer.CargoPercentage;
    }
    /// <summary>
    /// Reacts only to a collider that is not cargo (no attached rigidbody, no cargo map, or a
    /// rigidbody missing from it), and only while the container is closed. The panel animation is
    /// then frozen at speed 0.
    /// </summary>
    public void StopAnimating(Collider col)
    {
        if (col.attachedRigidbody == null || 
            cargoContainer.cargo == null || !cargoContainer.cargo.ContainsKey(col.attachedRigidbody))
        {
            if (!cargoContainer.isOpen)
            {
                panelsAnimator.speed = 0;
            MgEvents<MgEventVoid>.instance["MoveVehicleOutOfTheWay"].Run();
            // A string-based StopCoroutine only stops coroutines that this behaviour started by
            // the same name.
            StopCoroutine("ConnectJoints");
            }
        }
    }


    void OnCollisionEnter(Collision col) {
            // Passes on only hits from a foreign rigidbody whose first contact is on a collider
            // that is not one of the container's cargo colliders.
            if (col.collider != null && col.collider.attachedRigidbody != null &&
                 (cargoContainer.cargo != null && !cargoContainer.cargo.ContainsKey(col.collider.attachedRigidbody)) &&
                 !cargoContainer.cargoColliders.Contains(col.contacts[0].thisCollider)
                 && cargoContainer.cargo != null) {
                    StopAnimating(col.collider);
            }
    }

    public override void LoadVariables(Dictionary<string, string> variables) {

        // The container restores its own state first, so the animator bool below reflects the
        // loaded value.
        cargoContainer.LoadVariables(variables);
        panelsAnimator.SetBool("IsOpen", cargoContainer.isOpen);
    }

    public override Dictionary<string, string> SaveVariables() {
        // Saves only the open flag as its string form ("True" or "False").
        return new Dictionary<string, string>()
        {
            {"CargoStatus", cargoContainer.isOpen.ToString()}
        };
    }
    public override void MoveToPosition(Vector3 pos, Quaternion rotation) {
        
        // The transporting flag stays set during the base move and the repack. Because any repack
        // exception is swallowed, the flag is always cleared afterwards.
        cargoContainer.transporting = true;
        base.MoveToPosition(pos, rotation);
        try {
            cargoContainer.PackCargo(true);
        } catch (System.Exception) {

        }
        cargoContainer.transporting = false;
    }
    protected override void OnPauseRigidbodies() {
        base.OnPauseRigidbodies();
        if (cargoContainer != null && cargoContainer.cargo != null) {
            // Destroyed cargo entries are skipped. Making the cargo kinematic keeps it from
            // sliding while the vehicle is paused.
            foreach (Rigidbody rb in cargoContainer.cargo.Keys) {
                if (rb != null) {
                    rb.isKinematic = true;
                }
            }
        }
    }
    protected override void OnUnpauseRigidbodies() {
        base.OnUnpauseRigidbodies();
        if (cargoContainer != null && cargoContainer.cargo != null) {
            // Every remaining cargo rigidbody becomes non-kinematic again, whatever its state was
            // before the pause.
            foreach (Rigidbody rb in cargoContainer.cargo.Keys) {
                if (rb != null) {
                    rb.isKinematic = false;
                }
            }
        }
    }
}
