/*
 * Tracks the solid colliders touching this object through either trigger or collision events,
 * skipping trigger colliders and any in ignoreColliders. counter reports how many entries are held
 * and copies that into test. Entries are kept in a list, so a collider that enters twice is listed
 * twice and each exit removes one entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollisionTracker : MonoBehaviour
{
    [HideInInspector]
    public int counter{
        get {
            test = colliders.Count;
            return colliders.Count; 
        }
    }

    List<Collider> colliders;
    public LayerMask mask;
    public List<Collider> ignoreColliders;

    HashSet<int> layers;

    public int test;

    /// <summary>
    /// Ensures ignoreColliders is non-null before any contact event reads it.
    /// </summary>
    private void Awake()
    {
        colliders = new List<Collider>();
        if (ignoreColliders == null)
            ignoreColliders = new List<Collider>();
    }

    private void OnTriggerEnter(Collider col)
    {
        if (!ignoreColliders.Contains(col))
        {
            if (!col.isTrigger)
            {
                colliders.Add(col);
            }
        }
    }

    private void OnTriggerExit(Collider col)
    {
        colliders.Remove(col);
    }

    private void OnCollisionEnter(Collision col)
    {
        if (!ignoreColliders.Contains(col.collider))
        {
            if (!col.collider.isTrigger)
            {
                colliders.Add(col.collider);
            }
        }
    }

    private void OnCollisionExit(Collision col)
    {
        colliders.Remove(col.collider);
    }
}
