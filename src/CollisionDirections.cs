/*
 * Reports whether this trigger overlaps any non-trigger collider outside ignoreColliders:
 * FixedUpdate resets canMove to true, then OnTriggerStay clears it for each such overlap.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollisionDirections : MonoBehaviour {
    public bool canMove = true;

    public Collider[] ignoreColliders;
    private HashSet<Collider> ignoreCollidersSet;

    void Start() { ignoreCollidersSet = new HashSet<Collider>(ignoreColliders); }
    void OnTriggerStay(Collider col) { if(!ignoreCollidersSet.Contains(col) && !col.isTrigger) canMove = false; }
    void FixedUpdate() { canMove = true; }
}
