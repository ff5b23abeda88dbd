/*
 * Turns one ground mesh into crushed terrain and piles debris on a second ground, otherGround, as
 * the player bulldozes. Init chooses the RollingGround that will later flatten the debris and
 * registers it in otherGround's list. Crush is called per hit: it lowers linked vertices near the
 * hit, paints them and their neighbours, raises the matching vertices on otherGround and reports
 * the crushed share as progress. When skipped, Finish adds random debris up to the required share
 * and then hands the debris count and vertex list to the rolling ground. LoadVariables rebuilds
 * both meshes from saved heights and starts LoadCracks to recolour the crack edges once the ground
 * is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulldozingGround : PartingGround
{
    public BuildingGround otherGround; // ground to bulldoze
    public RollingGround rolling;
    public float maxDebrieHeight = 0.4f;
    /// <summary>
    /// A single enumerator field reused by every loop over vertex link sets.
    /// </summary>
    HashSet<ushort>.Enumerator enumerator;

    /// <summary>
    /// Counted the first time each otherGround vertex gets debris; Finish compares it with this
    /// ground's vertex count.
    /// </summary>
    public ushort changedVertsInOther; // morphbuilding progress
    /// <summary>
    /// Counted once per vertex, the first time it turns red.
    /// </summary>
    public ushort crushedVerts; // morphbuilding progress

    /// <summary>
    /// Indices in otherGround that received debris; Finish passes this same list to the rolling
    /// ground.
    /// </summary>
    List<ushort> changedVertsList;

    /// <summary>
    /// Requires build to be set; the base Init runs before otherGround is flagged.
    /// </summary>
    public override void Init()
    {
        if(otherGround == null)
        {
            otherGround = build.ground;
        }

        base.Init();
        otherGround.initGround = true;

        // first call and intialize
        if (otherGround.rollingGround == null || otherGround.rollingGround.Count == 0 || otherGround is BuildingGroundProxy)
        {
            // A missing or empty list, or a proxy ground, uses the build's own RollingGround,
            // which is added to the list only once.
            rolling = build.GetComponentInChildren<RollingGround>();

            if (otherGround.rollingGround == null)
            {
                otherGround.rollingGround = new List<RollingGround>();
            }

            if (!otherGround.rollingGround.Contains(rolling))
            {
                otherGround.rollingGround.Add(rolling);
            }
        }

        // next time finding nearest
        else 
        {
            // Otherwise the first registered rolling ground within build.size of this task is
            // reused; if none is that close, the build's own is used.
            for (int i = 0; i < otherGround.rollingGround.Count; i++)
            {
                if (Vector3.Distance(otherGround.rollingGround[i].transform.position, transform.position) < build.size)
                {
                    rolling = otherGround.rollingGround[i];
                    break;
                }
            }

            // if there is not rolling near, make a new one
            if(this.rolling == null)
            {
                rolling = build.GetComponentInChildren<RollingGround>();

                if (!otherGround.rollingGround.Contains(rolling))
                {
                    otherGround.rollingGround.Add(rolling);
                }
            }
        }

        this.rolling.initWholeGround = false;

        // Created once and kept across later Init calls.
        if (changedVertsList == null)
        {
            changedVertsList = new List<ushort>();
        }
    }

    /// <summary>
    /// Called per bulldozer contact with the world hit point, and returns true when at least one
    /// vertex was lowered. range is compared with the 3D distance in this ground's local space.
    /// </summary>
    public bool Crush(Vector3 worldSpacePosition, MeshCollider hitMeshCollider, float range = 0.5f, float crushingSpeed = 0.3f)
    {
        Vector3 position = transform.InverseTransformPoint(worldSpacePosition);
        // Element 0 of the result bounds the loop and the indices start at element 1, so a length
        // of 1 means no vertices were found and nothing happens.
        int[] closestVerts = GetClosestIndexes2D(position, hitMeshCollider, false);

        Queue<ushort> queueAlreadyCrushed = new Queue<ushort>();
        Queue<ushort> queueToCrush = new Queue<ushort>();

        HashSet<ushort> indexMap = new HashSet<ushort>();

        // for check if crushed

        bool crushed = false;

        // dodowanie najbliższych wierzchołków
        if (closestVerts.Length > 1)
        {
            // Seed vertices only start the search; a seed is crushed only when it is reached as a
            // neighbour within range.
            for (int i = 1; i < closestVerts[0]; i++)
            {
                queueToCrush.Enqueue((ushort)closestVerts[i]);
            }

            while (queueToCrush.Count > 0)
            {
                ushort currentIndex = queueToCrush.Dequeue();

                // Breadth-first search over vertex links: a neighbour within range is both crushed
                // and expanded, while its own closest vertices are crushed without being expanded.
                // indexMap keeps each vertex in the queues only once.
                enumerator = vertsLinks[currentIndex].GetEnumerator();

                while (enumerator.MoveNext())
                {
                    if (!indexMap.Contains(enumerator.Current))
                        if (Vector3.Distance(position, verts[enumerator.Current]) < range)
                        {
                            queueAlreadyCrushed.Enqueue(enumerator.Current);
                            queueToCrush.Enqueue(enumerator.Current);
                            indexMap.Add(enumerator.Current);

                            closestVerts = GetClosestIndexes2D(verts[enumerator.Current], hitMeshCollider, false);

                            for (int j = 1; j < closestVerts[0]; j++)
                            {
                                if (!indexMap.Contains((ushort)closestVerts[j]))
                                {
                                    queueAlreadyCrushed.Enqueue((ushort)closestVerts[j]);
                                    indexMap.Add((ushort)closestVerts[j]);
                                }
                            }
                        }
                }
            }

            


            while (queueAlreadyCrushed.Count > 0)
            {
                ushort index = queueAlreadyCrushed.Dequeue();

                //too low
                if (verts[index].z <= 0)
                {
                    // Vertices at or below zero are left alone and do not count as crushed.
                    continue;
                }

                enumerator = vertsLinks[index].GetEnumerator();

                crushed = true;
                // Each hit lowers a vertex by crushingSpeed with a floor of -0.1, so z = 0.2 at
                // the default 0.3 becomes -0.1.
                verts[index].z = Mathf.Clamp(verts[index].z - crushingSpeed, -0.1f, 5f);

                // set collider to be updated
                collidersToUpdate.Add((ushort)GetFragmentIndex(verts[index]));

                // if was not crushed
                if (vertColors[index] != Color.red)
                {
                    // Red marks a crushed vertex, so each vertex adds to crushedVerts only once.
                    crushedVerts++; // morphbuilding progress

                    vertColors[index] = Color.red;
                }

                // lighting neighbours
                if (vertsLinks != null && vertsLinks[enumerator.Current] != null)
                {
                    // Uncrushed white neighbours turn blue to show the crack edge; red and blue
                    // ones keep their colour.
                    while (enumerator.MoveNext())
                    {
                        // crushed should not "light"
                        if (vertColors[enumerator.Current] == Color.white)
                            vertColors[enumerator.Current] = Color.blue;
                    }
                }

                // Each crushed vertex maps to the nearest otherGround vertex, where the debris is
                // piled.
                ushort currentIndexInOtherGround = (ushort)otherGround.GetClosestIndex2D(transform.TransformPoint(verts[index]), hitMeshCollider);

                if (otherGround.verts[currentIndexInOtherGround].z == 0)
                {
                    changedVertsInOther++; // morphbuilding progress
                }
                otherGround.vertColors[currentIndexInOtherGround] = Color.red;
                // Debris grows by maxDebrieHeight * crushingSpeed / 0.5 per hit and is capped at
                // maxDebrieHeight: 0.4 * 0.6 = 0.24, so a second hit reaches the 0.4 cap.
                otherGround.verts[currentIndexInOtherGround].z = Mathf.Clamp(otherGround.verts[currentIndexInOtherGround].z + maxDebrieHeight * (crushingSpeed / 0.5f), 0, maxDebrieHeight);

                //dla roolowania
                if (!changedVertsList.Contains(currentIndexInOtherGround))
                {
                    changedVertsList.Add(currentIndexInOtherGround);
                }
            }


            // Meshes and colliders are rebuilt only when something changed.
            if (crushed)
            {
                UpdateMesh();
                otherGround.UpdateMesh(true);
                UpdateColliders(false);
            }

            if (build != null)
            {
                // Progress is the crushed share of this ground: 150 of 600 vertices gives 0.25.
                JobProgress((float)crushedVerts / (float)verts.Length);
            }
        }

        return crushed;
    }

    /// <summary>
    /// Pushes verts and vertColors into the mesh and sets hasChanges, and does nothing when there
    /// is no mesh. Index buffers are optimized only outside preview.
    /// </summary>
    public void UpdateMesh()
    {

        if (mesh == null)
        {
            return;
        }

        mesh.vertices = verts;
        mesh.colors32 = vertColors;

        if (!preview)
        {
            mesh.OptimizeIndexBuffers();
        }

        filter.mesh = mesh;

        hasChanges = true;
    }

    /// <summary>
    /// When skipped, adds random debris until the required share is met before finishing.
    /// </summary>
    public override void Finish(bool skippded = false)
    {
        // skipping given procent of ground
        if (skippded)
        {
            // percent (where 1 == 100% from 0.01f == 1%) - how much we skip
            float skipPercent = monotask.minRequiredPercent;
            // indexMap starts empty, so every vertex index goes into indexList.
            HashSet<int> indexMap = new HashSet<int>();
            int index = 0, i = 0;
            List<int> indexList = new List<int>();

            for (int j = 0; j < verts.Length; j++)
            {
                if (indexMap.Contains(j))
                {
                    continue;
                }

                indexList.Add(j);
            }

            // Stops at the required share or when the candidates run out: with 600 vertices and
            // minRequiredPercent 0.5, debris is added until 300 otherGround vertices are counted.
            while ((float)changedVertsInOther / (float)verts.Length < skipPercent && indexList.Count > 0)
            {
                i = UnityEngine.Random.Range(0, indexList.Count - 1);
                if (i >= indexList.Count) { break; }
                index = indexList[i];
                // Removing each pick means each vertex is tried at most once.
                indexList.RemoveAt(i);

                ushort currentInOtherGround = (ushort)otherGround.GetClosestIndex2D(transform.TransformPoint(verts[index]), null);

                if (otherGround.verts[currentInOtherGround].z == 0)
                {
                    // Flat otherGround vertices with fewer than 5 links are left flat.
                    if(otherGround.vertsLinks[currentInOtherGround].Count < 5)
                    {
                        continue;
                    }

                    changedVertsInOther++;
                    otherGround.vertColors[currentInOtherGround] = Color.red;
                    // Random height in [0, maxDebrieHeight).
                    otherGround.verts[currentInOtherGround].z = UnityEngine.Random.Range(0, maxDebrieHeight);

                    //dla rolowania
                    changedVertsList.Add(currentInOtherGround);
                    indexMap.Add(index);
                }
            }

            otherGround.UpdateMesh(true);
        }


        // base.Finish always gets false, because the skip handling was done above.
        base.Finish(false);

        rolling.readMesh = false;
        rolling.initWholeGround = false;
        // The rolling ground gets the count and the same list object, not a copy.
        rolling.changedVerts = changedVertsInOther;
        rolling.changedVertsList = changedVertsList;
    }

    /// <summary>
    /// Rebuilds both grounds from saved data: pd.groundVerts for otherGround heights,
    /// pd.bulldozingGroundVerts for this ground and pd.amountToRoll for the debris count.
    /// </summary>
    public override void LoadVariables(PlotData pd)
    {
        base.LoadVariables(pd);

        int verts = otherGround.verts.Length;

        //Dla rolowania
        this.changedVertsInOther = pd.amountToRoll;
        this.changedVertsList = new List<ushort>();

        Vector3 position = otherGround.transform.InverseTransformPoint(transform.position);

        // Every otherGround vertex is reset to 0 first, so only saved positive heights remain, as
        // red debris.
        for (ushort i = 0; i < verts; i++)
        {
            otherGround.verts[i].z = 0;

            if (pd.groundVerts[i] > 0)
            {
                otherGround.verts[i].z = pd.groundVerts[i];
                otherGround.vertColors[i]= Color.red;

                // Only debris within build.size of this task, measured in otherGround's local
                // space, goes into the rolling list, which is then locked on otherGround.
                if(Vector3.Distance(position, otherGround.verts[i]) < build.size)
                {
                    this.changedVertsList.Add(i);
                }
            }
            else
            {
                otherGround.vertColors[i] = Color.white;
            }
        }

        otherGround.UpdateMesh();
        otherGround.LockGround(changedVertsList);

        verts = this.verts.Length;

        // A vertex whose height differs from the save takes the saved height and counts as
        // crushed; vertices that match are painted white.
        for (int i = 0; i < verts; i++)
        {
            if (this.verts[i].z != pd.bulldozingGroundVerts[i])
            {
                this.verts[i].z = pd.bulldozingGroundVerts[i];
                this.vertColors[i] = Color.red;
                this.crushedVerts++; // morphbuilding progress
            }
            else
            {
                this.vertColors[i] = Color.white;
            }
        }

        UpdateMesh();
        UpdateColliders();
        
        // Crack colours need the ground to be ready, so they are rebuilt in a coroutine.
        StartCoroutine("LoadCracks");
        if(build != null)
        {
            JobProgress((float)crushedVerts / (float)this.verts.Length);
        }
    }

    bool loadingCracks = false;
    /// <summary>
    /// Waits for isReady, then rebuilds the crack colours: each red vertex turns its non-red
    /// neighbours blue, and any vertex that is neither red nor blue becomes white. While the flag
    /// is set, later calls return at once.
    /// </summary>
    IEnumerator LoadCracks()
    {
        if (loadingCracks)
        {
            yield break;
        }

        loadingCracks = true;

        while (!this.isReady)
        {
            yield return new WaitForEndOfFrame();
        }

        for (int i = 0; i < verts.Length; i++)
        {
            if (vertColors[i] == Color.red)
            {
                enumerator = vertsLinks[i].GetEnumerator();

                if (vertsLinks != null && vertsLinks[i] != null)
                {
                    while (enumerator.MoveNext())
                    {
                        if (vertColors[enumerator.Current] != Color.red)
                        {
                            vertColors[enumerator.Current] = Color.blue;
                        }
                    }
                }

                continue;
            }

            if (vertColors[i] != Color.blue)
            {
                vertColors[i] = Color.white;
            }
        }

        UpdateMesh();
    }
}
