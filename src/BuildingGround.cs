/*
 * Reshapes a building-site ground mesh by treating each vertex's local z as terrain height:
 * digging lowers heights, filling raises them, and heightToQuantityCoversion turns height changes
 * into dirt quantities kept in running totals. SetAvailableVerts or SetAvailableVertsInCapsule
 * first mark the diggableVerts that form the hole. Dig, Dig2, Revers, Revers2 and Plow then edit
 * the shared verts array, mark touched parts in collidersToUpdate and call UpdateMesh, which sets
 * hasChanges so the next Update rebuilds colliders or bakes. GetPercent turns the depth of the
 * diggable verts into hole progress, and SendEvents periodically broadcasts changes in the dug
 * amount. FinishHole forces the hole to full depth, flattens everything else and locks the ground.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class BuildingGround : PartingGround{

    [HeaderAttribute("BuildingGround")]
    [TooltipAttribute("% odleglosci od srodka(vert.xy/boundExtentXY) mesha w po ktorym mesh zacznie sie fadowac na alphie")]
    [Range(0f, 1f)]
    public float shaderFadeOutStartPerc = 0.9f;
    /// <summary>
    /// Mean non-zero height of verts outside the diggable set, refreshed when data is loaded and
    /// when SendEvents starts.
    /// </summary>
    public float avgHeightOfAllHeaps;
    #region dig stuff
    /// <summary>
    /// Target depth of the hole below the ground's origin. Dig rejects verts lower than this,
    /// FinishHoleCoroutine sets every diggable vertex to its negative, and GetPercent divides by
    /// it; with zero, GetPercent reports no progress.
    /// </summary>
    [Range(0f, 3f)]
    [TooltipAttribute("Glebokosc fundamentow powinna byc wieksza niz strefa przymarzania. W polsce (0.4,1.4)")]
    public float maxHoleDepth;
    /// <summary>
    /// When true, the Dig methods only cut unlocked diggable verts or verts already above zero
    /// (heaps); when false, any vertex in range can be cut.
    /// </summary>
    public bool digOnlyInDesignatedPlaces;
    /// <summary>
    /// When false, verts whose |x| or |y| reaches boundsExtentX/boundsExtentY are skipped by most
    /// edits, so the mesh rim stays in place.
    /// </summary>
    public bool digableExtents;

    [TooltipAttribute("Obraca mesh tak, zeby przy kopaniu nie bylo widac za duzo poszarpania verteksow")]
    public bool rotateGroundForDigging = true;
    /// <summary>
    /// Rotation captured in Awake; SetAvailableVerts rotates the ground only while the current
    /// rotation still equals it, so the alignment is applied once.
    /// </summary>
    private Quaternion defaultRotation;

    private Color32 colorWhite = new Color32(255, 255, 255, 255);

    /// <summary>
    /// Latest GetPercent result, refreshed whenever digging pushes a diggable vertex below zero and
    /// after each Revers2 fill.
    /// </summary>
    public float percentageOfDugHole = 0;

    /// <summary>
    /// With twoStepFallof, FinishHoleCoroutine also lifts each diggable vertex that has a shallow
    /// neighbour to -maxHoleDepth * secondStepPercentage.
    /// </summary>
    public bool twoStepFallof;
    [HeaderAttribute("Finish fallof")]
    public bool fallofWhenFinishing = true;
    /// <summary>
    /// Fractions of maxHoleDepth used for the sloped rim when finishing. For example, with depth
    /// 1.2, 0.3 gives -0.36 and 0.6 gives -0.72.
    /// </summary>
    public float firstStepPercentage = 0.3f;
    public float secondStepPercentage = 0.6f;
    #endregion

    #region heap stuff
    [HideInInspector]
    public List<RollingGround> rollingGround;
    /// <summary>
    /// Highest value currentHeapAmount has reached; Revers raises it as a high-water mark and
    /// GetCurrentHeapPerc divides by it.
    /// </summary>
    [HideInInspector]
    public float maxHeapAmount;

    /// <summary>
    /// Quantity in heaps above zero height: Revers adds to it when filling raised verts, and Dig
    /// subtracts from it when cutting them.
    /// </summary>
    [HideInInspector]
    public float currentHeapAmount;
    /// <summary>
    /// Net quantity dug out of diggable verts (or of every vertex when diggableVerts is null).
    /// Digging adds to it, filling subtracts from it, and Finish copies it into stats.
    /// </summary>
    [HideInInspector]
    public float currentDugAmount;

    /// <summary>
    /// Value of currentDugAmount at the last broadcast; SendEvents sends the difference and then
    /// catches it up.
    /// </summary>
    [HideInInspector]
    public float lastDugAmount;
    /// <summary>
    /// Quantity per unit of height. With 70, lowering a vertex by 0.1 counts as 7 units of dirt.
    /// </summary>
    public float heightToQuantityCoversion = 70;
    #endregion


    #region reverse and dig2
    /// <summary>
    /// Cache for GetSpaceBetweenVerts; -1 and float.MaxValue both mean it must be recomputed.
    /// </summary>
    float spaceBetweenVerts = -1;
    /// <summary>
    /// Heap factor shared by filling and digging: Revers2 raises verts above zero by only
    /// 1/multiplierIndex of the height the quantity pays for, and Dig2 counts a heap vertex's
    /// existing height (multiplierIndex - 1) extra times.
    /// </summary>
    static int multiplierIndex = 2;
    /// <summary>
    /// Reused buffers for Revers: candidate verts keyed by distance, and the subset that is below
    /// zero or low for its distance. Keys are nudged by 0.001 to stay unique.
    /// </summary>
    private Dictionary<float, int> dic;
    private Dictionary<float, int> belowZeroDic;
    /// <summary>
    /// Reused work state for the Revers2 flood fill: visited verts, the breadth-first queue, and
    /// cached distances of verts found in the radius scan.
    /// </summary>
    private HashSet<ushort> usedIndexes;
    private Queue<ushort> revers2FillQueue;
    private Dictionary<ushort, float> indexDictionary;
    private HashSet<ushort>.Enumerator enumerator;
    /// <summary>
    /// Running totals for diagnostics: usedDIrt is every quantity passed to Revers2, received is
    /// what Revers2 placed, given is what Dig2 and Plow removed, and dugVerts and revVerts sum
    /// height changes.
    /// </summary>
    public float usedDIrt;
    public float sumVertexHeight;
    /// <summary>
    /// Reused distance-keyed candidate buffer for Dig and Dig2.
    /// </summary>
    private Dictionary<float, ushort> indexDic;
    public float received;
    public float given;
    public float dugVerts;
    public float revVerts;
    /// <summary>
    /// Set at the end of a non-preview FinishHoleCoroutine; QuestEndCoroutine waits for it before
    /// locking.
    /// </summary>
    private bool taskFinished;
    #endregion
    /// <summary>
    /// Optional trigger; FinishHoleCoroutine waits until its canFinish set is empty.
    /// </summary>
    public DiggingFinishTrigger dft;

    #region plowing

    /// <summary>
    /// Plow lowers each vertex by a random factor in [1 - plowStrength, 1] times plowMaxOffset, so
    /// strength 1 allows anything from 0 up to the maximum.
    /// </summary>
    [Range(0, 1)]
    public float plowStrength = .5f;
    public float plowMaxOffset = 0.1f;
    /// <summary>
    /// Colour painted on plowed verts; Plow uses it as the "already plowed" marker by comparing RGB
    /// only.
    /// </summary>
    private static Color32 plowColor = new Color32(140,255,0,255);
    #endregion
    /// <summary>
    /// Captures the starting rotation before any digging alignment and creates the empty
    /// rollingGround list.
    /// </summary>
    protected override void Awake () {
        base.Awake();
        defaultRotation = transform.rotation;
        rollingGround = new List<RollingGround>();
    }
    /// <summary>
    /// Adds to diggableVerts every vertex whose position, mapped from ground-local to t's local
    /// space, falls inside b. It keeps earlier entries, so repeated calls build a union of areas.
    /// </summary>
    public override void SetAvailableVerts(Bounds b, Transform t){

        if (diggableVerts == null)
        {
            diggableVerts = new HashSet<ushort>();
        }
        // Spins the ground about its local z by t's yaw, so the grid lines up with the hole and
        // digging shows fewer jagged edges. Later calls see a changed rotation and do not spin it
        // again.
        if (defaultRotation == transform.rotation&&rotateGroundForDigging)
        {
            transform.Rotate(0,0, t.rotation.eulerAngles.y);
        }

        int l = verts.Length;

        for (ushort i = 0; i < l; i++)
        {
            // Vertex goes local→world→t-local, so b must be expressed in t's local space.
            if (b.Contains(t.InverseTransformPoint( transform.TransformPoint(verts[i]))))
            {
                diggableVerts.Add(i);
            }
        }
    }
    /// <summary>
    /// Adds to diggableVerts the verts inside a capsule along t.forward: two end circles of the
    /// given radius plus a box between them. For radius 1 and height 4, the cap centres sit 1 unit
    /// either side of t, and the box has extents (1, 1, 1) in t's space.
    /// </summary>
    public override void SetAvailableVertsInCapsule(float radious, float height, Bounds b, Transform t)
    {
        if(diggableVerts==null)
        {
            diggableVerts = new HashSet<ushort>();
        }
        int l = verts.Length;
        Bounds c = b;
        // The box spans only the straight middle section; the caps cover the rounded ends.
        c.extents = new Vector3(radious, radious, height / 2 - radious);
        c.center = Vector3.zero;
        Vector3 upperCapCenter = transform.InverseTransformPoint(t.position + (t.forward * (height / 2 - radious)));
        Vector3 lowerCapCenter = transform.InverseTransformPoint(t.position - (t.forward * (height / 2-radious)));
        // Cap centres are flattened onto the ground plane, but the vertex keeps its height in the
        // distance below, so raised or lowered verts can fall outside a cap.
        upperCapCenter.z = 0;
        lowerCapCenter.z = 0;
        float upperCapDistance, lowerCapDistance;
        for (ushort i = 0; i < l; i++)
        {

            upperCapDistance = Vector3.Distance(verts[i], upperCapCenter);
            lowerCapDistance = Vector3.Distance(verts[i], lowerCapCenter);
            if (upperCapDistance <= radious||lowerCapDistance<=radious)
            {
                diggableVerts.Add(i);
            }
            if (c.Contains(t.InverseTransformPoint(transform.TransformPoint(verts[i]))))
            {
                diggableVerts.Add(i);
            }
        }
    }
    /// <summary>
    /// Restarts the event loop by name. Disabling a component does not stop its coroutines, so
    /// stopping first prevents a second loop after re-enabling. An interval of 0 falls back to the
    /// current frame time.
    /// </summary>
    private void OnEnable()
    {
        StopCoroutine("SendEvents");
        StartCoroutine("SendEvents", eventSendingInterval == 0 ? Time.deltaTime : eventSendingInterval);
    }
    /// <summary>
    /// Handles one pending mesh change per frame. With the parting system, colliders are rebuilt
    /// only while the ground is unlocked; otherwise the whole mesh is baked.
    /// </summary>
    private new void Update()
    {
        if (usePartingSystem)
        {
            if (hasChanges && IsUnlocked() &&!tmpemporaryLock)
            {
                UpdateColliders();
            }
            // Cleared either way, so a change made while the ground is locked does not trigger a
            // later collider update unless another edit sets the flag again.
            hasChanges = false;
        }
        else
        {
            if (hasChanges)
            {
                Bake();
            }
            hasChanges = false;
        }

    }
    /// <summary>
    /// Raises the single vertex nearest to point in world space by q * stepDepthSize. The index
    /// from GetClosestIndex2D is used only for the lock check and is then replaced by a full linear
    /// search.
    /// </summary>
    public void Revers(Vector3 point, float q)
    {
        int index = 0;
        index = GetClosestIndex2D(point);
        if(!IsUnlocked((ushort)index)||tmpemporaryLock)
        {
            return;
        }
        hasChanges = true;
        float step;
        float distance = Mathf.Infinity;
        for (int i = 0; i < verts.Length; i++)
        {
            step = Vector3.Distance(point, this.gameObject.transform.TransformPoint(verts[i]));
            if (step < distance)
            {
                distance = step;
                index = i;
            }
        }
        verts[index].z += q * stepDepthSize;
        UpdateMesh();
    }
    /// <summary>
    /// After base setup, starts tinting the diggable area.
    /// </summary>
    public override void Init(){
        base.Init();
        StartCoroutine("ChangeVertsColors");
    }
    /// <summary>
    /// Waits until diggableVerts exists, plus one frame, then paints every still-white diggable
    /// vertex green and pushes the colours to the mesh. Verts already tinted, for example plowed
    /// ones, keep their colour.
    /// </summary>
    IEnumerator ChangeVertsColors()
    {
        while (diggableVerts == null)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();
        foreach (ushort index in diggableVerts)
        {
            if((Color)vertColors[index] == Color.white)
            vertColors[index] = (Color32)Color.green;
        }
        mesh.colors32 = vertColors;
    }



    /// <summary>
    /// Lowers the single vertex nearest to point in world space by q * stepDepthSize, skipping rim
    /// verts unless digableExtents is set. If every vertex is skipped, the GetClosestIndex2D result
    /// is lowered instead.
    /// </summary>
    public void Dig(Vector3 point, float q)
    {
        int index = 0;
        index = GetClosestIndex2D(point);

        if (!IsUnlocked((ushort)index)||tmpemporaryLock)
        {
            return;
        }
        hasChanges = true;
        float step;
        float distance = Mathf.Infinity;
        for (int i = 0; i < verts.Length; i++)
        {
            if(!digableExtents && (Mathf.Abs(verts[i].x) >= boundsExtentX || Mathf.Abs(verts[i].y) >= boundsExtentY))
            {
                continue;
            }
            step = Vector3.Distance(point, this.gameObject.transform.TransformPoint(verts[i]));
            if (step < distance)
            {
                distance = step;
                index = i;
            }
        }
        verts[index].z -= q * stepDepthSize;
        UpdateMesh();
    }
    /// <summary>
    /// Mean height of the verts linked to index. An index with no links divides 0 by 0 and returns
    /// NaN.
    /// </summary>
    public float GetAproxHeightOfNeighbours(int index)
    {
        float aprox = 0;
        int ind;
        foreach (HashSet<ushort> list in new List<HashSet<ushort>>() { vertsLinks[index] })
        {
            foreach (int j in list)
            {
                ind = j;
                aprox += verts[ind].z;
            }
        }
        return aprox / vertsLinks[index].Count;
    }

    /// <summary>
    /// Pours quantity of dirt around point, lowest verts first. It returns the new spread radius
    /// when everything was placed, 0 when nothing was in range, or minus the amount placed when
    /// dirt was left over. dist is a world-height ceiling that no raised vertex may exceed.
    /// </summary>
    public override float Revers(Vector3 point, Vector3 vehiclePosition,float vehicleRadious, float quantity, float dist, float radious)
    {
        float distance;
        if (dic == null)
        {
            dic = new Dictionary<float, int>(verts.Length);
        }
        else dic.Clear();
        if (belowZeroDic == null)
        {
            belowZeroDic = new Dictionary<float, int>(verts.Length);
        }
        else belowZeroDic.Clear();

        float asingment = quantity;
        float singleAsingmet;
        float closest = Mathf.Infinity;
        int closestIndex = 0;
        int currentIndex = 0;
        Vector3 sourcePoint;
        Vector2 point2D = new Vector2(point.x, point.z);
        int lastIndexAdded = 0;
        ushort i=0;
        // Radii under 1 are replaced with 3 before the scan.
        if (radious<1)
        {
            radious = 3;
        }
        // The parting branch walks verts part by part and records touched parts for collider
        // rebuilds; the other branch scans the whole array.
        if (usePartingSystem)
        {
            int iterationsToQuit = 0;
            for (byte j = 0; j < howManyPartsX; j++)
            {
                for (int k = 0; k < howManyPartsY; k++)
                {
                    // Within one part, the scan stops at the first vertex lying farther than
                    // radius plus 1.5 part lengths from the point.
                    for (  byte s = 0; s < points[j, k].Count; s++)
                    {
                        i = points[j, k][s];
                        if (!digableExtents && (Mathf.Abs(verts[i].x) >= boundsExtentX || Mathf.Abs(verts[i].y) >= boundsExtentY))
                        {
                            continue;
                        }
                        sourcePoint = this.gameObject.transform.TransformPoint(verts[i]);
                        distance = Vector2.Distance(point2D, new Vector2(sourcePoint.x, sourcePoint.z));
                        // Candidates are inside the horizontal radius and outside the vehicle's
                        // sphere, so dirt is never dropped under the vehicle.
                        if (distance < radious && Vector3.Distance(sourcePoint, vehiclePosition) > vehicleRadious)
                        {
                            if (distance < closest)
                            {
                                closest = distance;
                                closestIndex = i;
                            }
                            // Only verts lower than a mound profile qualify: the limit is the
                            // ground origin plus (r - d)/r (capped at 0.95) times a random
                            // 0.9–1.1. At r = 3 and d = 1.5, a vertex qualifies below about
                            // 0.45–0.55 above the origin.
                            if (sourcePoint.y < this.transform.position.y+
                                (Mathf.Abs(Mathf.Clamp(((radious - distance) / radious), 0f, 0.95f))* (0.9f + UnityEngine.Random.value / 5f)))
                            {
                                // A vertex is excluded only when it is both locked and diggable;
                                // locked verts outside the hole can still receive dirt.
                                if ((!IsUnlocked(i)||tmpemporaryLock)&& diggableVerts.Contains(i))
                                {
                                    continue;
                                }
                                // Verts already below zero go into belowZeroDic so the first pass
                                // fills holes before heaps.
                                if(verts[i].z < 0)
                                {
                                    while (belowZeroDic.ContainsKey(distance))
                                    {
                                        distance += 0.001f;
                                    }
                                    belowZeroDic.Add(distance, i);
                                }
                                // Equal distances are nudged by 0.001 until the key is free,
                                // because both maps are keyed by distance.
                                while (dic.ContainsKey(distance))
                                {
                                    distance += 0.001f;
                                }
                                dic.Add(distance, i);
                                collidersToUpdate.Add(PartIndexesIntoUshort(j, k));
                                if (i != closestIndex)
                                {
                                    lastIndexAdded = i;

                                }
                            }
                        }
                        if (distance > radious + partLenght * 1.5f)
                        {
                            iterationsToQuit++;
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // Non-parting path: the mound limit also scales by dist, and the vertex's fractional
            // world height is clamped to 0.9–1.
            for (i = 0; i < verts.Length; i++)
            {
                if (!digableExtents && (Mathf.Abs(verts[i].x) >= boundsExtentX || Mathf.Abs(verts[i].y) >= boundsExtentY))
                {
                    continue;
                }
                sourcePoint = this.gameObject.transform.TransformPoint(verts[i]);
                distance = Vector2.Distance(point2D, new Vector2(sourcePoint.x, sourcePoint.z));
                if (distance < radious && Vector3.Distance(sourcePoint, vehiclePosition) > vehicleRadious)
                {
                    if (distance < closest)
                    {
                        closest = distance;
                        closestIndex = i;
                    }
                    if (sourcePoint.y < this.transform.position.y + (Mathf.Abs(Mathf.Clamp(((radious - distance) / radious), 0f, 0.95f)) * dist
                        * Mathf.Clamp( sourcePoint.y%1,0.9f,1f)))
                    {
                        if ((!IsUnlocked(i)||tmpemporaryLock) && diggableVerts.Contains(i) )
                        {
                            continue;
                        }
                        if (verts[i].z < 0)
                        {
                            while (belowZeroDic.ContainsKey(distance))
                            {
                                distance += 0.001f;
                            }
                            belowZeroDic.Add(distance, i);
                        }
                        while (dic.ContainsKey(distance))
                        {
                            distance += 0.001f;
                        }
                        dic.Add(distance, i);
                        if (i != closestIndex)
                        {
                            lastIndexAdded = i;

                        }
                    }
                }
            }
        }
        // A closest vertex at zero height shrinks the radius to 2 for the ratio tests below.
        if (verts[closestIndex].z == 0f)
        {
            radious = 2;
        }
        // Nothing qualified, so nothing is placed and 0 is returned.
        if (belowZeroDic.Count == 0 && dic.Count < 1)
        {
            return 0f;
        }
        // Also treats as hole verts any candidate whose height-to-remaining-radius ratio is under
        // 1.2 times the closest vertex's height/radius ratio, so relatively low spots are filled
        // first.
        foreach (float key in dic.Keys)
        {
            if ((verts[dic[key]].z / (radious - key)) < (verts[closestIndex].z / radious) * 1.2f)// z/len
            {
                float tempKey = key;
                while (belowZeroDic.ContainsKey(tempKey))
                {
                    tempKey += 0.001f;
                }
                belowZeroDic.Add(tempKey, dic[key]);
            }
        }
        // First pass: each hole vertex no higher than the closest one gets quantity / max(count,
        // 10). With 4 hole verts and quantity 5, each gets 0.5, which leaves 3 for the second
        // pass.
        float dugInZeroDic = quantity;
        int realAdded = 0;

        foreach (float key in belowZeroDic.Keys)
        {
            if (asingment <= 0)
            {
                break;
            }
            currentIndex = belowZeroDic[key];

            distance = key;
            // Skips hole verts above the closest vertex, so the fill stays at the bottom of the
            // hole.
            if (closestIndex != currentIndex && verts[currentIndex].z > verts[closestIndex].z)
            {
                continue;
            }
            else
            {
                if(!digableExtents && (Mathf.Abs(verts[currentIndex].x) >= boundsExtentX || Mathf.Abs(verts[currentIndex].y) >= boundsExtentY))
                {
                    continue;
                }
                singleAsingmet = dugInZeroDic / Mathf.Clamp(belowZeroDic.Count, 10, Mathf.Infinity);
                if (singleAsingmet > asingment)
                {
                    singleAsingmet = asingment;
                }

                sourcePoint = this.gameObject.transform.TransformPoint(verts[currentIndex]);
                // A vertex is left alone if the raise would lift it above the dist ceiling in
                // world space.
                if (sourcePoint.y + singleAsingmet * stepDepthSize > dist)
                {
                    continue;
                }
                asingment -= singleAsingmet;
                // Filling diggable verts cancels digging progress; with no diggable set, every
                // vertex counts.
                if(diggableVerts==null|| diggableVerts.Contains((ushort)currentIndex))
                {
                    currentDugAmount -= singleAsingmet;
                }
                verts[currentIndex].z += singleAsingmet * stepDepthSize;

                realAdded++;
            }
        }
        // Second pass shares what is left across all candidates, repeating whole passes until the
        // dirt runs out or a pass places nothing.
        dugInZeroDic = asingment;
        float closestVertsDiff = 0;
        int usedVerts = -1;

        while (asingment > 0 && dic.Count > 0)
        {
            // The previous pass raised no vertex, so further passes would loop forever.
            if (usedVerts == 0)
            {
                break;
            }
            usedVerts = 0;

            foreach (float key in dic.Keys)
            {
                if (asingment <= 0)
                {
                    break;
                }

                if (key < closestVertsDiff && dic.Count > 10)
                {
                    continue;
                }

                currentIndex = dic[key];

                distance = key;
                if (!digableExtents && (Mathf.Abs(verts[currentIndex].x) >= boundsExtentX || Mathf.Abs(verts[currentIndex].y) >= boundsExtentY))
                {
                    continue;
                }
                // Share = leftover / candidate count, scaled by distance/radius clamped to 0.8–1.
                // With 3 left, 6 candidates and d/r = 0.5, the vertex gets 3/6 * 0.8 = 0.4.
                // dugInZeroDic is not updated between passes.
                singleAsingmet = dugInZeroDic / (dic.Count) * Mathf.Clamp((distance) / radious, 0.8f, 1f);


                if (singleAsingmet > asingment)
                {
                    singleAsingmet = asingment;
                }


                sourcePoint = this.gameObject.transform.TransformPoint(verts[currentIndex]);
                // Unlike the first pass, hitting the ceiling ends the whole pass rather than
                // skipping the vertex.
                if (sourcePoint.y + singleAsingmet * stepDepthSize > dist)
                {
                    break;
                }
                asingment -= singleAsingmet;

                // Dirt landing on raised verts grows the heap and its high-water mark.
                if (verts[currentIndex].z > 0)
                {
                    currentHeapAmount += singleAsingmet;
                    if (currentHeapAmount > maxHeapAmount)
                    {
                        maxHeapAmount = currentHeapAmount;
                    }
                }
                if (diggableVerts == null || diggableVerts.Contains((ushort)currentIndex))
                {
                    currentDugAmount -= singleAsingmet;
                }
                verts[currentIndex].z += singleAsingmet * stepDepthSize;

                usedVerts++;

            }
        }
        UpdateMesh();
        sourcePoint = this.gameObject.transform.TransformPoint(verts[closestIndex]);
        // The next radius is 3.5 times the closest vertex's height above the ground origin, but at
        // least 1. A vertex 0.4 above the origin gives 1.4.
        radious = Mathf.Clamp(Mathf.Abs(sourcePoint.y - this.transform.position.y) * 3.5f, sourcePoint.y < 0 ? 1f : 1, Mathf.Infinity);
        // A negative return tells the caller how much was placed when not all of it fit.
        if (asingment > 0)
        {
            return -(quantity - asingment);
        }
        else
        {
            return radious;
        }
    }
    /// <summary>
    /// Flood-fills dirt outward from the lowest spot near point, only into neighbours that are no
    /// higher. It returns 0 if the ground is not ready or at most one vertex is in range, -1 if
    /// locked, minus the placed amount if dirt was left, and otherwise the radius used.
    /// </summary>
    public float Revers2(Vector3 point, Vector3 sourcePosition, float quantity, float radious,Vector3 vehiclePos=default(Vector3),float vehicleRadious = 0)
    {
        // All shared parting and link data must exist and Init must have run.
        if (points == null || verts == null || collidersToUpdate == null || vertsLinks == null || !inited)
        {
            return 0;
        }
        int index = 0;
        Vector3 pos = transform.InverseTransformPoint(point);
        // Counted before any early return, so usedDIrt includes dirt that is later rejected.
        usedDIrt += quantity;
        float bounds;

        // Shifts the local fill centre inward so the fill circle stays inside the mesh extents.
        // With extent 10, x 9.5 and radius 2, the overflow of 1.5 moves x to 8. The lock check
        // below still uses the unshifted point.
        bounds = Mathf.Abs(pos.x) + radious;
        if (bounds > boundsExtentX)
        {
            pos.x += (bounds - boundsExtentX) * Mathf.Sign(pos.x) * -1;
        }
        bounds = Mathf.Abs(pos.y) + radious;
        if (bounds > boundsExtentY)
        {
            pos.y += (bounds - boundsExtentY) * Mathf.Sign(pos.y) * -1;
        }

        index = GetClosestIndex2D(point);
        if (!IsUnlocked((ushort)index)||tmpemporaryLock)
        {
            return -1;
        }
        // Buffers are reused across calls and cleared here, so a call never sees the previous
        // call's visits.
        if (revers2FillQueue == null)
        {
            revers2FillQueue = new Queue<ushort>(150);
        }
        else revers2FillQueue.Clear();
        if (usedIndexes == null)
        {
            usedIndexes = new HashSet<ushort>();
        }
        else usedIndexes.Clear();
        if (indexDictionary == null)
        {
            indexDictionary = new Dictionary<ushort, float>(150);
        }
        indexDictionary.Clear();

        float asingment = quantity;
        float leftQuantity = quantity;

        int currentCloset = -1;
        float distance;
        // Starts at -1, so it ends one below the number of verts in range. A single vertex in
        // range leaves it at 0 and returns 0. It is also the divisor for each vertex's share.
        int changed = -1;
        ushort currentIndex;
        float closest = float.MaxValue;
        float d;
        Vector2 point2D = new Vector2(pos.x, pos.y);
        Vector3 sourcePos = transform.InverseTransformPoint(sourcePosition);
        Vector3 vehPos = transform.InverseTransformPoint(vehiclePos);
        // In this method, radii under 1 are raised to 1.
        if (radious < 1)
        {
            radious = 1;
        }
        for (byte i = 0; i < howManyPartsX; i++)
        {
            for (byte j = 0; j < howManyPartsY; j++)
            {
                for (byte l = 0; l < points[i, j].Count; l++)
                {
                    currentIndex = points[i, j][l];
                    // Distances are measured in the mesh's local x/y plane, so height does not
                    // count.
                    distance = Vector2.Distance(new Vector2(verts[currentIndex].x, verts[currentIndex].y), point2D);
                    if (distance <= radious)
                    {
                        changed++;
                        if (!indexDictionary.TryGetValue(currentIndex, out d))
                        {
                            indexDictionary.Add(currentIndex, distance);
                        }
                        if (distance < closest)
                        {
                            closest = distance;
                            currentCloset = currentIndex;
                        }
                        collidersToUpdate.Add(PartIndexesIntoUshort(i, j));
                    }
                    // Within one part, the scan stops at the first vertex lying farther than
                    // radius plus 1.5 part lengths from the point.
                    if (distance > radious + partLenght * 1.5f)
                    {
                        break;
                    }
                }
            }
        }
        if (changed == 0 || currentCloset == -1)
        {
            return 0;
        }

        // If the lowest spot sits more than 0.1 below the source, the radius becomes twice that
        // vertex's height, but at least 2.
        if (verts[currentCloset].z+0.1f<sourcePos.z)
        {
            radious = Mathf.Clamp(verts[currentCloset].z * 2, 2, Mathf.Infinity);
        }
        // Seeds the fill with neighbours of the closest vertex that are at most 0.1 higher; the
        // closest vertex itself is only reached if a neighbour links back to it.
        if (vertsLinks[currentCloset] != null)
        {
            foreach (ushort i in vertsLinks[currentCloset])
            {
                if (verts[i].z <= verts[currentCloset].z+0.1f)
                {
                    revers2FillQueue.Enqueue(i);
                }
            }
        }
        float currentVertexDistance = float.MaxValue;
        if (revers2FillQueue.Count > 0)
        {
            while (revers2FillQueue.Count > 0)
            {
                ushort _ind = revers2FillQueue.Dequeue();
                if(!digableExtents && (Mathf.Abs(verts[_ind].x) >= boundsExtentX || Mathf.Abs(verts[_ind].y) >= boundsExtentY))
                {
                    continue;
                }
                // A vertex can be queued several times; only its first dequeue does any work.
                if (usedIndexes.Contains(_ind))
                {
                    continue;
                }
                if(!indexDictionary.ContainsKey(_ind))
                {
                    currentVertexDistance = Vector2.Distance(new Vector2(verts[_ind].x, verts[_ind].y), point2D);
                }
                else currentVertexDistance = indexDictionary[_ind];
                // Verts outside the radius are not filled and not expanded.
                if (currentVertexDistance>radious)
                {
                    continue;
                }
                usedIndexes.Add(_ind);
                float amount;
                // Raised verts get a share that falls from 2x at the centre to 0 at the edge;
                // verts at or below zero get a flat quantity/changed.
                if (verts[_ind].z>0)
                {
                    amount = (quantity / changed) *((2-(2*currentVertexDistance/radious)));
                }
                else
                {
                    amount = (quantity / changed);
                }

                if ((leftQuantity - amount) < 0)
                {
                    amount = (leftQuantity);
                }
                // Converts the quantity share to height. For example, quantity 70 with changed = 9
                // at d/r = 0.25 gives 11.67, which is 0.167 in height; a raised vertex then grows
                // by only half of that (multiplierIndex 2), but the full 11.67 is charged.
                amount /= heightToQuantityCoversion;
                float newZ;
                if (verts[_ind].z > 0)
                {
                    newZ = (verts[_ind].z) + (amount / multiplierIndex);
                }
                else
                {
                    newZ = (verts[_ind].z) + (amount);
                }


                if (newZ > verts[_ind].z)
                {


                    // With a vehicle radius, the distance is re-measured from the vehicle. With
                    // radius 0, the fill-point distance is kept, so a vertex lying exactly on the
                    // point fails the check.
                    if (vehicleRadious > 0)
                    {
                        currentVertexDistance = Vector2.Distance(new Vector2(verts[_ind].x, verts[_ind].y), new Vector2(vehPos.x, vehPos.y));
                    }
                    if (currentVertexDistance > vehicleRadious)
                    {
                        revVerts += amount;
                        // The full quantity share is charged even when the heap rise was divided
                        // by multiplierIndex.
                        leftQuantity -= amount * heightToQuantityCoversion;

                        if (diggableVerts == null || diggableVerts.Contains(_ind))
                        {
                            currentDugAmount -= amount * heightToQuantityCoversion;
                        }
                        verts[_ind].z = newZ;
                    }
                }


                // Expands to unvisited neighbours that are not higher than this vertex, so the
                // fill spreads downhill or level.
                if (vertsLinks[_ind] != null)
                {

                    foreach (ushort i in vertsLinks[_ind])
                    {
                        if (usedIndexes.Contains(i))
                            continue;
                        if (verts[i].z <= verts[_ind].z)
                        {
                            revers2FillQueue.Enqueue(i);
                        }
                    }
                }
                // Same enqueue pass again; the copies it adds are discarded at dequeue by the
                // usedIndexes check.
                if (vertsLinks[_ind] != null)
                {

                    foreach (ushort i in vertsLinks[_ind])
                    {
                        if (usedIndexes.Contains(i))
                            continue;
                        if (verts[i].z <= verts[_ind].z)
                        {
                            revers2FillQueue.Enqueue(i);
                        }
                    }
                }
                if (leftQuantity <= 0)
                {
                    break;
                }
            }
        }
        else//dodawane w jeden punkt jesli jest odciety od reszty(x!=0&&z!=0)
        {
            // No lower neighbour, so the spot is isolated: all dirt goes onto the closest vertex,
            // capped at 0.2 in height. Quantity 70 with a factor of 70 gives 1, which is clamped
            // to 0.2 and charged as 14, so -14 is returned.
            float newZ;
            float amount = Mathf.Clamp(quantity / heightToQuantityCoversion, 0, 0.2f);//ZEBY NIE DODAWAC WIECEJ NIZ 20 CM W JEDNYM PUNKCIE
            if ((leftQuantity - amount) < 0)
            {
                amount = (leftQuantity);
            }
            newZ = (verts[currentCloset].z) + (amount);
            if (newZ > verts[currentCloset].z)
            {
                revVerts += amount;
                leftQuantity -= (amount) * heightToQuantityCoversion;

                if (diggableVerts == null || diggableVerts.Contains((ushort)currentCloset))
                {
                    currentDugAmount -= (amount) * heightToQuantityCoversion;
                }
                verts[currentCloset].z = newZ;
            }
        }
        // Progress is refreshed because filling diggable verts reduces it.
        percentageOfDugHole = GetPercent();
        UpdateMesh();
        if (leftQuantity > 0)
        {
            received += (quantity - leftQuantity);
            return -(quantity - leftQuantity);
        }
        else
        {
            received += quantity;
            return radious;
        }
    }
    /// <summary>
    /// Recursively raises neighbours of vertexIndex within rad of hitPoint by amount/changed *
    /// stepDepthSize, never past verts[first]. It requires usedIndexes and diggableVerts to exist.
    /// With amount 10, changed 5 and stepDepthSize 0.1, each raised vertex gets 0.2 and reduces
    /// usedAmount by 2.
    /// </summary>
    public float VertexFloodFill(int first, int vertexIndex, float amount, Vector3 hitPoint, float rad, int changed, float usedAmount)
    {

        usedIndexes.Add((ushort)vertexIndex);


        float distance;
        float newZ;
        foreach (ushort i in vertsLinks[vertexIndex])
        {
            distance = Vector2.Distance(new Vector2(verts[i].x, verts[i].y), new Vector2(hitPoint.x, hitPoint.y));
            if (usedIndexes.Contains((ushort)i) || distance > rad)
            {
                continue;
            }
            usedIndexes.Add(i);

            float value = amount / changed * stepDepthSize;
            newZ = verts[i].z + (value);

            // A neighbour is raised only if it stays below the starting vertex.
            if (newZ > verts[i].z && verts[first].z > newZ)//rosnie o taka sama wartosc jak maleje 
            {

                verts[i].z = newZ;
                usedAmount -= (value / stepDepthSize);
                if (diggableVerts.Contains((ushort)i))
                {
                    currentDugAmount -= (value / stepDepthSize);
                }
            }
            // Recurses from neighbours that are not near zero height; the nested result is clamped
            // to 0..amount.
            if (Mathf.Abs(verts[i].z) > 0.1f && usedAmount != amount)
            {

                usedAmount = Mathf.Clamp(VertexFloodFill(first, i, amount, hitPoint, rad, changed, usedAmount), 0, amount);
            }

        }
        return usedAmount;
    }

    /// <summary>
    /// Limits Dig2 to one successful cut per frame: Dig2 sets the flag after its scan and
    /// LateUpdate clears it. A second call in the same frame returns 0.
    /// </summary>
    private bool dig2Locked = false;
    void LateUpdate()
    {
        dig2Locked = false;
    }


    /// <summary>
    /// Removes quantity of dirt from verts within a 3D radius of point, giving each accepted vertex
    /// an equal share in order of distance. It returns the radius used, or 0.5 when the closest
    /// vertex is at zero height. diggableVerts must not be null here.
    /// </summary>
    public override float Dig(Vector3 point, Vector3 vehiclePosition,float vehicleRadious, float quantity, float maxDepth, float radious)
    {
        // Distance-keyed candidates from the previous call are cleared first.
        if (indexDic == null)
        {
            indexDic = new Dictionary<float, ushort>(150);
        }
        else
        {
            indexDic.Clear();
        }

        float distance;
        float asingment = quantity;
        float singleAsingmet;
        float closest = Mathf.Infinity;
        ushort i = 0;
        ushort closestIndex = 0;
        ushort currentIndex = 0;
        Vector3 sourcePoint;
        
        if (usePartingSystem)
        {
            for (byte j = 0; j < howManyPartsX; j++)
            {
                for (byte k = 0; k < howManyPartsY; k++)
                {
                    for ( byte s = 0; s < points[j, k].Count; s++)
                    {
                        i = points[j, k][s];
                        sourcePoint = this.gameObject.transform.TransformPoint(verts[i]);
                        distance = Vector3.Distance(point, sourcePoint);
                        // Candidates must be in range and outside the vehicle's sphere.
                        if (distance < radious && Vector3.Distance(sourcePoint, vehiclePosition) > vehicleRadious)
                        {
                            if (distance < closest)
                            {
                                closest = distance;
                                closestIndex = i;
                            }
                            // The vertex must lie above both the tool's maxDepth and the hole's
                            // floor (the ground origin minus maxHoleDepth).
                            if (sourcePoint.y > maxDepth)
                            {
                                if (sourcePoint.y > this.transform.position.y - maxHoleDepth)
                                {
                                    // Accepted if it is an unlocked diggable vertex, or a heap
                                    // vertex (z > 0), or any vertex when digging is not restricted
                                    // to designated places.
                                    if ((diggableVerts.Contains(i) && IsUnlocked(i)&&!tmpemporaryLock)
                                        || (verts[i].z > 0 || !digOnlyInDesignatedPlaces))
                                    {
                                        while (indexDic.ContainsKey(distance))
                                        {
                                            distance += 0.001f;
                                        }
                                        indexDic.Add(distance, i);
                                        collidersToUpdate.Add(PartIndexesIntoUshort(j, k));
                                    }
                                }
                            }
                        }
                        // Stops scanning this part at the first vertex farther than radius plus 2
                        // part lengths.
                        if (distance > radious + partLenght * 2)
                        {
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            for (i = 0; i < verts.Length; i++)
            {
                sourcePoint = this.gameObject.transform.TransformPoint(verts[i]);
                distance = Vector3.Distance(point, sourcePoint);
                if (distance < radious && Vector3.Distance(sourcePoint, vehiclePosition) > vehicleRadious)
                {
                    if (distance < closest)
                    {
                        closest = distance;
                        closestIndex = i;
                    }
                    if (sourcePoint.y > maxDepth)
                    {
                        if (sourcePoint.y > this.transform.position.y - maxHoleDepth)
                        {
                            if ((( diggableVerts.Contains(i) && IsUnlocked(i)&&!tmpemporaryLock) ||
                                (verts[i].z > 0 || !digOnlyInDesignatedPlaces)))
                            {
                                while (indexDic.ContainsKey(distance))
                                {
                                    distance += 0.001f;
                                }
                                indexDic.Add(distance, i);
                            }
                        }
                    }
                }
            }
        }
        // Rebuilds the map in ascending distance, so nearer verts take their share first.
        indexDic =indexDic.OrderBy(n => n.Key).ToDictionary(keyItem => keyItem.Key, valueItem => valueItem.Value);

        // Note: if no vertex was in range, closestIndex stays 0 and vertex 0 is tested here.
        if (verts[closestIndex].z == 0)
        {
            radious = 0.5f;
        }
        float dugInClosestIndex = quantity;
        foreach (float key in indexDic.Keys)
        {
            if (asingment <= 0)
            {
                break;
            }
            currentIndex = indexDic[key];
            distance = key;
            // Skips verts lower than the closest height scaled by (1 - d/r). When the closest
            // vertex is at 0, any vertex below 0 is skipped.
            if (closestIndex != currentIndex && verts[currentIndex].z < verts[closestIndex].z * (1f - distance / radious))
            {
                continue;
            }
            else
            {
                // Equal share over all candidates, including skipped ones. With quantity 4 and 8
                // candidates each gets 0.5, so skips leave part of the quantity unused.
                singleAsingmet = dugInClosestIndex / (indexDic.Count);

                asingment -= singleAsingmet;
                // Cutting a raised vertex takes from the heap total; cutting a diggable one adds
                // to the dug total.
                if (verts[currentIndex].z > 0)
                {
                    currentHeapAmount -= singleAsingmet;
                }
                if (diggableVerts.Contains(currentIndex))
                    currentDugAmount += singleAsingmet;
                verts[currentIndex].z -= singleAsingmet * stepDepthSize;

                hasChanges = true;
                // Progress is recomputed only when an unlocked diggable vertex goes below zero.
                if (verts[currentIndex].z < 0 && IsUnlocked(currentIndex)&&!tmpemporaryLock &&diggableVerts.Contains(currentIndex))
                {
                    percentageOfDugHole = GetPercent();
                }
            }
        }
        UpdateMesh();
        return radious;

    }

    /// <summary>
    /// Carves a cone under t: each vertex within the horizontal radius is lowered to t's height
    /// minus (radius - distance), and only ever lowered. It returns the removed quantity, or 0 if
    /// it already ran this frame or the ground is locked.
    /// </summary>
    public float Dig2(Transform t, float radious)
    {
        if (dig2Locked)
        {
            return 0;
        }
        ushort index = 0;
        // The vertex from GetClosestIndex2D at t decides whether the whole ground is locked for
        // this call.
        index = (ushort)GetClosestIndex2D(t.position);
        if (!IsUnlocked(index)||tmpemporaryLock)
        {
            return 0;
        }
        if (indexDic == null)
        {
            indexDic = new Dictionary<float, ushort>(150);
        }
        else
        {
            indexDic.Clear();
        }

        float distance;
        float closest = Mathf.Infinity;

        Vector3 sourcePoint;
        Vector2 t2 = new Vector2(t.position.x, t.position.z);
        // Unlike the full-array branch, this branch has no hole-floor limit and nudges duplicate
        // keys by 0.00001.
        if (usePartingSystem)
        {
            ushort i = 0;
            for (byte j = 0; j < howManyPartsX; j++)
            {
                for (int k = 0; k < howManyPartsY; k++)
                {
                    for ( byte s = 0; s < points[j, k].Count; s++)
                    {
                        i = points[j, k][s];
                        if (!digableExtents && (Mathf.Abs(verts[i].x) >= boundsExtentX || Mathf.Abs(verts[i].y) >= boundsExtentY))
                        {
                            continue;
                        }
                        sourcePoint = this.gameObject.transform.TransformPoint(verts[i]);
                        distance = Vector2.Distance(t2, new Vector2(sourcePoint.x, sourcePoint.z));
                        // Out-of-range verts beyond radius plus 1.5 part lengths end the scan of
                        // this part.
                        if (distance < radious)
                        {
                            if (distance < closest)
                            {
                                closest = distance;
                            }
                            // The same acceptance rule as Dig: an unlocked diggable vertex, a heap
                            // vertex, or any vertex when digging is unrestricted.
                            if (diggableVerts.Contains(i) && IsUnlocked(i)&&!tmpemporaryLock || (verts[i].z > 0 || !digOnlyInDesignatedPlaces))
                            {
                                while (indexDic.ContainsKey(distance))
                                {
                                    distance += 0.00001f;
                                }
                                indexDic.Add(distance, i);

                                collidersToUpdate.Add(PartIndexesIntoUshort(j, k));
                            }
                        }
                        else if (distance > radious + partLenght * 1.5f)
                        {
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            for (ushort i = 0; i < verts.Length; i++)
            {
                if (!digableExtents && (Mathf.Abs(verts[i].x) >= boundsExtentX || Mathf.Abs(verts[i].y) >= boundsExtentY))
                {
                    continue;
                }
                sourcePoint = this.gameObject.transform.TransformPoint(verts[i]);
                distance = Vector2.Distance(t2, new Vector2(sourcePoint.x, sourcePoint.z));
                if (distance < radious)
                {
                    if (distance < closest)
                    {
                        closest = distance;
                    }
                    // In the full-array branch, verts already at or below the hole floor are not
                    // collected.
                    if (sourcePoint.y > ((this.transform.position.y) - maxHoleDepth))
                    {
                        if (diggableVerts.Contains(i) && IsUnlocked(i)&&!tmpemporaryLock || (verts[i].z > 0 || !digOnlyInDesignatedPlaces))
                        {
                            while (indexDic.ContainsKey(distance))
                            {
                                distance += 0.001f;
                            }
                            indexDic.Add(distance, i);
                        }
                    }
                }
            }
        }
        Vector3 vertsToAdd;

        float toCount=0;
        float asingment = 0;
        // Set before cutting, even when nothing was collected, so this frame's later calls return
        // 0.
        dig2Locked = true;
        float added = 0;
        foreach (float key in indexDic.Keys)
        {
            index = indexDic[key];
            distance = key;
            if (!digableExtents && (Mathf.Abs(verts[index].x) >= boundsExtentX || Mathf.Abs(verts[index].y) >= boundsExtentY))
            {
                continue;
            }
            // Target world height for this vertex. With t at y = 5, radius 1 and distance 0.25,
            // the target is 5 - 0.75 = 4.25; at the edge it equals t's height.
            vertsToAdd = t.position; vertsToAdd.y -= radious * (1f - distance / radious);
            vertsToAdd = transform.InverseTransformPoint(vertsToAdd);
            if (vertsToAdd.z < verts[index].z )
            {
                asingment += Mathf.Abs(vertsToAdd.z - verts[index].z);
                // Removed height converted to quantity; it counts toward the dug total only for
                // diggable verts.
                added = Mathf.Abs(vertsToAdd.z - verts[index].z) * heightToQuantityCoversion;
                if (diggableVerts.Contains(index))
                    currentDugAmount += added;
                toCount += added;
                dugVerts += verts[index].z - vertsToAdd.z;
                
                // A heap vertex also pays back its whole previous height (multiplierIndex - 1)
                // more times, matching Revers2, which raises heaps by 1/multiplierIndex per
                // quantity.
                if(multiplierIndex>1&&verts[index].z>0)
                {
                    added = verts[index].z * heightToQuantityCoversion * (multiplierIndex - 1);
                    if (diggableVerts.Contains(index))
                        currentDugAmount += added;
                    toCount += added;   
                    dugVerts += verts[index].z;
                }

                verts[index].z = vertsToAdd.z;
            }
            hasChanges = true;
            if (verts[index].z < 0 && IsUnlocked(index) && !tmpemporaryLock && diggableVerts.Contains(index))
            {
                percentageOfDugHole = GetPercent();
            }
        }
        UpdateMesh();
        // The carved quantity is added to given and returned.
        given += toCount;
        return toCount;
    }

    /// <summary>
    /// Hole progress in 0..1 as the mean depth of the diggable verts relative to maxHoleDepth. It
    /// also reports the progress through JobProgress when a project is attached.
    /// </summary>
    public override float GetPercent()
    {
        float percent = 0;
        float size = 1;
        // With maxHoleDepth 0 nothing is summed, so the result is 0.
        if (maxHoleDepth != 0)
        {
            if (diggableVerts != null && diggableVerts.Count > 0)
            {
                size = diggableVerts.Count;

                foreach (ushort i in diggableVerts)
                {
                    // Deeper verts are capped at full depth, but heaps are not floored, so they
                    // pull progress down. At depth 1, verts at -1, -0.5 and +0.2 give (1 + 0.5 -
                    // 0.2)/3 ≈ 0.43.
                    percent += Mathf.Clamp(verts[i].z, -maxHoleDepth, int.MaxValue) / -maxHoleDepth;
                }
            }
            else
            {
                size = verts.Length;
                for (int i = 0; i < size; i++)
                {
                    // Without a diggable set, every vertex counts, clamped to 0..1 each.
                    percent += Mathf.Clamp01(verts[i].z / -maxHoleDepth);
                }
            }
            if (build != null && build.project != null)
            {
                if (size != 0)
                    JobProgress(Mathf.Clamp01(percent / size));
                else
                    JobProgress(0);
            }
        }
        // Clamped again, so negative totals report 0.
        return Mathf.Clamp01(percent / size);
    }
    /// <summary>
    /// Mean height of the non-zero verts outside the diggable set (or of all verts when none is
    /// set), including verts below zero; 0 when every such vertex is flat.
    /// </summary>
    public float GetAvarageHeightOfHeapVerts()
    {
        float allHeight = 0;
        int all = 0;
        bool addAll = false;
        if (diggableVerts == null)
        {
            addAll = true;
        }
        for (ushort i = 0; i < verts.Length; i++)
        {
            if (addAll || !diggableVerts.Contains(i))
            {

                if (verts[i].z != 0)
                {
                    allHeight += verts[i].z;
                    all++;
                }
            }
        }
        if (all == 0)
        {
            return 0;
        }
        return allHeight / all;
    }
    /// <summary>
    /// Smallest distance from vertex 0 to a linked vertex, cached after the first successful
    /// computation.
    /// </summary>
    float GetSpaceBetweenVerts()
    {
        if(spaceBetweenVerts==-1||spaceBetweenVerts==float.MaxValue)
        {
            float distance = 0;
            float spaceBetweenVertsTmp = float.MaxValue;
            // If vertex 0 has no links the result stays float.MaxValue, which also counts as "not
            // computed", so it is tried again on the next call.
            if(vertsLinks.Length>0&&vertsLinks[0]!=null)
            {
                int first = 0;
                foreach (ushort key in vertsLinks[0])
                {
                    if (key != 0)
                    {
                        distance = Vector3.Distance(verts[key], verts[first]);
                        if (distance < spaceBetweenVertsTmp)
                        {
                            spaceBetweenVertsTmp = distance;
                        }
                    }
                }
            }
            spaceBetweenVerts = spaceBetweenVertsTmp;
        }
        return spaceBetweenVerts;
    }
    /// <summary>
    /// Sum of all positive heights across the whole mesh, because both branches add the same way,
    /// divided by the diggable vertex count. It returns 0 when diggableVerts is null or nothing is
    /// raised. For example, heights summing to 3 over 30 diggable verts give 0.1.
    /// </summary>
    public float GetHeightOfHeapVertsMadeByPlayer()
    {
        float allHeight = 0;
        int all = 0;
        bool addAll = false;
        if (diggableVerts == null)
        {
            addAll = true;
        }
        else
        {
            all = diggableVerts.Count;
        }
        for (ushort i = 0; i < verts.Length; i++)
        {
            if (addAll || !diggableVerts.Contains(i))
            {
                if (verts[i].z > 0)
                {
                    allHeight += verts[i].z;
                }
            }
            else
            {
                if (verts[i].z > 0)
                {
                    allHeight += verts[i].z;
                }
            }
        }
        if (all == 0 || allHeight == 0)
        {
            return 0;
        }
        else return allHeight / all;
    }
    /// <summary>
    /// Estimates heap volume as if the raised verts formed a square grid: ((√n - 1) * spacing)² *
    /// mean height. Nine raised verts with mean 0.2 at spacing 0.5 give (2 * 0.5)² * 0.2 = 0.2.
    /// </summary>
    public float GetVolumeOfHeapMadeByPlayer()
    {
        float allHeight = 0;
        int all = 0;
        float spaceBetweenVerts = GetSpaceBetweenVerts();
        for (ushort i = 0; i < verts.Length; i++)
        {
            if (verts[i].z > 0)
            {
                allHeight += verts[i].z;
                all++;
            }
        }
        if (all == 0 || allHeight == 0)
        {
            return 0;
        }
        allHeight /= all;
        float volume = Mathf.Pow((Mathf.Sqrt(all) - 1) * spaceBetweenVerts, 2) * allHeight;
        // An uncomputed spacing (float.MaxValue) makes the product infinite, so the result is 0.
        if (float.IsNaN(volume) || float.IsInfinity(volume))
        {
            volume = 0;
        }
        return volume;

    }
    /// <summary>
    /// Finishes the hole once the ground is ready, the finish trigger has no pending objects, and
    /// the diggable set and links exist. It forces every diggable vertex to full depth, slopes the
    /// rim, and flattens everything else. Outside preview it then rebuilds colliders, bakes, locks
    /// and marks the task finished.
    /// </summary>
    IEnumerator FinishHoleCoroutine()
    {
        while (!isReady)
        {
            yield return new WaitForEndOfFrame();
        }
        if (dft != null)
        {
            while (dft.canFinish.Count > 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        yield return new WaitForEndOfFrame();
        while (diggableVerts.Count == 0 || vertsLinks == null)
        {
            yield return new WaitForEndOfFrame();
        }

        // Full depth is applied first so the rim step below can compare against it.
        foreach (ushort i in diggableVerts)
        {
            verts[i].z = -maxHoleDepth;
        }
        // Neighbours shallower than first-step depth are pulled down to it; neighbours at full
        // depth stay. Rim shaping needs vertex links, so preview mode skips it.
        if (fallofWhenFinishing&&linkVerts)
        {
            foreach (ushort i in diggableVerts)
            {
                foreach (ushort j in vertsLinks[i])
                {
                    if (verts[j].z > -maxHoleDepth * firstStepPercentage)
                    {
                        verts[j].z = -maxHoleDepth * firstStepPercentage;
                        // The diggable vertex i itself, not the neighbour, is lifted to
                        // second-step depth.
                        if(twoStepFallof)
                            verts[i].z = -maxHoleDepth * secondStepPercentage;

                    }

                }
            }
        }


        // Zeros every non-diggable vertex, so dirt left outside the hole disappears.
        FlatenNonDiggableSurface();
        UpdateMesh();
        // Preview stops after the mesh update, so preview ground is not locked or marked finished.
        if (preview)
        {
            yield break;
        }

        UpdateColliders(true);
        Bake();
        LockGround();
        taskFinished = true;
    }
    /// <summary>
    /// Starts the finishing coroutine by name so ResetTask can stop it by name.
    /// </summary>
    public void FinishHole()
    {
        StartCoroutine("FinishHoleCoroutine");
    }
    /// <summary>
    /// Finishes the hole and, for a loaded build, records the dug total in the build stats and adds
    /// it to the profile total before checking the digging achievement. build must not be null.
    /// </summary>
    public override void Finish(bool skippded = false)
    {
        FinishHole();
        if (build.loaded)
        {
            build.stats.dirtDug = currentDugAmount;
            GameController.getInstance().currentProfile.profileData.dirtDug += currentDugAmount;
            AchievementsManager.GetInstance().CheckAchievement("digging", (int)GameController.getInstance().currentProfile.profileData.dirtDug);
        }
    }
    /// <summary>
    /// Unlocks the ground, cancels a pending finish and flattens every vertex to zero. The dug and
    /// heap totals are left unchanged.
    /// </summary>
    public override void ResetTask(Building build=null)
    {
        UnlockGround();
        StopCoroutine("FinishHoleCoroutine");
        ushort i = 0;
        foreach (Vector3 vert in verts)
        {
            if (verts[i].z !=0)
            {
                verts[i].z = 0;
            }
            i++;
            
        }
        UpdateMesh();
    }

    /// <summary>
    /// Pushes verts and colours to the mesh, optionally recalculates normals, and refreshes bounds.
    /// Setting hasChanges makes the next Update rebuild colliders or bake.
    /// </summary>
    public void UpdateMesh(bool calculateNormals = true)
    {
        if (mesh == null)
        {
            return;
        }
        mesh.vertices = verts;
        mesh.colors32 = vertColors;
        if (calculateNormals)
            mesh.RecalculateNormals();
        // Index buffers are optimised only outside preview.
        if (!preview)
            mesh.OptimizeIndexBuffers();
        mesh.RecalculateBounds();
        filter.mesh = mesh;
        hasChanges = true;
    }


    /// <summary>
    /// Sets every vertex outside the diggable set to zero and queues its part for a collider
    /// rebuild, then updates and bakes the mesh.
    /// </summary>
    public void FlatenNonDiggableSurface()
    {
        if (mesh == null)
        {
            return;
        }

        // Any exception in the loop is caught and ignored, so the mesh update and bake below still
        // run.
        try
        {
            ushort ind;
            for (byte i = 0; i < howManyPartsX; i++)
            {
                for (int j = 0; j < howManyPartsY; j++)
                {
                    for ( byte k = 0; k < points[i, j].Count; k++)
                    {
                        ind = points[i, j][k];
                        if (!diggableVerts.Contains(ind))//- device that kills all unwonted verts
                        {
                            verts[ind].z = 0;

                            // ind is reused for the part id after the vertex is zeroed.
                            ind = PartIndexesIntoUshort(i, j);
                            if (!collidersToUpdate.Contains(ind))
                            {
                                collidersToUpdate.Add(ind);
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception)
        {
        }
        UpdateMesh();
        Bake();
    }

    /// <summary>
    /// Starts flattening only when part data exists, because the coroutine walks points.
    /// </summary>
    public void FlatenDiggableSurface()
    {
        if(points!=null)
            StartCoroutine(FlatenDiggableCoroutine());
    }

    /// <summary>
    /// Waits up to 10 frames for loading to settle, then zeros the diggable verts (or every vertex
    /// when none are marked). It switches collision to the passive collider and refreshes the mesh
    /// and colliders.
    /// </summary>
    IEnumerator FlatenDiggableCoroutine()
    {
        for (int k = 0; k < 10; k++)
        {
            if (loaded||!build.loading)
            {
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        for (byte j = 0; j < howManyPartsX; j++)
        {
            for (byte j2 = 0; j2 < howManyPartsY; j2++)
            {
                var jk = points[j, j2];
                for (byte j3 = 0; j3 < jk.Count; j3++)
                {
                    ushort currInd = jk[j3];
                    // An empty diggable set flattens the whole surface.
                    if (diggableVerts.Count == 0 || diggableVerts.Contains(currInd))
                    {
                        if (verts[currInd].z != 0)
                        {
                            verts[currInd].z = 0;
                            currInd = PartIndexesIntoUshort(j, j2);
                            if (!collidersToUpdate.Contains(currInd))
                            {
                                collidersToUpdate.Add(currInd);
                            }
                        }
                    }
                }
            }
        }
        // The passive collider replaces the per-part colliders after flattening.
        passiveCollider.gameObject.SetActive(true);
        passiveCollider.enabled = true;
        colliderContainer.SetActive(false);
        UpdateMesh();
        UpdateColliders(true);
    }

    /// <summary>
    /// Fraction of the peak heap that has been removed. With a peak of 10 and 4 left, this gives
    /// 0.6. A zero peak gives NaN when the current amount is also zero.
    /// </summary>
    public float GetCurrentHeapPerc()
    {
        float checkedMaxHeapAmount = maxHeapAmount;
        float percent = (checkedMaxHeapAmount - currentHeapAmount) / checkedMaxHeapAmount;
        return percent;
    }
    /// <summary>
    /// Restores saved heights and the dug total, then recomputes progress (which may report
    /// JobProgress) and the average heap height.
    /// </summary>
    public override void LoadVariables(PlotData pd)
    {
        float[] newHeights = pd.groundVerts;
        currentDugAmount = pd.amountOfDirtDug;
        base.LoadVariables(newHeights);

        // Recomputed from the loaded heights rather than stored.
        percentageOfDugHole=GetPercent();
        avgHeightOfAllHeaps = GetAvarageHeightOfHeapVerts();
    }
    /// <summary>
    /// After base handling, waits for FinishHoleCoroutine to complete before locking.
    /// </summary>
    public override void QuestEnd()
    {
        base.QuestEnd();
        StartCoroutine("QuestEndCoroutine");
    }
    /// <summary>
    /// Polls each frame until taskFinished is set; a preview finish never sets it, so the loop
    /// keeps waiting.
    /// </summary>
    IEnumerator QuestEndCoroutine()
    {

        while (!taskFinished)
        {
            yield return new WaitForEndOfFrame();
        }
        LockGround();
    }
    /// <summary>
    /// Marks the ground ready and empties the trigger's pending set so FinishHoleCoroutine does not
    /// wait, then finishes at once.
    /// </summary>
    public override void Preview()
    {
        base.Preview();
        isReady = true;
        if (dft != null)
        {
            dft.canFinish = new HashSet<GameObject>();
        }
        Finish();
    }

    /// <summary>
    /// Preview uses full-array scans and no vertex links, so the Dig/Revers loops take their
    /// non-parting branches and finishing skips the rim slope.
    /// </summary>
    public override void PrepareToPreview()
    {
        usePartingSystem = false;
        linkVerts = false;
    }

    /// <summary>
    /// Every interval, broadcasts "DugAmountChange" with the construction id and the change since
    /// the last broadcast.
    /// </summary>
    private IEnumerator SendEvents(float interval)
    {
        // Initial average is computed once when the loop starts.
        avgHeightOfAllHeaps = GetAvarageHeightOfHeapVerts();
        var yieldInstr = new WaitForSeconds(interval);
        string DugAmountChange = "DugAmountChange";
        while (true)
        {
            yield return yieldInstr;
            if (lastDugAmount != currentDugAmount && MgEventSystem.instance != null && build != null)
            {
                if (MgEvents<MgEventIntFloat>.instance[DugAmountChange] != null)
                {
                    MgEvents<MgEventIntFloat>.instance[DugAmountChange].Run(build.constructionID, currentDugAmount - lastDugAmount);
                    // lastDugAmount only advances when the event exists, so changes keep adding up
                    // until it can be sent.
                    this.lastDugAmount = currentDugAmount;
                }
            }
        }
    }
    /// <summary>
    /// Lowers each not-yet-plowed vertex within a local 3D radius of position by a random offset
    /// and paints it with plowColor. It returns the quantity removed, or 0 when locked.
    /// </summary>
    public float Plow(Vector3 position,float radious)
    {
        ushort index = 0;
        index = (ushort)GetClosestIndex2D(position);
        if (!IsUnlocked(index)||tmpemporaryLock)
        {
            return 0;
        }
        // Distance is measured in local space including height, so raised or lowered verts may
        // fall outside the radius.
        Vector3 sourcePoint = transform.InverseTransformPoint(position);
        int length = verts.Length;
        float changed = 0;
        float added = 0;
        for (int i = 0; i < length; i++)
        {
            if(Vector3.Distance(verts[i],sourcePoint)<radious)
            {
                // Already plowed verts are skipped, so repeated passes do not sink the same spot.
                if (vertColors[i].r != plowColor.r || vertColors[i].g != plowColor.g || vertColors[i].b != plowColor.b)
                {
                    vertColors[i] = plowColor;
                    added = verts[i].z;
                    // With plowStrength 0.5 and plowMaxOffset 0.1, the drop is between 0.05 and
                    // 0.1; at a factor of 70, that is 3.5–7 units added to given and the return
                    // value.
                    added = UnityEngine.Random.Range(1f - plowStrength, 1f) * plowMaxOffset;
                    given += added * heightToQuantityCoversion;
                    changed += added * heightToQuantityCoversion;
                    verts[i].z -= added;
                }
            }
        }
        UpdateMesh();
        return changed;
    }
}
