/*
 * Carries cargo on a trailer with a ramp. Rigidbodies on the products layers that enter the cargo
 * trigger are recorded. While the ramp is closed, each one is fastened to the trailer with a
 * FixedJoint taken from a pool on jointsContainer. Idle joints point at the trailer's own
 * rigidbody. Ropes are drawn from each line renderer to the nearest of the cargo's four highest
 * bounding-box corners. Opening the ramp releases every joint and rope. Cargo can also be rebuilt
 * from a physics overlap on load and carried along when the trailer is repositioned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlatbedTrailer : MonoBehaviour
{

    public Animator panelsAnimator;
    public GameObject[] platforms;
    bool isOpen;

    public List<Collider> cargoColliders;


    MgEventStringFloat steeringInstance;

    /// <summary>
    /// Rigidbodies currently inside the cargo trigger, whether fastened or not.
    /// </summary>
    HashSet<Rigidbody> cargo;
    Rigidbody rig;
    Rigidbody last;
    /// <summary>
    /// Every pooled joint is either in availableJoints or in usedJoints, never both.
    /// </summary>
    Queue<FixedJoint> availableJoints; HashSet<FixedJoint> usedJoints; FixedJoint tmpJoint;
    public int numberOfJoints = 6;

    public Collider cargoTrigger;

    protected void StartVehicle()
    {
    }

    void Awake()
    {
        cargo = new HashSet<Rigidbody>();
        rig = GetComponent<Rigidbody>();
        usedJoints = new HashSet<FixedJoint>();
        availableJoints = new Queue<FixedJoint>();
        // The queues must exist before the pool is filled.
        RaiseJointsLimit(numberOfJoints);
        if (highestPoints == null)
            highestPoints = new HashSet<int>();
        if (pointInstructions == null)
            pointInstructions = new List<HashSet<KeyValuePair<Transform, Vector3>>>();
        // One set of rope anchors per line renderer, matched by index.
        for (int i = 0; i < lineRenderers.Length; i++)
            pointInstructions.Add(new HashSet<KeyValuePair<Transform, Vector3>>());
    }

    public GameObject jointsContainer;
    public LineRenderer[] lineRenderers;
    public int[] lineRendererVerts;


    protected void ReceiveInput(string name, float value)
    {
        // Only a positive value toggles the ramp. Both coroutines are stopped first so a pending
        // fastening cannot finish after the state changes.
        if (name == "TrailerRampOpenCloses" && value > 0)
        {
            StopCoroutine("AddToClosedCargo");
            StopCoroutine("ConnectJoints");
            isOpen = !isOpen;
            if (!isOpen)
                StartCoroutine("ConnectJoints");
            else
                DisconectAllJoints();
        }
    }

    IEnumerator ConnectJoints()
    {
        // The one-second delay gives the cargo time to settle before it is fastened.
        yield return new WaitForSeconds(1f);
        // Grows the pool so every cargo item can get a joint. For example, with 8 items and 6 free
        // joints, RaiseJointsLimit(8) adds 2.
        if (cargo.Count > availableJoints.Count)
            RaiseJointsLimit(cargo.Count);
        foreach (var item in cargo)
            if (item != null && !IsFastened(item))
            {
                tmpJoint = availableJoints.Dequeue();
                tmpJoint.connectedBody = item;
                item.interpolation = RigidbodyInterpolation.Interpolate;
                usedJoints.Add(tmpJoint);
                var dp = item.GetComponent<DragableObject>();

                ConnectRope(item);
            }
    }

    void ConenctJoint(Rigidbody r)
    {
        // An empty pool grows to numberOfJoints+1 free joints. With numberOfJoints 6 this adds 7
        // new joints and sets the count to 7.
        if (availableJoints.Count == 0)
            RaiseJointsLimit(numberOfJoints + 1);
        // Skips bodies that left the trigger while settling and bodies already fastened.
        if (!cargo.Contains(r) || IsFastened(r))
            return;
        {
            var dp = r.GetComponent<DragableObject>();
            tmpJoint = availableJoints.Dequeue();
            tmpJoint.connectedBody = r;
            r.interpolation = RigidbodyInterpolation.Interpolate;
            usedJoints.Add(tmpJoint);
            ConnectRope(r);
        }
    }

    bool IsFastened(Rigidbody r)
    {
        foreach (var j in usedJoints)
            if (j.connectedBody == r)
                return true;
        return false;
    }

    public void DisconectJoint(Rigidbody r)
    {
        foreach (var item in usedJoints)
            if (r == item.connectedBody)
            {
                // A released joint goes back to pointing at the trailer's own body before it
                // rejoins the pool.
                item.connectedBody = rig;
                availableJoints.Enqueue(item);
                r.interpolation = RigidbodyInterpolation.None;

                var dp = r.GetComponent<DragableObject>();
                usedJoints.Remove(item);

                // Leaving the loop here is required, because removing from usedJoints and then
                // continuing the foreach would throw. This also means at most one joint is
                // released per body.
                break;
            }
    }


    public void DisconectAllJoints()
    {
        foreach (var item in usedJoints)
        {
            if (item.connectedBody != null)
            {
                item.connectedBody.interpolation = RigidbodyInterpolation.None;

                var dp = item.connectedBody.GetComponent<DragableObject>();
            }

            // Joints whose cargo was destroyed are also returned to the pool.
            item.connectedBody = rig;
            availableJoints.Enqueue(item);
        }

        usedJoints.Clear();
        ClearRopes();
    }

    void ClearRopes()
    {
        for (int i = 0; i < pointInstructions.Count; i++)
            pointInstructions[i].Clear();
    }

    void RaiseJointsLimit(int newLimit)
    {
        numberOfJoints = newLimit;
        // Adds joints only for the gap between the free count and the new limit; joints in use are
        // not counted.
        for (int i = availableJoints.Count; i < numberOfJoints; i++)
        {
            tmpJoint = jointsContainer.AddComponent<FixedJoint>();
            tmpJoint.connectedBody = rig;
            availableJoints.Enqueue(tmpJoint);
        }
    }

    public void StopAnimating(Collider col)
    {
        // Reacts only to bodies that are not cargo, and only while the ramp is closed or closing.
        // It then freezes the panel animation, raises the MoveVehicleOutOfTheWay event and cancels
        // pending fastening.
        if (!(col.attachedRigidbody != null && cargo.Contains(col.attachedRigidbody)))
            if (!isOpen)
            {
                panelsAnimator.speed = 0;
                MgEvents<MgEventVoid>.instance["MoveVehicleOutOfTheWay"].Run();
                StopCoroutine("ConnectJoints");
            }
    }





    public void OnTriggerEnter(Collider col)
    {
        // Converts the layer to a single bit, for example layer 9 to 512, and accepts the collider
        // only if that bit is set in productsMask.
        int layerBit = 1 << col.gameObject.layer;
        if (col.attachedRigidbody != null && !col.isTrigger && (layerBit & productsMask.value) == layerBit)
        {
            if (!cargo.Contains(col.attachedRigidbody))
            {
                cargo.Add(col.attachedRigidbody);
                // Cargo that enters a closed trailer is fastened once it stops moving.
                if (!isOpen)
                    StartCoroutine("AddToClosedCargo", col.attachedRigidbody);
            }
            last = col.attachedRigidbody;
        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (col.attachedRigidbody != null && !col.isTrigger)
        {
            cargo.Remove(col.attachedRigidbody);
            if (last == col.attachedRigidbody)
                last = null;
        }
    }

    void OnCollisionEnter(Collision col)
    {
        // Only contacts on the listed cargo colliders of this trailer can stop the ramp.
        if (cargoColliders.Contains(col.contacts[0].thisCollider))
            StopAnimating(col.collider);
    }

    IEnumerator AddToClosedCargo(Rigidbody r)
    {
        // Waits until speed² is at most 0.09, which is a speed of 0.3 units per second or less.
        // Each frame it checks whether the body has been destroyed.
        while (Mathf.Abs(r.velocity.sqrMagnitude) > 0.09f)
        {
            yield return new WaitForEndOfFrame();
            if (r == null)
                yield break;
        }
        ConenctJoint(r);
    }

    HashSet<int> highestPoints;
    List<HashSet<KeyValuePair<Transform, Vector3>>> pointInstructions;


    void ConnectRope(Rigidbody r)
    {
        // Looks for the mesh in children first, then in parents.
        var mf = r.gameObject.GetComponentInChildren<MeshFilter>();
        if (mf == null)
            mf = r.gameObject.GetComponentInParent<MeshFilter>();

        var worldBounds = mf.mesh.bounds;

        var boundsPoints = new Vector3[8];
        // The eight entries are the eight corners of the mesh's local bounds, converted to world
        // space.
        boundsPoints[0] = mf.transform.TransformPoint(worldBounds.max);
        boundsPoints[1] = mf.transform.TransformPoint(worldBounds.min);
        boundsPoints[2] = mf.transform.TransformPoint(new Vector3(-worldBounds.extents.x, worldBounds.extents.y, worldBounds.extents.z) + worldBounds.center);
        boundsPoints[3] = mf.transform.TransformPoint(new Vector3(worldBounds.extents.x, -worldBounds.extents.y, worldBounds.extents.z) + worldBounds.center);
        boundsPoints[4] = mf.transform.TransformPoint(new Vector3(worldBounds.extents.x, worldBounds.extents.y, -worldBounds.extents.z) + worldBounds.center);
        boundsPoints[5] = mf.transform.TransformPoint(new Vector3(-worldBounds.extents.x, worldBounds.extents.y, -worldBounds.extents.z) + worldBounds.center);
        boundsPoints[6] = mf.transform.TransformPoint(new Vector3(worldBounds.extents.x, -worldBounds.extents.y, -worldBounds.extents.z) + worldBounds.center);
        boundsPoints[7] = mf.transform.TransformPoint(new Vector3(-worldBounds.extents.x, -worldBounds.extents.y, worldBounds.extents.z) + worldBounds.center);

        highestPoints.Clear();

        float highestPointDistance = float.MinValue;
        int candidateForDestPoint = 0;

        // Picks the four corners with the highest world y. Each pass takes the highest corner not
        // chosen yet.
        for (int j = 0; j < 4; j++)
        {
            highestPointDistance = float.MinValue;
            candidateForDestPoint = 0;

            for (int k = 0; k < boundsPoints.Length; k++)
            {
                if (boundsPoints[k].y > highestPointDistance && !highestPoints.Contains(k))
                {
                    highestPointDistance = boundsPoints[k].y;
                    candidateForDestPoint = k;
                }
            }
            highestPoints.Add(candidateForDestPoint);
        }

        highestPointDistance = float.MaxValue;
        float temp;
        Vector3 te = Vector3.zero;
        // Each line renderer is tied to whichever of those four corners lies nearest to it.
        for (int i = 0; i < lineRenderers.Length; i++)
        {
            highestPointDistance = float.MaxValue;

            foreach (var item in highestPoints)
            {
                temp = Vector3.Distance(lineRenderers[i].transform.position, boundsPoints[item]);
                if (temp < highestPointDistance)
                {
                    highestPointDistance = temp;
                    candidateForDestPoint = item;
                }
            }
            // The corner is stored in the mesh's local space, so the rope end follows the cargo as
            // it moves.
            pointInstructions[i].Add(new KeyValuePair<Transform, Vector3>(mf.transform, mf.transform.InverseTransformPoint(boundsPoints[candidateForDestPoint])));
        }

    }

    Vector3 bindingPoint = Vector3.zero;

    void Update()
    {
        // Ropes are redrawn every tenth frame, and only while there is cargo.
        if (Time.frameCount % 10 == 0)
            if (cargo.Count > 0)
            {
                needCleaning = false;

                for (int j = 0; j < lineRenderers.Length; j++)
                {
                    ind = 0;
                    // Each anchor uses four vertices, going anchor, renderer, anchor, renderer.
                    // One strip can then reach several anchors by returning to the renderer; 3
                    // anchors give 12 vertices.
                    lineRenderers[j].SetVertexCount(pointInstructions[j].Count * 4);
                    foreach (var item in pointInstructions[j])
                    {
                        if (item.Key != null)
                        {

                            bindingPoint = item.Key.TransformPoint(item.Value);
                            lineRenderers[j].SetPosition(ind++, bindingPoint);
                            lineRenderers[j].SetPosition(ind++, lineRenderers[j].transform.position);
                            lineRenderers[j].SetPosition(ind++, bindingPoint);
                            lineRenderers[j].SetPosition(ind++, lineRenderers[j].transform.position);
                        }
                        else
                            needCleaning = true;
                    }
                }

                // Anchors whose transform was destroyed are removed after the loop, because a set
                // cannot be changed while it is being enumerated.
                if (needCleaning)
                    for (int i = 0; i < pointInstructions.Count; i++)
                        pointInstructions[i].RemoveWhere(n => n.Key == null);
                needCleaning = false;
            }
    }

    HashSet<int>.Enumerator enumerator;

    HashSet<KeyValuePair<Transform, Vector3>>.Enumerator enumerator2;
    int ind;
    bool needCleaning;
    public LayerMask productsMask;

    public void LoadVariables(Dictionary<string, string> variables)
    {
        // The box takes the cargo trigger's position, rotation and bounds extents, and ignores
        // triggers.
        var objects = Physics.OverlapBox(cargoTrigger.transform.position, cargoTrigger.bounds.extents, cargoTrigger.transform.rotation, (int)productsMask, QueryTriggerInteraction.Ignore);
        DisconectAllJoints();
        cargo.Clear();
        for (int i = 0; i < pointInstructions.Count; i++)
            pointInstructions[i].Clear();
        // Each found collider is replayed through OnTriggerEnter. With the ramp closed, each one
        // is fastened again once it has settled.
        for (int i = 0; i < objects.Length; i++)
            OnTriggerEnter(objects[i]);

    }

    public Dictionary<string, string> SaveVariables()
    {
        // Only the cargo count is written.
        return new Dictionary<string, string>()
        {
            {"cargoCount", cargo.Count.ToString() }
        };
    }



    public void MoveToPosition(Transform t)
    {
        var positions = new Dictionary<Rigidbody, Vector3>();
        foreach (var item in cargo)
            if (item != null)
                positions.Add(item, item.transform.position - transform.position);

        // The rotation that turns the trailer's current orientation into the target's. With the
        // trailer at yaw 0 and the target at yaw 90, an offset of (0,0,2) is placed at target +
        // (2,0,0).
        var rot = t.rotation * Quaternion.Inverse(transform.rotation);

        foreach (var item in cargo)
            if (item != null)
            {
                // Only the cargo is moved here; the trailer itself is not repositioned by this
                // method.
                item.transform.position = t.position + rot * positions[item];
                item.transform.rotation = rot * item.transform.rotation;
            }

        // Destroyed bodies are dropped from the set after the move.
        cargo.RemoveWhere(n => n == null);
    }
}
