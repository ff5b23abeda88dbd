/*
 * Simulates pouring concrete into pillar moulds on a deformable ground mesh: the mesh splits into
 * groups of connected vertices, each matched to one box collider, and a hit on a box raises that
 * group's vertices toward maxHeight. Start builds vertex adjacency in a coroutine that sets
 * isReady, and InitCor and FinishAnimation wait for that flag before grouping or animating. Revers
 * turns the height gained into a concrete amount, and GetPercentage reports progress. Coroutines
 * are started by name so Finish and LoadVariables can stop them by name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PillarsGround : CementParentGround
{
    [SerializeField]
    private List<Group> groups;

    /// <summary>
    /// kontener na spawnowane przez skrypt boxCollidery
    /// </summary>
    [Header("PillarsGround")]
    [Tooltip("kontener na spawnowane przez skrypt boxCollidery")]
    public Transform collidersContainer;

    public GameObject finishedObject;

    public GameObject frames;

    /// <summary>
    /// One box per group; InitCor regroups whenever the two counts differ.
    /// </summary>
    public BoxCollider[] hitColliders;

    public float maxHeight = 2;

    public float percentage;

    public bool doAnimatedFinish = false;



    /// <summary>
    /// When set, EnableColliders waits for its count to reach zero before showing frames.
    /// </summary>
    public VehicleCounter vehCounter;
    private HashSet<ushort> availableVerts;

    /// <summary>
    /// Concrete amount per unit of height gained by one vertex, set in Start and used by Revers.
    /// </summary>
    private float cementAmountPerVert;

    /// <summary>
    /// Set on the first FinishAnimation run so later calls return at once.
    /// </summary>
    private bool isFinishRunning;

    /// <summary>
    /// groupID is the group count at creation, so it equals the group's index while groups is only
    /// appended to.
    /// </summary>
    [System.Serializable]
    public struct Group
    {
        public int groupID;
        public Collider collider;
        public List<ushort> vertsList;
    }

    new void Start()
    {
        // Grounds without initGround keep their default state and skip all setup.
        if (!initGround)
            return;

        frames.SetActive(false);
        finishedObject.SetActive(false);
        collidersContainer.gameObject.SetActive(false);
        this.Setup();
        if(!preview)
        {
            StartCoroutine("SetVertsLinksWithTriangles");
            // The mesh stays hidden until InitCor shows it along with the colliders.
            if (build != null)
                GetComponent<Renderer>().enabled = false;
        }
        

        // Vertices per square metre from the grid spacing: spacing 0.5 gives (1 / 0.5)^2 = 4.
        vertDensityPerSqMeter = Mathf.Pow(1 / spaceBetweenVerts, 2);

        float test = 1;

        if (groups.Count > 0)
        {
            int tmp = groups[0].vertsList.Count;
            test = Mathf.Pow(Mathf.Sqrt(tmp) - 1, 2) * vertDensityPerSqMeter;
        }

        // One grid cell of area per group, spread over all vertices: 4 groups at spacing 0.5 give
        // 4 * 0.25 = 1 square metre, times literToMeterConverter, divided by verts.Length.
        float sizeMetersSq = groups.Count * Mathf.Pow(spaceBetweenVerts, 2);
        cementAmountPerVert = (sizeMetersSq * literToMeterConverter) / verts.Length;
    }

    public override void Init()
    {
        // Started by name because StopCoroutine with a string, as Finish uses, only stops
        // coroutines started with a string.
        StartCoroutine("InitCor");
    }

    IEnumerator InitCor()
    {
        // Grouping reads vertsLinks, which is complete only once SetVertsLinksWithTriangles or
        // Preview sets isReady.
        while (!isReady)
        {
            yield return new WaitForEndOfFrame();
        }

        // Rebuilds one group per connected component, each found from the first vertex not yet in
        // any group, when no groups are stored or their count no longer matches hitColliders.
        if (groups == null || groups.Count != hitColliders.Length)
        {
            groups = new List<Group>();

            bool groupExists = false;
            for (int i = 0; i < vertsLinks.Length; i++)
            {
                groupExists = false;
                for (int j = 0; j < groups.Count; j++)
                {
                    if (groups[j].vertsList.Contains((ushort)i))
                    {
                        groupExists = true;
                        break;
                    }
                }

                if (groupExists == false)
                {
                    Group tmpGroup = NewGroup(i);
                    groups.Add(tmpGroup);
                }
            }
        }

        if(groups.Count > 0)
        {
            // spaceBetweenVerts becomes the mean over groups of the smallest distance found in
            // each, scaled by localScale.x; empty groups add nothing but still count in the
            // divisor.
            spaceBetweenVerts = 0;
            float tmpSpace = float.MaxValue;
            float tmpDist = 0;
            for (int i = 0; i < groups.Count; i++)
            {
                tmpSpace = float.MaxValue;
                if (groups[i].vertsList.Count > 0)
                {
                    for (int j = 0; j < groups[i].vertsList.Count; j++)
                    {
                        // Each vertex is measured against one of the group's first three entries,
                        // (j + 1) % 3: j = 0 gives 1, j = 2 gives 0, j = 3 gives 1, so no vertex
                        // is measured against itself.
                        tmpDist = Vector3.Distance(verts[groups[i].vertsList[j]], verts[groups[i].vertsList[(j + 1) % 3]]);
                        if (tmpDist < tmpSpace)
                            tmpSpace = tmpDist;
                    }
                    spaceBetweenVerts += tmpSpace;
                }
            }


            spaceBetweenVerts /= groups.Count;
            spaceBetweenVerts *= transform.localScale.x;
        }

        // Colliders and the renderer appear at once, while EnableColliders holds back frames until
        // vehicles have left.
        StartCoroutine("EnableColliders");
        collidersContainer.gameObject.SetActive(true);
        GetComponent<Renderer>().enabled = true;
        if (frames != null)
            frames.SetActive(true);

        if (finishedObject != null)
            finishedObject.SetActive(false);
        
    }

    public override void Finish(bool skippded = false)
    {
        base.Finish(skippded);
        // Stopping all three named coroutines keeps a late InitCor or EnableColliders from
        // re-showing the working mesh and frames after the finished object replaces them.
        StopCoroutine("SetVertsLinksWithTriangles");
        StopCoroutine("InitCor");
        StopCoroutine("EnableColliders");

        collidersContainer.gameObject.SetActive(false);
        GetComponent<Renderer>().enabled = false;
        frames.SetActive(false);
        finishedObject.SetActive(true);
    }

    public override void LoadVariables(PlotData pd)
    {
        base.LoadVariables(pd);

        float[] pillarsGroundHeights = pd.concreteVerts;

        // maxLoadHeight is set before the height-array overload of LoadVariables runs, so the base
        // loader sees this ground's cap.
        maxLoadHeight = maxHeight;
        base.LoadVariables(pillarsGroundHeights);
        if (groups != null)
        {
            if(pillarsGroundHeights != null && maxHeight != 0)
            {
                // Mean fill ratio clamped to 0..1, e.g. heights {1, 2} with maxHeight 2 give (0.5
                // + 1) / 2 = 0.75; the sum starts from percentage's current value.
                for (int i = 0; i < pillarsGroundHeights.Length; i++)
                {
                    percentage += pillarsGroundHeights[i] / maxHeight;
                }
                percentage /= pillarsGroundHeights.Length;
                percentage = Mathf.Clamp01(percentage);
            }
        }
        StopCoroutine("EnableColliders");

        frames.SetActive(true);

        // loaded makes any later EnableColliders run skip its vehicle wait.
        loaded = true;

        JobProgress(percentage);
    }

    /// <summary>
    /// Only reveals frames: with a vehCounter set, it waits one second, tells the player to move
    /// vehicles if any are counted, and polls each second until none remain. After LoadVariables
    /// sets loaded, it does nothing.
    /// </summary>
    IEnumerator EnableColliders()
    {        
        if (!loaded)
        {
            if (vehCounter != null)
            {
                yield return new WaitForSeconds(1f);
                if (vehCounter.count > 0)
                    MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.MOVE_VEHICLES, null, null);

                while (vehCounter.count > 0)
                    yield return new WaitForSeconds(1f);
            }

            frames.SetActive(true);
        }
    }

    IEnumerator FinishAnimation()
    {
        if (isFinishRunning)
            yield break;

        while (!isReady)
        {
            yield return new WaitForEndOfFrame();
        }

        isFinishRunning = true;

        float perc = 0f;
        if (doAnimatedFinish)
        {
            // Each frame raises every group vertex by stepDepthSize * 300, capped at maxHeight.
            // perc is the mean height of each group's first vertex in mesh units, not a 0..1
            // fraction, and the loop ends once it reaches 0.95.
            while (perc < 0.95f)
            {
                perc = 0f;
                for (int i = 0; i < groups.Count; i++)
                {
                    for (int j = 0; j < groups[i].vertsList.Count; j++)
                    {
                        if (verts[groups[i].vertsList[j]].z < maxHeight)
                        {
                            verts[groups[i].vertsList[j]].z = Mathf.Clamp(verts[groups[i].vertsList[j]].z + (stepDepthSize * 300), 0, maxHeight);
                        }
                    }
                    perc += verts[groups[i].vertsList[0]].z;
                }
                perc /= groups.Count;

                mesh.vertices = verts;
                filter.mesh = mesh;

                yield return new WaitForEndOfFrame();
            }
        }

        // Swaps the mesh for the finished model whether or not the animation ran.
        GetComponent<Renderer>().enabled = false;
        frames.SetActive(false);
        finishedObject.SetActive(true);
    }

    /// <summary>
    /// Fills vertsLinks, which must already hold verts.Length entries, with each vertex's triangle
    /// neighbours. Creating the sets yields a frame every loopCount / 3 vertices, e.g. every 100 of
    /// 300, to spread the work over frames.
    /// </summary>
    IEnumerator SetVertsLinksWithTriangles()
    {
        int loopCount = verts.Length;
        List<ushort> prealocationList = new List<ushort>(7);

        for (int i = 0; i < loopCount; i++)
        {
            if (i % (loopCount / 3) == 0)
                yield return new WaitForEndOfFrame();

            vertsLinks[i] = new HashSet<ushort>(prealocationList);
        }

        for (int i = 0; i < triangles.Length; i += 3)
        {
            ushort[] tmpTab = new ushort[3];
            for (int j = 0; j < 3; j++)
            {
                tmpTab[j] = triangles[i + j];
            }

            // For triangle (a, b, c), a gets b and c, b gets a and c, c gets a and b; the HashSet
            // drops neighbours shared by several triangles.
            for (int p = 0; p < tmpTab.Length; p++)
            {
                for (int k = 0; k < tmpTab.Length; k++)
                {
                    if (k == p) continue;
                    vertsLinks[tmpTab[p]].Add(tmpTab[k]);
                }
            }
        }
        // Two more frames pass before isReady releases InitCor and FinishAnimation.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        isReady = true;
    }

    public override float Revers(Vector3 point, Vector3 sourcePosition, float vehilceDropSpeed, ref float radious, Collider hitCollider, float vehicleQuantity = -1)
    {
        // Only hits on a group's BoxCollider are handled; other hits, and hits on a full group,
        // return -1.
        BoxCollider hitBoxCollider = null;
        if (hitCollider is BoxCollider)
            hitBoxCollider = hitCollider as BoxCollider;

        if (hitBoxCollider == null)
            return -1;

        Group hitGroup = new Group();

        for (int i = 0; i < groups.Count; i++)
        {
            if(groups[i].collider == hitBoxCollider)
            {
                hitGroup = groups[i];
                break;
            }
        }

        // A default Group has a null vertsList, which marks that no group owns the hit collider.
        if (hitGroup.vertsList == null)
            return -1;
        
        float processed = 0;
        float depthChange = stepDepthSize * vehilceDropSpeed;

        float tmpCementVerPer = (depthChange * literToMeterConverter) / vertDensityPerSqMeter;

        float val = 0;
        for (int i = 0; i < hitGroup.vertsList.Count; i++)
        {
            // Any vertex already at maxHeight marks the whole group as full.
            if (verts[hitGroup.vertsList[i]].z >= maxHeight)
                return -1;

            // Concrete counts only the height actually gained: with z 1.9, depthChange 0.2 and
            // maxHeight 2, val is 2 and 0.1 * cementAmountPerVert is added.
            val = Mathf.Clamp(verts[hitGroup.vertsList[i]].z + (depthChange), 0, maxHeight);

            processed += (val - verts[hitGroup.vertsList[i]].z) * (cementAmountPerVert);
            verts[hitGroup.vertsList[i]].z = val;
            
        }

        // Assigning the array back is what pushes the edited heights into the rendered mesh.
        mesh.vertices = verts;
        filter.mesh = mesh;

        // GetPercentage also reports progress through JobProgress when a building is set.
        percentage = GetPercentage();

        return processed;
    }

    /// <summary>
    /// Breadth-first walk over vertsLinks from vertIndex that collects one connected component and
    /// its x/y bounds. The start vertex enters checkedVerts only when a neighbour links back to it,
    /// as every vertex of a triangle does.
    /// </summary>
    private Group NewGroup(int vertIndex)
    {
        Group group = new Group();
        group.groupID = groups.Count;

        Queue<ushort> toCheck = new Queue<ushort>();
        toCheck.Enqueue((ushort)vertIndex);

        List<ushort> checkedVerts = new List<ushort>();

        float max_x = float.MinValue;
        float min_x = float.MaxValue;
        float max_y = float.MinValue;
        float min_y = float.MaxValue;

        ushort tmpVertIndex;
        while (toCheck.Count > 0)
        {
            tmpVertIndex = toCheck.Dequeue();

            if (verts[tmpVertIndex].x > max_x) max_x = verts[tmpVertIndex].x;
            if (verts[tmpVertIndex].x < min_x) min_x = verts[tmpVertIndex].x;

            if (verts[tmpVertIndex].y > max_y) max_y = verts[tmpVertIndex].y;
            if (verts[tmpVertIndex].y < min_y) min_y = verts[tmpVertIndex].y;

            foreach (var vert in vertsLinks[tmpVertIndex])
            {
                if(!checkedVerts.Contains(vert))
                {
                    if(!toCheck.Contains(vert))
                        toCheck.Enqueue(vert);
                    checkedVerts.Add(vert);
                }
            }
        }

        Vector3 centrePosition = new Vector3((max_x + min_x) / 2, (max_y + min_y) / 2);
        group.vertsList = checkedVerts;

        int index = 0;
        float dist = float.MaxValue;
        float val = 0;
        // Picks the hit collider whose local position is nearest the bounds centre, matching how
        // GenerateGroupInEditor places each box at its group's centre; on a tie the earlier
        // collider wins.
        for (int i = 0; i < hitColliders.Length; i++)
        {
            val = Vector3.Distance(hitColliders[i].transform.localPosition, centrePosition);
            if (val < dist)
            {
                dist = val;
                index = i;
            }
        }

        group.collider = hitColliders[index];

        Debug.DrawRay(hitColliders[index].transform.position, Vector3.up, Color.blue, 5);

        return group;
    }

    /// <summary>
    /// Samples only the first vertex of each group: groups at heights 1 and 2 with maxHeight 2 give
    /// (0.5 + 1) / 2 = 0.75, clamped to 0..1.
    /// </summary>
    public float GetPercentage()
    {
        float verticleMinPoss = 0;
        for (int i = 0; i < groups.Count; i++)
        {
            verticleMinPoss += verts[groups[i].vertsList[0]].z / maxHeight;
        }
        if (build != null)
            JobProgress(Mathf.Clamp01(verticleMinPoss / groups.Count));
        return Mathf.Clamp01(verticleMinPoss / groups.Count);
    }

    public override void PrepareToPreview()
    {
        base.PrepareToPreview();

        linkVerts = false;
    }

    public override void Preview()
    {
        base.Preview();
        // Set directly because Start does not build adjacency in preview mode, and FinishAnimation
        // waits for this flag.
        isReady = true;
        LockGround();
        GetComponent<Renderer>().enabled = true;
        // Activated before StartCoroutine, which cannot start a coroutine on an inactive
        // GameObject.
        if (!isActiveAndEnabled)
            gameObject.SetActive(true);
        StartCoroutine("FinishAnimation");
    }


    /// <summary>
    /// Editor-time rebuild: reads sharedMesh so no mesh copy is created, builds vertsLinks in one
    /// pass without yielding, then replaces every collider object with one new box per connected
    /// component.
    /// </summary>
    public void GenerateAllGroupsInEditor()
    {
        bool groupExists = false;

        build = GetComponentInParent<Building>();

        if(!preview)
            meshCollider = GetComponent<MeshCollider>();
        filter = gameObject.GetComponent<MeshFilter>();
        mesh = filter.sharedMesh;

        verts = mesh.vertices;
        // Indices are stored as ushort, so the mesh is expected to have at most 65536 vertices.
        triangles = System.Array.ConvertAll(mesh.triangles, n => (ushort)n);

        vertsLinks = new HashSet<ushort>[verts.Length];

        int loopCount = verts.Length;
        List<ushort> prealocationList = new List<ushort>(7);

        for (int i = 0; i < loopCount; i++)
        {
            vertsLinks[i] = new HashSet<ushort>(prealocationList);
        }

        for (int i = 0; i < triangles.Length; i += 3)
        {
            ushort[] tmpTab = new ushort[3];
            for (int j = 0; j < 3; j++)
            {
                tmpTab[j] = triangles[i + j];
            }

            for (int p = 0; p < tmpTab.Length; p++)
            {
                for (int k = 0; k < tmpTab.Length; k++)
                {
                    if (k == p) continue;
                    vertsLinks[tmpTab[p]].Add(tmpTab[k]);
                }
            }
        }

        groups.Clear();

        for (int i = 0; i < hitColliders.Length; i++)
        {
            // DestroyImmediate is needed because Destroy is deferred and not allowed in edit mode.
            if (hitColliders[i] != null)
                DestroyImmediate(hitColliders[i].gameObject);
        }

        hitColliders = new BoxCollider[0];

        for (int i = 0; i < vertsLinks.Length; i++)
        {
            groupExists = false;
            for (int j = 0; j < groups.Count; j++)
            {
                if (groups[j].vertsList.Contains((ushort)i))
                {
                    groupExists = true;
                    break;
                }
            }

            if (groupExists == false)
            {
                Group tmpGroup = GenerateGroupInEditor(i);
                groups.Add(tmpGroup);
            }
        }
    }

    /// <summary>
    /// Same walk as NewGroup, but it creates the group's collider instead of matching one, on a new
    /// object that copies this object's layer and tag.
    /// </summary>
    private Group GenerateGroupInEditor(int vertIndex)
    {
        Group group = new Group();
        group.groupID = groups.Count;
        GameObject go = new GameObject();
        BoxCollider boxCollider = go.AddComponent<BoxCollider>();

        go.layer = gameObject.layer;
        go.tag = gameObject.tag;

        Queue<ushort> toCheck = new Queue<ushort>();
        toCheck.Enqueue((ushort)vertIndex);

        List<ushort> checkedVerts = new List<ushort>();

        float max_x = float.MinValue;
        float min_x = float.MaxValue;
        float max_y = float.MinValue;
        float min_y = float.MaxValue;

        ushort tmpVertIndex;
        while (toCheck.Count > 0)
        {
            tmpVertIndex = toCheck.Dequeue();

            if (verts[tmpVertIndex].x > max_x) max_x = verts[tmpVertIndex].x;
            if (verts[tmpVertIndex].x < min_x) min_x = verts[tmpVertIndex].x;

            if (verts[tmpVertIndex].y > max_y) max_y = verts[tmpVertIndex].y;
            if (verts[tmpVertIndex].y < min_y) min_y = verts[tmpVertIndex].y;

            foreach (var vert in vertsLinks[tmpVertIndex])
            {
                if (!checkedVerts.Contains(vert))
                {
                    if (!toCheck.Contains(vert))
                        toCheck.Enqueue(vert);
                    checkedVerts.Add(vert);
                }
            }
        }

        // The box spans the component's x extent and y extent on its local x and z, is 0.1 thick,
        // and sits at the bounds centre under collidersContainer.
        boxCollider.size = new Vector3(max_x - min_x, 0.1f, max_y - min_y);
        boxCollider.center = Vector3.zero;
        go.transform.SetParent(collidersContainer);
        go.transform.localPosition = new Vector3((max_x + min_x)/2, (max_y + min_y)/2, 0);
        // Appending keeps hitColliders in group order and its length equal to the group count that
        // InitCor checks.
        List<BoxCollider> hitGroudsList = new List<BoxCollider>(hitColliders);
        hitGroudsList.Add(boxCollider);
        hitColliders = hitGroudsList.ToArray();

        group.vertsList = checkedVerts;
        group.collider = boxCollider;
        return group;
    }
}
