/*
 * Manages the spots where vehicles are placed and moved back to. Awake can drop each spot onto the
 * ground below it. DeliverVehicle picks the first free spot and teleports the vehicle either at
 * once or after a screen fade, locking the spot meanwhile so other calls skip it. ResetVehicles
 * moves each vehicle found at an unlocked spot back onto that spot, and each teleport briefly
 * holds a moving vehicle kinematic.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class VehicleSpawnpoints : MonoBehaviour {
    public Transform[] vehiclesSpawnPoints;
    /// <summary>
    /// Spots waiting on a fade. GetPosition and ResetVehicles skip them until TeleportVehicle
    /// removes them.
    /// </summary>
    public HashSet<Transform> lockedTransforms;
    public bool adjustPositions = true;
    // Use this for initialization
    void Awake()
    {
        lockedTransforms = new HashSet<Transform>();
        if (adjustPositions)
        {
            AdjustPositions();
        }
    }

    private void AdjustPositions()
    {
        RaycastHit hit;

        Vector3 pos = Vector3.zero;
        for (int i = 0; i < vehiclesSpawnPoints.Length; i++)
        {
            // Casts 10 units down, ignoring triggers and the layers in vehiclesMask. Spots with
            // nothing below them stay where they are.
            if (Physics.Raycast(vehiclesSpawnPoints[i].position, Vector3.down, out hit, 10, ~GameController.getInstance().vehiclesMask.value, QueryTriggerInteraction.Ignore))
            {
                pos = Vector3.zero;

                // For example, a spot with a local y scale of 2 ends up 1 + 0.3 = 1.3 units above
                // the hit.
                pos = hit.point + (vehiclesSpawnPoints[i].localScale.y / 2 + 0.3f) * Vector3.up;
                Debug.DrawLine(vehiclesSpawnPoints[i].position, pos, Color.red, 30);
                vehiclesSpawnPoints[i].position = pos;
            }
        }
    }


    public Transform DeliverVehicle(Vehicle veh, bool instant = false)
    {
        // When every spot is locked or blocked, this returns null and moves nothing.
        Transform target = GetPosition();

        if (target != null)
        {
            if (instant)
            {
                TeleportVehicle(veh, target);
            }
            else
            {
                StartCoroutine(DeliverVehicleCoroutine(veh, target));
            }
            
        }
        
        return target;
    }

    IEnumerator DeliverVehicleCoroutine(Vehicle veh, Transform t)
    {
        // The spot stays locked from the start of the fade until the teleport.
        lockedTransforms.Add(t);
        EventsManager.GetInstance().FadeOutInScreen(1f);
        yield return new WaitForSeconds(GameController.getInstance().environmentConfiguration.fadeInOutSpeed);
        TeleportVehicle(veh, t);
    }

    public void ResetVehicles()
    {
        RaycastHit hit;
        HashSet<Vehicle> vehicles = new HashSet<Vehicle>();
        Vehicle vehicle;
        for (int i = 0; i < vehiclesSpawnPoints.Length; i++)
        {
            // Casts a box of half the spot's scale 30 units upward from 1.5 units below the spot,
            // hitting only vehicle layers. Only the first hit is used.
            if (vehiclesSpawnPoints[i] != null && !lockedTransforms.Contains(vehiclesSpawnPoints[i]) && Physics.BoxCast(vehiclesSpawnPoints[i].position - Vector3.up * 1.5f, vehiclesSpawnPoints[i].localScale / 2, Vector3.up, out hit, vehiclesSpawnPoints[i].rotation, 30, (int)GameController.getInstance().vehiclesMask, QueryTriggerInteraction.Ignore))
            {
                if (hit.collider != null)
                {
                    vehicle = hit.collider.GetComponentInParent<Vehicle>();
                    // The set stops a vehicle found at two spots from being moved twice; it goes
                    // to the first of them.
                    if (vehicle != null && vehicles != null && !vehicles.Contains(vehicle))
                    {
                        vehicles.Add(vehicle);
                        vehicle.MoveToPosition(vehiclesSpawnPoints[i]);
                    }
                }
            }
            
        }
    }


    private void TeleportVehicle(Vehicle veh, Transform t)
    {
        if (veh != null && t != null)
        {
            veh.MoveToPosition(t);
            StartCoroutine("PauseVehicle", veh);
        }
        // Unlocks the spot even when the vehicle or the spot is null.
        lockedTransforms.Remove(t);
    }


    IEnumerator PauseVehicle(Vehicle veh)
    {
        // Stationary vehicles are left as they are. Other vehicles are held kinematic for 0.1 s,
        // so physics does not move them during that time.
        if (!veh.isStationary)
        {
            veh._rigidbody.isKinematic = true;
            yield return new WaitForSeconds(0.1f);
            veh._rigidbody.isKinematic = false;

            WheelCollider someWheel = veh.GetComponentInChildren<WheelCollider>();
            if(someWheel != null)
            {
                // The arguments are a speed threshold of 1000, one substep below it and one above
                // it.
                someWheel.ConfigureVehicleSubsteps(1000, 1, 1);
            }
        }
    }


    public Transform GetPosition()
    {
        for (int i = 0; i < vehiclesSpawnPoints.Length; i++)
        {
            if (!lockedTransforms.Contains(vehiclesSpawnPoints[i]))
            {
                BoxCollider spawnPointCollider = vehiclesSpawnPoints[i].GetComponentInChildren<BoxCollider>(true);
                
                // Spots are tried in array order, and the first unlocked one for which CheckBox
                // returns false is used.
                if (!GameController.getInstance().CheckBox(vehiclesSpawnPoints[i]))
                {
                    return vehiclesSpawnPoints[i];
                }
            }
        }
        return null;
    }
}
