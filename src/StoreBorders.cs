/*
 * Watches a store's trigger area for draggable objects on vehicle layers. While any such collider
 * is inside, the rental vehicle is marked available, and products get isInStoreBorders set by
 * counting how many of their colliders overlap. Entrance colliders stay disabled until the player
 * drives the rental vehicle, which both Update and the ChangedVehicle event check. Update also
 * drops colliders destroyed or deactivated while inside.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreBorders : MonoBehaviour
{
    /// <summary>
    /// Set when one of the rental vehicle's own colliders enters, and cleared when a non-draggable
    /// rental vehicle collider exits while it is set.
    /// </summary>
    public bool notifcation = true;
    public Vehicle rentalVehicle;
    private bool containsPlayer;
    private Vehicle playersVehicle;
    private int counter;
    public Collider[] enteranceColliders;
    public Animator enteranceAnimator;
    bool closed;
    private HashSet<Collider> ignoreColliders;
    public HashSet<Collider> inside;
    /// <summary>
    /// Per product, the number of its colliders currently inside the trigger.
    /// </summary>
    public Dictionary<DragableProduct, int> spawnedProducts;

    private void Awake()
    {
        inside = new HashSet<Collider>();
        removeColliders = new List<Collider>();
        spawnedProducts = new Dictionary<DragableProduct, int>();
        // Entrances start open; null entries are skipped here.
        for (int i = 0; i < enteranceColliders.Length; i++)
        {
            if (enteranceColliders[i] != null)
            {
                enteranceColliders[i].enabled = false;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        if (ignoreColliders == null)
        {
            ignoreColliders = new HashSet<Collider>();
        }

        // The rental vehicle's own colliders are kept out of the inside set, so the vehicle never
        // marks itself available.
        ignoreColliders.UnionWith(rentalVehicle.GetComponentsInChildren<Collider>());
        GameController.getInstance().rentalVehicles.Add(rentalVehicle);
    }



    void OnTriggerEnter(Collider col)
    {
        // Layer test: a collider on layer 9 gives 512 and passes only if that bit is set in
        // vehiclesMask.
        int hitLayer = 1 << col.gameObject.layer;
        if ((GameController.getInstance().vehiclesMask.value & hitLayer) == hitLayer)
        {
            if (!ignoreColliders.Contains(col))
            {

                DragableObject dr = col.GetComponentInParent<DragableObject>();

                if (dr != null)
                {
                    inside.Add(col);
                    rentalVehicle.isAvailable = true;
                    if (dr is DragableProduct)
                    {
                        DragableProduct dp = dr as DragableProduct;
                        // A product with two colliders counts 1 then 2 on entry; its flag is set
                        // on the first entry and cleared only when the count drops from 1 on exit.
                        if (spawnedProducts.ContainsKey(dp))
                        {
                            spawnedProducts[dp]++;
                        }
                        else
                        {
                            spawnedProducts.Add(dp, 1);
                            dp.isInStoreBorders = true;
                        }

                    }
                }
                
            }
            else
            {
                notifcation = true;
            }
        }
        
    }

    void OnTriggerExit(Collider col)
    {
        int hitLayer = 1 << col.gameObject.layer;
        if ((GameController.getInstance().vehiclesMask.value & hitLayer) == hitLayer)
        {
            DragableObject dr = col.GetComponentInParent<DragableObject>();
            if (dr != null)
            {
                if (dr is DragableProduct)
                {
                    DragableProduct dp = dr as DragableProduct;
                    if (spawnedProducts.ContainsKey(dp))
                    {
                        if (spawnedProducts[dp] <= 1)
                        {
                            spawnedProducts.Remove(dp);
                            dp.isInStoreBorders = false;
                        } else
                        {
                            spawnedProducts[dp]--;
                        }
                    }
                }

                inside.Remove(col);
                // Availability ends when the last tracked collider leaves.
                if (inside.Count <= 0)
                {
                    rentalVehicle.isAvailable = false;
                }
            }
            else if(col.GetComponentInParent<Vehicle>() == rentalVehicle && notifcation)
            {
                notifcation = false;
            }
        }
    }

    List<Collider> removeColliders;
    HashSet<Collider>.Enumerator enumerator;
    // Update is called once per frame
    void Update()
    {
        if (removeColliders.Count > 0)
        {
            removeColliders.Clear();
        }

        // closed limits this to the first frame the rental vehicle is current; VehicleChanged
        // reopens the entrances when the player switches away.
        if(GameController.getInstance().currentVehicle == rentalVehicle && !closed)
        {
            closed = true;
            for (int i = 0; i < enteranceColliders.Length; i++)
            {
                enteranceColliders[i].enabled = true;
            }
        }

        if(inside.Count > 0)
        {
            enumerator = inside.GetEnumerator();
            // Removals are gathered first and applied after the loop because changing a HashSet
            // while enumerating it invalidates the enumerator.
            while (enumerator.MoveNext())
            {
                // Unity objects destroyed while inside compare equal to null, so they are pruned
                // along with deactivated ones.
                if(enumerator.Current == null || !enumerator.Current.gameObject.activeInHierarchy)
                {
                    removeColliders.Add(enumerator.Current);
                }
            }

            for (int i = 0; i < removeColliders.Count; i++)
            {
                inside.Remove(removeColliders[i]);
            }

            if (inside.Count <= 0)
            {
                rentalVehicle.isAvailable = false;
            }
        }


    }

    MgEventVehicle eventInst;
    void OnEnable()
    {
        if (MgEventSystem.instance != null)
        {
            // Subscribes only if the event system exists; the stored instance is used again to
            // unsubscribe in OnDisable.
            eventInst = MgEvents<MgEventVehicle>.instance["ChangedVehicle"];

            if (eventInst != null)
            {
                eventInst += VehicleChanged;
            }
        }
    }

    void OnDisable()
    {
        if (eventInst != null)
        {
            eventInst -= VehicleChanged;
        }
    }


    /// <summary>
    /// Switching into the rental vehicle enables the entrance colliders; switching to any other
    /// vehicle disables them only if they were enabled.
    /// </summary>
    void VehicleChanged(Vehicle newVeh)
    {
        if (newVeh == rentalVehicle)
        {
            closed = true;
            for (int i = 0; i < enteranceColliders.Length; i++)
            {
                enteranceColliders[i].enabled = true;
            }
        }
        else if (closed)
        {
            closed = false;
            for (int i = 0; i < enteranceColliders.Length; i++)
            {
                enteranceColliders[i].enabled = false;
            }
        }
    }
}
