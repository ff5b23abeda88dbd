/*
 * Trailer vehicle that settles once it lands on a productMask layer. Half a second after such a
 * contact it locks its joint's vertical motion at groundValueForTrailer and, while GameController
 * reports isGameLoaded false, makes its body kinematic. It also keeps its rigidbody in the
 * inherited bodiesToStop list according to connection state and pauses its cargo bodies along with
 * its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trailer : Vehicle
{
    public LayerMask productMask;
    public bool isGrounded;
    public ConfigurableJoint joint;
    public float groundValueForTrailer;
    public Rigidbody rb;
    public CargoContainer cargoContainer;
    public TrailerConector connector;

    private void Awake()
    {
        isGrounded = false;
    }

    private void OnCollisionEnter(Collision col)
    {
        // Turns the collider's layer into a one-bit mask so it can be tested against productMask.
        int layer = 1 << col.collider.gameObject.layer;
        if (!isGrounded)
        {
            if ((layer & productMask.value) == layer)
            {
                // Each contact before the delayed call runs schedules another call, since
                // isGrounded only turns true inside it; the repeats apply the same values.
                Invoke("PreperToStart", 0.5f);
            }
        }
    }

    public void PreperToStart()
    {
        isGrounded = true;
        joint.connectedAnchor = new Vector3(joint.connectedAnchor.x, groundValueForTrailer, joint.connectedAnchor.z);
        joint.yMotion = ConfigurableJointMotion.Locked;
        if (!GameController.getInstance().isGameLoaded)
        {
            rb.isKinematic = true;
        }
    }

    override protected void StartVehicle()
    {
        MgEvents<MgEventString>.instance["VehicleUiCategory"].Run("null");
    }

    public void Raise(bool b)
    {
        if (bodiesToStop != null)
            if (!b)
                bodiesToStop.Remove(_rigidbody);
            else
                bodiesToStop.Add(_rigidbody);
    }

    protected override void OnPauseRigidbodies()
    {
        base.OnPauseRigidbodies();
        if (cargoContainer != null && cargoContainer.cargo != null)
        {
            // Cargo keys are rigidbodies; null entries are skipped, and unpausing sets each one
            // back to non-kinematic whatever it was before.
            foreach (var body in cargoContainer.cargo.Keys)
            {
                if (body != null)
                    body.isKinematic = true;
            }
        }
    }

    protected override void OnUnpauseRigidbodies()
    {
        base.OnUnpauseRigidbodies();
        if (cargoContainer != null && cargoContainer.cargo != null)
        {
            foreach (var body in cargoContainer.cargo.Keys)
            {
                if (body != null)
                    body.isKinematic = false;
            }
        }
    }

    public void ConnectionChange(bool newConnectionState)
    {
        // A connected trailer is simulated and listed once in bodiesToStop; a disconnected one is
        // kinematic and unlisted.
        _rigidbody.isKinematic = !newConnectionState;
        if (newConnectionState)
        {
            if (!bodiesToStop.Contains(_rigidbody))
                bodiesToStop.Add(_rigidbody);
        }
        else
        {
            bodiesToStop.Remove(_rigidbody);
        }
    }
}
