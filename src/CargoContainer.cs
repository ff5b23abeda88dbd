/*
 * Tracks the physics bodies inside a trigger volume and, when the container is closed, ties each
 * one to this body with pooled FixedJoints so they ride along. Each tied body also gets rope lines
 * that are redrawn from the line renderers to its highest link points. A guillotine bin packer
 * fits the items' rectangular footprints into packingSpace, largest area first. It serves both as
 * a fill check (CargoPercentage and trigger entry) and as a way to lay items out. State shared
 * between these paths includes the cargo dictionary, the reused rigidbodies list, the joint pool
 * and the per-renderer rope instructions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CargoContainer : MonoBehaviour
{
    /// <summary>
    /// Carries the productName of the item that could not be placed, or an empty string when the
    /// item is not a DragableProduct.
    /// </summary>
    public class NoCargoSpaceException : System.Exception
    {
        private string mCargoName;

        public NoCargoSpaceException() : base()
        {
            mCargoName = string.Empty;
        }

        public NoCargoSpaceException(string cargoName) : base()
        {
            mCargoName = cargoName;
        }

        public string CargoName
        {
            get { return mCargoName; }
        }
    }

    /// <summary>
    /// One rectangle of a guillotine-split tree in packing-space units. Occupied nodes hold an item
    /// at their origin corner and own the two leftover rectangles as children. Free nodes are
    /// leaves.
    /// </summary>
    public class CargoPackerNode
    {
        public float width, height;
        public Vector2 origin;
        public bool isOccupied;

        /// <summary>
        /// Always both set or both null. AddObject creates them together when the node becomes
        /// occupied, so the recursion in GetFittingNode can use them without a null check.
        /// </summary>
        private CargoPackerNode left, right;

        public CargoPackerNode(float width, float height, Vector2 origin)
        {
            this.width = width;
            this.height = height;
            this.origin = origin;
            this.isOccupied = false;
        }

        /// <summary>
        /// First-fit, depth-first search that tries left before right. It returns the first free
        /// leaf that can hold the object in either orientation, with no best-fit scoring.
        /// </summary>
        private CargoPackerNode GetFittingNode(float objectWidth, float objectHeight)
        {
            if (!isOccupied)
            {
                // Accepts the object as-is or turned by 90 degrees. Equal sizes fit, so a 1x2 item
                // fits a 2x1 leaf through the second clause.
                if ((objectWidth <= width && objectHeight <= height) || (objectWidth <= height && objectHeight <= width))
                {
                    return this;
                }
                return null;
            }
            CargoPackerNode node = left.GetFittingNode(objectWidth, objectHeight);
            if (node != null)
                return node;
            return right.GetFittingNode(objectWidth, objectHeight);
        }

        /// <summary>
        /// Guillotine split: left is the strip above the item, as wide as the item's footprint.
        /// Right is the full-height remainder beside it. Example: a 4x3 node at (0,0) taking an
        /// unrotated 1x2 item gives left 1x1 at (0,2) and right 3x3 at (1,0).
        /// </summary>
        private void AddObject(float objectWidth, float objectHeight, bool rotated)
        {
            isOccupied = true;
            // When rotated, the footprint is objectHeight wide and objectWidth tall, so the two
            // sizes swap roles in both children.
            if (rotated)
            {
                left = new CargoPackerNode(objectHeight, height - objectWidth, origin + Vector2.up * objectWidth);
                right = new CargoPackerNode(width - objectHeight, height, origin + Vector2.right * objectHeight);
            }
            else
            {
                left = new CargoPackerNode(objectWidth, height - objectHeight, origin + Vector2.up * objectHeight);
                right = new CargoPackerNode(width - objectWidth, height, origin + Vector2.right * objectWidth);
            }
        }

        /// <summary>
        /// Packs one object into this tree, which is meant to be called on the root. It outputs the
        /// centre of the object's footprint relative to the packing origin and a facing direction.
        /// The chosen node is marked occupied, so repeated calls fill the tree in call order.
        /// </summary>
        public void GetPackedPositionAndDirection(DragableObject obj, out Vector3 pos, out Vector3 direction)
        {
            float objectWidth = obj.GetPackingSizeX(), objectHeight = obj.GetPackingSizeY();
            CargoPackerNode node = GetFittingNode(objectWidth, objectHeight);
            if (node != null)
            {
                // The unrotated orientation is preferred whenever it fits, giving a forward
                // facing. Otherwise the leaf was accepted only because the swapped sizes fit.
                if (objectWidth <= node.width && objectHeight <= node.height)
                {
                    pos = VectorUtils.to3D(node.origin + 0.5f * new Vector2(objectWidth, objectHeight), 0f);
                    direction = Vector3.forward;
                    node.AddObject(objectWidth, objectHeight, false);
                    return;
                }
                // Rotated placement: the centre uses the swapped footprint, and the facing is
                // turned to the right.
                pos = VectorUtils.to3D(node.origin + 0.5f * new Vector2(objectHeight, objectWidth), 0f);
                direction = Vector3.right;
                node.AddObject(objectWidth, objectHeight, true);
            }
            else
            {
                // No leaf fits in either orientation, so packing aborts through an exception that
                // callers catch and map to a notification or an over-full percentage.
                if (obj is DragableProduct)
                    throw new NoCargoSpaceException((obj as DragableProduct).product.productName);
                else
                    throw new NoCargoSpaceException(string.Empty);
            }
        }
    }

    /// <summary>
    /// Target size of the joint pool. RaiseJointsLimit overwrites it whenever the pool grows.
    /// </summary>
    public int numberOfJoints = 6;

    private Vector3 bindingPoint = Vector3.zero;

    public float force = 1;
    /// <summary>
    /// Compared against a squared distance in Update, so the real slack is its square root. For
    /// example, 0.5 gives about 0.707 units before an impulse is applied.
    /// </summary>
    public float maxDist = 0.5f;
    public float size = 0.7f;
    public Rigidbody _rigidbody;

    public LayerMask productsMask;

    public List<Collider> cargoColliders;
    /// <summary>
    /// Maps each body to how many of its non-trigger colliders are currently inside the trigger. A
    /// body with three colliders needs three exits before it is dropped.
    /// </summary>
    public Dictionary<Rigidbody, int> cargo;
    /// <summary>
    /// The body whose collider most recently entered. It is cleared when that body fully leaves.
    /// </summary>
    private Rigidbody last;

    /// <summary>
    /// Pool of idle joints, each connected back to _rigidbody. Joints move between this queue and
    /// usedJoints, and are never destroyed here.
    /// </summary>
    private Queue<FixedJoint> availableJoints;
    private HashSet<FixedJoint> usedJoints;
    private FixedJoint tmpJoint;

    private HashSet<int>.Enumerator enumerator;

    private List<Rigidbody> rigidbodies = new List<Rigidbody>();

    public Collider cargoTrigger;
    public GameObject jointsContainer;

    public ConnectingVehicle vehicle;

    public LineRenderer[] lineRenderers;
    public int[] lineRendererVerts;
    public bool isOpen;

    public Transform packingOrigin;

    public Vector2 packingSpace;

    /// <summary>
    /// Scratch set for ConnectRope holding the indices of the chosen topmost link points. It is
    /// cleared on every call.
    /// </summary>
    private HashSet<int> highestPoints;

    /// <summary>
    /// One set per line renderer, matched by index. Each entry pairs an item's transform with a
    /// link point in that item's local space, and Update turns each entry into rope vertices.
    /// </summary>
    private List<HashSet<KeyValuePair<Transform, Vector3>>> pointInstructions;
    private HashSet<KeyValuePair<Transform, Vector3>>.Enumerator enumerator2;
    private int ind = 0;
    private bool needCleaning = false;

    private bool isPaused = false;
    private HashSet<FixedJoint>.Enumerator jointsEnumerator;

    /// <summary>
    /// Vertical offset applied to a joint anchor in the container's local space when a body is
    /// tied.
    /// </summary>
    public float targetHeight = 0;


    /// <summary>
    /// Thrown by PrepareRigidbodyList when an item's footprint area is under 0.01. Callers catch it
    /// and either ignore it or report zero fill.
    /// </summary>
    private class BadCargoDataException : System.Exception
    {
        public BadCargoDataException() : base()
        {}
    }

    /// <summary>
    /// Builds the pool and the rope sets before any trigger callbacks. There must be one
    /// instruction set per renderer, because Update and ConnectRope index pointInstructions with
    /// renderer indices.
    /// </summary>
    void Awake()
    {
        if (_rigidbody == null) _rigidbody = GetComponentInParent<Rigidbody>();
        cargo = new Dictionary<Rigidbody, int>();
        usedJoints = new HashSet<FixedJoint>();
        availableJoints = new Queue<FixedJoint>();
        RaiseJointsLimit(numberOfJoints);

        if (highestPoints == null) highestPoints = new HashSet<int>();

        if (pointInstructions == null) pointInstructions = new List<HashSet<KeyValuePair<Transform, Vector3>>>();
        for (int i = 0; i < lineRenderers.Length; i++)
        {
            pointInstructions.Add(new HashSet<KeyValuePair<Transform, Vector3>>());
        }

    }

    /// <summary>
    /// Only colliders that are solid, have a body and belong to a DragableObject count as cargo.
    /// </summary>
    public void OnTriggerEnter(Collider col)
    {
        DragableObject dp;
        int layerMaskToCheck = (1 << col.gameObject.layer);
        dp = col.GetComponentInParent<DragableObject>();
        if (col.attachedRigidbody != null && !col.isTrigger && dp != null)
        {
            // On a body's first collider, it is registered with count 1. The packing check runs
            // only while the container is open. A full container raises a notification, but the
            // body stays in cargo.
            if(cargo != null && !cargo.ContainsKey(col.attachedRigidbody))
            {
                cargo.Add(col.attachedRigidbody, 1); 
                if (!isOpen) return;
                try
                {
                    PackCargo(false);
                }
                catch (BadCargoDataException e)
                {

                }
                catch (NoCargoSpaceException e)
                {
                    MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.NO_CARGO_SPACE, null, null);
                }
            }
            else
            {
                // Further colliders of a body that is already registered only raise its count.
                cargo[col.attachedRigidbody]++;
            }
            last = col.attachedRigidbody;
        }
    }

    public void OnTriggerExit(Collider col)
    {
        // Exits are ignored while transporting, so items shaken out of the volume in motion stay
        // counted.
        if (!transporting && col.attachedRigidbody != null && !col.isTrigger)
        {
            int cargonumber;
            if (cargo.TryGetValue(col.attachedRigidbody, out cargonumber))
            {
                if (cargonumber == 1)
                {
                    cargo.Remove(col.attachedRigidbody);
                    if (last == col.attachedRigidbody)
                    {
                        last = null;
                    }
                }
                else
                {
                    cargo[col.attachedRigidbody]--;
                }

                // Reports the new fill level with the root's Vehicle. Reading CargoPercentage
                // re-runs the packer and may also prune cargo.
                MgEvents<MgEventVehicleFloat>.instance["ChangedCargoQuantity"].Run(transform.root.GetComponent<Vehicle>(), CargoPercentage);
            }
        }
    }

    /// <summary>
    /// Ties one settled body to the container. The pool grows before the membership checks, so a
    /// call for a body not in cargo can still add joints.
    /// </summary>
    private void ConenctJoint(Rigidbody r)
    {
        r.velocity = Vector3.zero;

        // RaiseJointsLimit adds joints until the available count reaches the new limit. With an
        // empty queue and a limit of 6, it therefore adds 7 joints.
        if (availableJoints.Count == 0)
        {
            RaiseJointsLimit(numberOfJoints + 1);
        }

        if (cargo == null || !cargo.ContainsKey(r)) return;

        DragableObject dp = r.GetComponent<DragableObject>();
        
        if (dp == null) return;

        if (vehicle != null)
        {
            vehicle.SetUpConnection(dp);
        }
        
        tmpJoint = availableJoints.Dequeue();
        tmpJoint.connectedBody = r;

        // The anchor is the body's current position in container space, so the joint freezes the
        // item where it stopped rather than snapping it to a slot.
        Vector3 anchor = transform.InverseTransformPoint(r.transform.position);
        anchor.y += targetHeight;
        tmpJoint.anchor = anchor;

        r.interpolation = RigidbodyInterpolation.Interpolate;
        usedJoints.Add(tmpJoint);
        ConnectRope(r);
    }

    /// <summary>
    /// Both methods address the coroutine by its string name, which is what lets StopCoroutine find
    /// the instances that StartCoroutine started.
    /// </summary>
    public void StopWaitForStopAndAddToCargo()
    {
        StopCoroutine("WaitForStopAndAddToCargoCor");
    }

    public void WaitForStopAndAddToCargo(Rigidbody r)
    {
        StartCoroutine("WaitForStopAndAddToCargoCor", r);
    }

    private System.Collections.IEnumerator WaitForStopAndAddToCargoCor(Rigidbody r)
    {
        
            Vector3 velocityDif;
            float lastSquarredMagnitude = 0;
            // Waits frame by frame until the body is nearly still (squared speed at most 0.02) or
            // moves at about the container's squared speed (difference at most 0.03). A body
            // destroyed meanwhile ends the wait without connecting.
            do
            {
                yield return new WaitForEndOfFrame();
                if (r == null) yield break;
                velocityDif = r.velocity;
                lastSquarredMagnitude = velocityDif.sqrMagnitude;
            } while (lastSquarredMagnitude > 0.02f && Mathf.Abs(lastSquarredMagnitude - _rigidbody.velocity.sqrMagnitude) > 0.03f);
            ConenctJoint(r);
    }

    /// <summary>
    /// Picks up to four link points that are highest in world space. Each line renderer then ropes
    /// to the nearest of those points.
    /// </summary>
    private void ConnectRope(Rigidbody r)
    {
        DragableObject _dp = r.GetComponent<DragableObject>();
        if (_dp == null) return;
        Vector3[] linkPoints = _dp.lineConnectionPoints;

        highestPoints.Clear();

        float max = float.MinValue;
        int index = 0;
        // Four passes, each taking the highest index not yet chosen. If there are fewer than four
        // points, a pass finds none and re-adds index 0, which the set ignores.
        for (int j = 0; j < 4; j++)
        {
            max = float.MinValue;
            index = 0;
            for (int i = 0; i < linkPoints.Length; i++)
            {
                if (r.transform.TransformPoint(linkPoints[i]).y > max && !highestPoints.Contains(i))
                {
                    max = r.transform.TransformPoint(linkPoints[i]).y;
                    index = i;
                }
            }
            highestPoints.Add(index);
        }

        max = float.MaxValue;

        // The search is redone for each renderer, so different renderers can end on different
        // points or the same one.
        for (int j = 0; j < lineRenderers.Length; j++)
        {
            max = float.MaxValue;
            enumerator = highestPoints.GetEnumerator();
            while (enumerator.MoveNext())
            {
                float dist = Vector3.Distance(lineRenderers[j].transform.position, r.transform.TransformPoint(linkPoints[enumerator.Current]));
                if (dist < max)
                {
                    max = dist;
                    index = enumerator.Current;
                }
            }
            // Stored as a local point so the rope follows the item as it moves. A repeated
            // identical pair is absorbed by the set.
            pointInstructions[j].Add(new KeyValuePair<Transform, Vector3>(r.transform, linkPoints[index]));
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame while not paused. When paused, it runs only every tenth frame and only
        // if there is cargo.
        if (!isPaused || ((Time.frameCount % 10 == 0) && cargo.Count > 0))
        {
            needCleaning = false;
            Vector3 c;
            float d;
            for (int i = 0; i < lineRenderers.Length; i++)
            {
                ind = 0;
                // Each rope uses four vertices, going item, renderer, item, renderer, so every
                // segment is drawn twice over the same path.
                lineRenderers[i].SetVertexCount(pointInstructions[i].Count * 4);
                enumerator2 = pointInstructions[i].GetEnumerator();
                while (enumerator2.MoveNext())
                {
                    KeyValuePair<Transform, Vector3> e = enumerator2.Current;
                    if (e.Key == null) needCleaning = true;
                    else
                    {
                        bindingPoint = e.Key.TransformPoint(e.Value);
                        lineRenderers[i].SetPosition(ind++, bindingPoint);
                        lineRenderers[i].SetPosition(ind++, lineRenderers[i].transform.position);
                        lineRenderers[i].SetPosition(ind++, bindingPoint);
                        lineRenderers[i].SetPosition(ind++, lineRenderers[i].transform.position);
                    }
                }
            }

            // Entries whose item was destroyed are removed after the loop, because a HashSet
            // cannot be changed while it is being enumerated.
            if (needCleaning)
            {
                for (int i = 0; i < pointInstructions.Count; i++)
                {
                    pointInstructions[i].RemoveWhere(n => (n.Key == null));
                }
            }
            needCleaning = false;
            jointsEnumerator = usedJoints.GetEnumerator();
            while (jointsEnumerator.MoveNext())
            {

                if (jointsEnumerator.Current.connectedBody != null)
                {
                    // Points from the body to its anchor, with one extra unit downward. For
                    // example, a body sitting exactly on its anchor still yields c = (0,-1,0) and
                    // d = 1, which exceeds the default maxDist.
                    c = transform.TransformPoint(jointsEnumerator.Current.anchor) - jointsEnumerator.Current.connectedBody.transform.position + Vector3.down;
                    d = c.sqrMagnitude;
                    if (d > maxDist)
                    {
                        jointsEnumerator.Current.connectedBody.AddForce(c * force, ForceMode.Impulse);
                        Debug.DrawRay(jointsEnumerator.Current.connectedBody.transform.position, c);
                    }
                }
            }
        }
    }

    public void LoadVariables(Dictionary<string, string> variables)
    {
        string isOpenString;
        bool isOpen = false;
        if (variables != null && variables.TryGetValue("CargoStatus", out isOpenString))
        {
            // A key that is present but unparsable counts as open, while a missing key or null
            // variables leaves it closed.
            if (!bool.TryParse(isOpenString, out isOpen))
            {
                isOpen = true;
            }
        }
        // The order matters here. isOpen is cleared so that DisconectAllJoints always frees joints,
        // and it then sets it to true, which is what lets ConnectJointsCor below run its closing branch.
        this.isOpen = false;
        // Rebuilds cargo from a box overlap over the trigger's volume rather than from trigger
        // events, then replays each hit through OnTriggerEnter.
        Collider[] hits = Physics.OverlapBox(cargoTrigger.transform.position, cargoTrigger.bounds.extents,
                                        cargoTrigger.transform.rotation, productsMask, QueryTriggerInteraction.Ignore);
        DisconectAllJoints();
        cargo.Clear();
        for(int i = 0; i < pointInstructions.Count; i++)
        {
            pointInstructions[i].Clear();
        }

        for (int i = 0; i < hits.Length; i++)
        {
            OnTriggerEnter(hits[i]);
        }
        // A closed saved state ties the rebuilt cargo down again through the coroutine.
        if (!isOpen)
        {
            ConnectJoints();
        }
    }

    /// <summary>
    /// Restarting rather than stacking means only the newest request's one-second wait proceeds.
    /// </summary>
    public void ConnectJoints()
    {
        StopCoroutine("ConnectJointsCor");
        StartCoroutine("ConnectJointsCor");
    }

    System.Collections.IEnumerator ConnectJointsCor()
    {
        // Acts only on an open container. The state flips to closed at once, before the delay, so
        // a second call inside that second does nothing.
        if (isOpen)
        {
            isOpen = false;
            if (cargo != null)
            {
                yield return new WaitForSeconds(1f);
                // Grows the pool so that the available joints number at least the cargo count
                // before the loop starts dequeuing.
                if (availableJoints == null || cargo.Count > availableJoints.Count)
                {
                    RaiseJointsLimit(cargo != null ? cargo.Count : 3);
                }
                HashSet<Rigidbody> removeBodies = new HashSet<Rigidbody>();
                // Bodies that are open-eligible but kinematic, already held by a vehicle, or
                // without a DragableObject stay in cargo untied. So do bodies left over once the
                // pool runs dry.
                foreach (var r in cargo.Keys) 
                {
                    if (r != null && r != _rigidbody && r.gameObject.activeSelf)
                    {
                        DragableObject dp = r.GetComponent<DragableObject>();
                        if (dp != null && !r.isKinematic && dp.connectedVehicle == null && availableJoints.Count > 0)
                        {
                            tmpJoint = availableJoints.Dequeue();

                            if (tmpJoint != null)
                            {
                                dp.transform.SetParent(null);
                                tmpJoint.connectedBody = r;
                                Vector3 anchor = transform.InverseTransformPoint(r.position);
                                anchor.y -= targetHeight;
                                tmpJoint.anchor = anchor;
                                r.interpolation = RigidbodyInterpolation.Interpolate;
                                if (usedJoints == null)
                                {
                                    usedJoints = new HashSet<FixedJoint>();
                                }
                                usedJoints.Add(tmpJoint);

                                TutorialManager.GetInstance().TriggerTutorial(TutorialManager.Tutorials.TRANSPORT_CLOSE_CARGO_CONTAINER, false, false);

                                if (vehicle != null)
                                {
                                    vehicle.SetUpConnection(dp);
                                }
                                ConnectRope(r);
                                
                            }
                        }
                    }else
                    {
                        // Null, self or inactive bodies are only collected here and are removed
                        // after the loop, since the dictionary cannot change during foreach.
                        removeBodies.Add(r);
                    }
                }

                if(removeBodies != null)
                {
                    foreach(var body in removeBodies)
                    {
                        cargo.Remove(body);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Releases the first joint holding r and drops its ropes. The loop must break right after
    /// usedJoints.Remove, because continuing to enumerate a modified set throws.
    /// </summary>
    public void DisconectJoint(Rigidbody r)
    {
        foreach (FixedJoint item in usedJoints)
        {
            if (item != null && r == item.connectedBody)
            {
                // Idle joints are parked on the container's own body instead of being cleared.
                item.connectedBody = _rigidbody;
                if (availableJoints == null)
                {
                    availableJoints = new Queue<FixedJoint>();
                }
                availableJoints.Enqueue(item);
                r.interpolation = RigidbodyInterpolation.None;
                DragableObject dp = r.GetComponent<DragableObject>();
                if (vehicle != null)
                {
                    vehicle.ResolveDisconnection(dp);
                }
                usedJoints.Remove(item);
                for (int j = 0; j < pointInstructions.Count; j++)
                {
                    pointInstructions[j].RemoveWhere(n => n.Key == r.transform);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Acts only when closed, marking the container open before releasing. The pending close
    /// coroutine is stopped so it cannot re-tie items afterwards.
    /// </summary>
    public void DisconectAllJoints()
    {
        if (!isOpen)
        {
            isOpen = true;
            StopCoroutine("ConnectJointsCor");
            if (usedJoints != null)
            {
                foreach (var item in usedJoints)
                {
                    if (item == null) continue;
                    if (item.connectedBody != null)
                    {
                        item.connectedBody.interpolation = RigidbodyInterpolation.None;
                        DragableObject dp = item.connectedBody.GetComponent<DragableObject>();
                        if (vehicle != null)
                        {
                            vehicle.ResolveDisconnection(dp);
                        }
                    }
                    // Null joints were skipped above and are therefore not returned to the queue.
                    item.connectedBody = _rigidbody;
                    availableJoints.Enqueue(item);
                }
                usedJoints.Clear();
            }
            ClearRopes();
        }
    }

    private void ClearRopes()
    {
        for (int j = 0; j < pointInstructions.Count; j++)
        {
            if (pointInstructions[j] != null)
            {
                pointInstructions[j].Clear();
            }
        }
    }

    /// <summary>
    /// Adds FixedJoints to jointsContainer until the available count reaches newLimit, counting
    /// only idle joints and not those in use. A limit at or below the idle count adds nothing.
    /// </summary>
    private void RaiseJointsLimit(int newLimit)
    {
        numberOfJoints = newLimit;

        for (int i = availableJoints.Count; i < numberOfJoints; i++)
        {
            tmpJoint =  jointsContainer.AddComponent<FixedJoint>();
            tmpJoint.connectedBody = _rigidbody;
            availableJoints.Enqueue(tmpJoint);
        }
    }

    /// <summary>
    /// Fill ratio of packed footprint area to packingSpace area. For example, a 2x3 space holding a
    /// 1x1 item and a 1x2 item gives 3/6 = 0.5.
    /// </summary>
    public float CargoPercentage
    {
        get
        {
            try
            {
                // Pass false so the trial pack only validates the fit. It still prunes cargo of
                // missing or out-of-bounds bodies.
                PackCargo(false);
                float sum = 0;
                if (rigidbodies != null)
                {
                    for (int j = 0; j < rigidbodies.Count; j++)
                    {
                        if (rigidbodies[j] != null)
                        {
                            Rigidbody r = rigidbodies[j];
                            packedObj = r.GetComponent<DragableObject>();
                            if (packedObj)
                                sum += packedObj.GetPackingSizeX() * packedObj.GetPackingSizeY();
                        }
                    }
                }
                return sum / (packingSpace.x * packingSpace.y);
            }
            catch (BadCargoDataException e)
            {
                return 0;
            }
            catch (NoCargoSpaceException e)
            {
                // Any item that fails to fit reports just over full, letting callers tell overflow
                // apart from exactly 1.
                return 1.01f;
            }
            

        }
    }

    DragableObject packedObj;

    /// <summary>
    /// While set, PackCargo reuses the previous list and order, and OnTriggerExit ignores exits.
    /// </summary>
    public bool transporting = false;

    /// <summary>
    /// Refills rigidbodies from cargo, walking backwards so RemoveAt keeps later indices valid.
    /// Bodies that are destroyed, lack a DragableObject, or whose footprint lies wholly outside
    /// packingOrigin's local x/z rectangle are removed from both collections.
    /// </summary>
    private void PrepareRigidbodyList()
    {
        rigidbodies.Clear();
        rigidbodies.AddRange(cargo.Keys);
        for (int i = rigidbodies.Count - 1; i > -1; i--)
        {
            if (rigidbodies[i] == null || rigidbodies[i].GetComponent<DragableObject>() == null)
            {
                cargo.Remove(rigidbodies[i]);
                rigidbodies.RemoveAt(i);
            }
            else
            {
                DragableObject drO = rigidbodies[i].GetComponent<DragableObject>();
                Vector3 objPos = drO.transform.position;
                objPos = packingOrigin.InverseTransformPoint(objPos);
                // An item counts as outside only when its whole half-extent is past an edge. One
                // that straddles the border is kept.
                if (objPos.x + 0.5f * drO.GetPackingSizeX() < 0 || objPos.z + 0.5f * drO.GetPackingSizeY() < 0
                    || objPos.x - 0.5f * drO.GetPackingSizeX() > packingSpace.x || objPos.z - 0.5f * drO.GetPackingSizeY() > packingSpace.y)
                {
                    cargo.Remove(rigidbodies[i]);
                    rigidbodies.RemoveAt(i);
                }

                // Checked even for an item just removed as out of bounds, so a tiny stray item
                // still aborts the whole preparation.
                if (drO.GetPackingSizeX() * drO.GetPackingSizeY() < 0.01f) throw new BadCargoDataException();

            }
        }
    }

    /// <summary>
    /// Repacks from an empty tree on every call. With adjustTransforms true, items are moved and
    /// rotated to their slots, and otherwise the call only tests the fit. A NoCargoSpaceException
    /// from any item stops the loop, leaving earlier items already moved.
    /// </summary>
    public void PackCargo(bool adjustTransforms = true)
    {
        if (!transporting)
        {
            PrepareRigidbodyList();
            // Descending by footprint area, so the largest items claim space first. For example,
            // areas 2, 0.5 and 1 are packed in the order 2, 1, 0.5.
            rigidbodies.Sort((rb1, rb2) =>
            {
                DragableObject _o1 = rb1.GetComponent<DragableObject>();
                DragableObject _o2 = rb2.GetComponent<DragableObject>();
                return ((_o2.GetPackingSizeX() * _o2.GetPackingSizeY()).CompareTo(_o1.GetPackingSizeX() * _o1.GetPackingSizeY()));
            });
        }

        CargoPackerNode rootNode = new CargoPackerNode(packingSpace.x, packingSpace.y, Vector2.zero);

        for (int i = 0; i < rigidbodies.Count; i++)
        {
            Rigidbody r = rigidbodies[i];
            // Kinematic bodies take no space in the packing, though they still count toward
            // CargoPercentage.
            if (r != null && !r.isKinematic)
            {
                packedObj = r.GetComponent<DragableObject>();

                Vector3 pos, direction;

                rootNode.GetPackedPositionAndDirection(packedObj, out pos, out direction);

                if (adjustTransforms)
                {
                    r.transform.position = packingOrigin.TransformPoint(pos);
                    // XZ-based items face the packed direction with up kept up. Other items point
                    // their forward axis up and use the packed direction as their up axis.
                    if (packedObj.baseAxes == DragableObject.BaseAxes.XZ)
                        r.transform.rotation = Quaternion.LookRotation(packingOrigin.TransformDirection(direction), Vector3.up);
                    else
                        r.transform.rotation = Quaternion.LookRotation(Vector3.up, packingOrigin.TransformDirection(direction));
                }
            }
        }
    }
}
