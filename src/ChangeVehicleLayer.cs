/*
 * Swaps the layer of colliders entering this object's trigger from each pair's first layer to its
 * second, and swaps them back on exit. Switched colliders are kept in a set so that
 * RevertAllChanges can restore them later. The same events add the Ground layer to the ignore mask
 * of projectors on tagged products, and on vehicle projectors whose layer was switched, then clear
 * it again on exit. Start runs the enter logic for colliders already overlapping the child box
 * colliders. Once RevertAllChanges runs, nothing in this class turns layer switching back on.
 */
using UnityEngine;
using System.Collections.Generic;


public class ChangeVehicleLayer : MonoBehaviour
{
    /// <summary>
    /// Pairs are configured by name in the inspector. Awake resolves the numbers once, and
    /// LayerMask.NameToLayer gives -1 for a name that doesn't exist.
    /// </summary>
    [System.Serializable]
    public struct MatchingLayers
    {
        public string layer1Name;
        internal int layer1Number;
        public string layer2Name;
        internal int layer2Number;
    }
    public MatchingLayers[] layers;

    /// <summary>
    /// Holds each collider moved to a second layer; being a HashSet, a collider re-entering the
    /// trigger isn't added twice.
    /// </summary>
    public HashSet<Collider> tracker;
    /// <summary>
    /// While false, enter and exit leave layers and the tracker alone but still adjust projector
    /// ignore masks.
    /// </summary>
    bool changeColliders = true;

    int groundMask;
    void Awake()
    {
        for (int i = 0; i < layers.Length; i++)
        {
            layers[i].layer1Number = LayerMask.NameToLayer(layers[i].layer1Name);
            layers[i].layer2Number = LayerMask.NameToLayer(layers[i].layer2Name);
        }

        tracker = new HashSet<Collider>();

        // Single-bit mask for the Ground layer, ORed into or masked out of projector ignoreLayers.
        groundMask = 1 << LayerMask.NameToLayer("Ground");
    }

    void Start()
    {
        CheckForCollisions();
    }

    void OnTriggerEnter(Collider col)
    {
        if (col == null) return;

        // DiggingGround colliders return before any layer or projector change.
        if (col.CompareTag("DiggingGround")) return;

        bool hasLayerMatch = false;
        if (changeColliders)
        {
            // The loop doesn't stop at the first match, so a later pair whose first layer equals
            // the layer just assigned moves the collider again: pairs A→B and B→C send an A
            // collider to C.
            for (int i = 0; i < layers.Length; i++)
            {
                if (col.gameObject.layer == layers[i].layer1Number)
                {
                    col.gameObject.layer = layers[i].layer2Number;

                    // Recreates the set if it is null so the Add below has a target.
                    if (tracker == null)
                    {
                        tracker = new HashSet<Collider>();
                    }

                    tracker.Add(col); 

                    hasLayerMatch = true;
                }
            }
        }

        // The product branch runs whether or not switching is enabled or a layer matched.
        if (col.CompareTag("Product"))
        {
            DragableObject drag = col.GetComponentInParent<DragableObject>();
            if (drag != null && drag.projector != null)
            {
                drag.projector.ignoreLayers |= groundMask;
            }
        }

        if(hasLayerMatch)
        {
            Vehicle v = col.GetComponentInParent<Vehicle>();
            // All three are needed: a layer switch in this call, a Vehicle among the parents, and
            // the Projector tag on the collider itself.
            if (v != null && col.CompareTag("Projector"))
            {
                Projector p = col.GetComponent<Projector>();
                if (p != null)
                {
                    p.ignoreLayers |= groundMask;
                }
            }
        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (col == null || col.gameObject == null)
        {
            return;
        }
        if (col.CompareTag("DiggingGround")) return;

        bool hasLayerMatch = false;
        if (changeColliders)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                // Unlike enter, this stops at the first pair whose second layer matches, so one
                // exit undoes one step.
                if (col.gameObject.layer == layers[i].layer2Number)
                {
                    col.gameObject.layer = layers[i].layer1Number;
                    hasLayerMatch = true;
                    break;
                }
            }

            // Removal happens even when no layer matched, so any exit drops the collider from the
            // tracker while switching is enabled.
            if (tracker != null)
            {
                tracker.Remove(col);
            }
        }

        if (col.CompareTag("Product"))
        {
            DragableObject drag = col.GetComponentInParent<DragableObject>();
            if (drag != null && drag.projector != null)
            {
                drag.projector.ignoreLayers &= ~groundMask;
            }
        }

        if(hasLayerMatch)
        {
            Vehicle v = col.GetComponentInParent<Vehicle>();
            if (v != null && col.CompareTag("Projector"))
            {
                Projector p = col.GetComponent<Projector>();
                if (p != null)
                {
                    p.ignoreLayers &= ~groundMask;
                }
            }
        }
    }

    /// <summary>
    /// Turns switching off, then moves each tracked collider back using the first pair whose second
    /// layer it is on, and empties the set; projector ignore masks are not restored here.
    /// </summary>
    public void RevertAllChanges()
    {
        changeColliders = false;

        foreach (Collider c in tracker)
        {
            if (c != null)
            {
                for (int i = 0; i < layers.Length; i++)
                {
                    if (c != null && c.gameObject != null && c.gameObject.layer == layers[i].layer2Number)
                    {
                        c.gameObject.layer = layers[i].layer1Number;
                        break;
                    }
                }
            }
        }
        tracker.Clear();
    }

    /// <summary>
    /// Restores every collider under the vehicle, inactive ones included, by the same first-match
    /// rule, without reading or clearing the tracker and without turning switching off.
    /// </summary>
    public void RevertAllChanges(Vehicle v)
    {
        if (v != null)
        {
            List<Collider> colls = new List<Collider>(v.GetComponentsInChildren<Collider>(true));

            foreach (Collider c in colls)
            {
                for (int i = 0; i < layers.Length; i++)
                {
                    if (c != null && c.gameObject != null && c.gameObject.layer == layers[i].layer2Number)
                    {
                        c.gameObject.layer = layers[i].layer1Number;
                        break;
                    }
                }
            }
        }
    }

    public void CheckForCollisions()
    {
        // Each child box collider is tested with GameController's OverlapBox at its transform
        // position, and every hit goes through OnTriggerEnter, giving already-overlapping
        // colliders the same layer and projector treatment.
        BoxCollider[] cols = GetComponentsInChildren<BoxCollider>();

        int vehiclesMask = GameController.getInstance().vehiclesMask.value;
        for (int i = 0; i < cols.Length; i++)
        {
            Transform t = cols[i].transform;
            Bounds b = cols[i].bounds;

            Collider[] hitColliders = GameController.getInstance().OverlapBox(t.position, cols[i]);

            for (int j = 0; j < hitColliders.Length; j++)
            {
                OnTriggerEnter(hitColliders[j]);
            }
        }
    }
}
