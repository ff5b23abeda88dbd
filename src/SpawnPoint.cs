/*
 * Marks a spawn spot as blocked while any non-trigger collider overlaps its trigger. It tracks
 * those colliders in a list and, once the last one leaves, becomes active again and calls the
 * overridable EmptyTrigger. In the editor it draws a translucent cube, white when free and black
 * when blocked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SpawnPoint : MonoBehaviour
{
    protected List<Collider> colls;
    public bool isActive = true;
    void OnDrawGizmos()
    {
        Color col = Color.white;
        if (!isActive)
            col = Color.black;

        col.a = 0.25f;
        Gizmos.color = col;



        Gizmos.DrawCube(transform.position + Vector3.up * 1f, Vector3.one * 2);
    }

    void Start()
    {
        colls = new List<Collider>();
    }

    void OnTriggerEnter(Collider col)
    {
        if (!col.isTrigger)
        {
            isActive = false;
            if (!colls.Contains(col))
            {
                // Each collider is stored once, so a collider that enters twice still needs only
                // one exit to be removed.
                colls.Add(col);
            }
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (!col.isTrigger)
        {
            colls.Remove(col);
            // The spot frees up only when the list is empty, which lets several overlapping bodies
            // hold it blocked together.
            if (colls.Count <= 0)
            {
                isActive = true;
                EmptyTrigger();
            }
        }
    }

    /// <summary>
    /// Does nothing here. Subclasses override it to react when the spot becomes free.
    /// </summary>
    protected virtual void EmptyTrigger()
    {
    }
}
