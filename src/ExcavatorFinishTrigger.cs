/*
 * Watches which digging-ground mesh colliders overlap this trigger during each physics step. Once
 * the scoop is on the ignore-ground layer and no ground overlaps, it lets the scoop restore its
 * layers.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExcavatorFinishTrigger : MonoBehaviour
{
    public ExcavatorScoop bucket;
    public List<MeshCollider> groundColliders;

    public MeshCollider selfTrigger;

    bool ableToFinish = true;
    public bool canFinish = true;
    bool isRunning;

    // Use this for initialization
    void Awake()
    {
        groundColliders = new List<MeshCollider>();
        selfTrigger = GetComponent<MeshCollider>();
    }

    void OnTriggerStay(Collider col)
    {
        if (col.CompareTag("DiggingGround") && col is MeshCollider && !groundColliders.Contains(col as MeshCollider))
            groundColliders.Add(col as MeshCollider);
    }

    void FixedUpdate()
    {
        // The list is filled by the previous step's OnTriggerStay calls, so an empty list means
        // the scoop cleared the ground during that step.
        if (groundColliders.Count == 0 && bucket.gameObject.layer == bucket.ignoreGroundLayer)
        {
            canFinish = true;
            bucket.ChangeLayers();
        }
        groundColliders.Clear();
    }

    public void Finish()
    {
    }
}
