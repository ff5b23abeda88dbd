/*
 * Building task that has the ground vertices inside a building's square footprint rolled flat. On
 * fresh initialisation it raises footprint vertices by small random heights, tints them and locks
 * them on the ground. The Roll methods flood-fill from a touched vertex through connected raised
 * vertices inside a trigger's bounds and flatten them. They count the flattened vertices in rolled
 * and report rolled over changedVerts as job progress. Finish flattens and whitens what is left
 * and unlocks or relocks the vertices, and LoadData rebuilds the same state from saved per-vertex
 * heights.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RollingGround : BuildingTask
{
    [Header("RollingGround")]
    public BuildingGround ground;
    /// <summary>
    /// Vertices flattened so far; the numerator of job progress.
    /// </summary>
    public ushort rolled;
    public Color unrolledTintColor = new Color32(200, 200, 200, 255);
    float height;
    /// <summary>
    /// Vertices this task covers; the denominator of job progress.
    /// </summary>
    public ushort changedVerts;

    float limitX;
    float limitY;

    [Range(0f, 1f)]
    public float maxOffset = 0.2f;

    [Range(0f, 1f)]
    public float minOffset = 0.01f;

    /// <summary>
    /// Footprint vertices this task manages. The triangle-based Roll ignores hits outside this
    /// list, and locking, unlocking and Finish all work on it.
    /// </summary>
    public List<ushort> changedVertsList;
    /// <summary>
    /// Captured from the ground before locking, so Finish can return the vertices to the same
    /// state.
    /// </summary>
    bool isGroundInteractable = true;

    public bool initWholeGround = true;

    public bool readMesh = true;

    /// <summary>
    /// Scratch collections reused across Roll calls and cleared at the start of each call.
    /// </summary>
    HashSet<int> used;
    List<ushort> vertsList;

    public float rolledQuantity;

    HashSet<ushort>.Enumerator en;
    Queue<ushort> vertsQueue;

    public bool showVerts = false;
    public Color col;

    private void Start()
    {
        // Debug colour for showVerts, taken from the fractional parts of the object's x and z.
        col = new Color(transform.position.x % 1f, 1f, transform.position.z % 1f, 1f);
    }

    public override void Init()
    {
        // Falls back to the building's ground when none is assigned.
        if (ground == null)
            ground = build.ground;

        if (ground != null && !ground.rollingGround.Contains(this))
            ground.rollingGround.Add(this);

        if (changedVertsList == null)
            changedVertsList = new List<ushort>();

        base.Init();
        // initWholeGround raises the ground afresh, while readMesh only collects footprint
        // vertices as they stand. Both coroutines are started by name.
        if(initWholeGround)
        {
            StartCoroutine("InitCoroutine");
        }
        else if(readMesh)
        {
            StartCoroutine("ReadMeshCoroutine");
        }
        ground.initGround = true;
    }

    IEnumerator InitCoroutine()
    {
        // Waits frame by frame until the ground has vertices and is ready.
        while (ground.verts.Length == 0 || ground.isReady == false)
        {
            yield return new WaitForEndOfFrame();
        }

        // Skipped when saved data was already applied or the building is loading, because LoadData
        // restores the vertices in that case.
        if (loaded || (build != null) && build.loading)
        {
            yield break;
        }

        // Read before LockGround below, so it records the ground's state before this task.
        isGroundInteractable = ground.IsUnlocked(ushort.MaxValue);

        limitX = ground.boundsExtentX;
        limitY = ground.boundsExtentY;

        Vector3 tranPos = ground.transform.InverseTransformPoint(transform.position);
        Vector3 newBounds = new Vector3(build.size, build.size, 0);
        for (ushort i = 0; i < ground.verts.Length; i++)
        {
            if (ContainsVert(i))
            {
                // Footprint vertices inside the bounds extents rise by a random amount between
                // minOffset and maxOffset (0.01–0.2 by default) and join the list. Those outside
                // are set flat but still tinted.
                if (Mathf.Abs(ground.verts[i].x) < limitX && Mathf.Abs(ground.verts[i].y) < limitY)
                {
                    ground.verts[i].z += Random.Range(minOffset, maxOffset);

                    if (!changedVertsList.Contains(i))
                        changedVertsList.Add(i);
                }
                else
                {
                    ground.verts[i].z = 0;
                }

                ground.vertColors[i] = unrolledTintColor;
            }
        }

        changedVerts = (ushort)changedVertsList.Count;

        ground.LockGround(changedVertsList);

        ground.UpdateMesh(true);
        if (build != null)
        {
            // An empty footprint counts as complete; otherwise progress is rolled over
            // changedVerts, e.g. 30 of 120 gives 0.25.
            if (changedVerts == 0)
            {
                JobProgress(1f);
            }
            else
            {
                JobProgress((float)rolled / (float)changedVerts);
            }
        }
    }

    IEnumerator ReadMeshCoroutine()
    {
        Vector3 tranPos = ground.transform.InverseTransformPoint(transform.position);
        
        yield return new WaitForEndOfFrame();
        // Every footprint vertex is added, with no height or extents check, so flat vertices also
        // count in changedVerts.
        for (ushort i = 0; i < ground.verts.Length; i++)
        {
            if (ContainsVert(i))
            {
                if (changedVertsList.Contains(i) == false)
                {
                    changedVertsList.Add(i);
                }
            }
        }
        changedVerts = (ushort)changedVertsList.Count;
        if (build != null)
        {
            if (changedVerts == 0)
            {
                JobProgress(1f);
            }
            else
            {
                JobProgress((float)rolled / (float)changedVerts);
            }
        }
    }

    public float Roll(int triangle, Vector3 position, MeshCollider col, Bounds bounds, Transform trigger)
    {
        // Maps the hit triangle to a mesh vertex. Vertices outside this task's list return 0 with
        // nothing changed.
        int world = ground.TranslateColliderVertToMesh(triangle, position, col);

        if (changedVertsList.Contains((ushort)world) == false)
        {
            return 0;
        }

        if (used == null)
        {
            used = new HashSet<int>();
        }
        else
        {
            used.Clear();
        }

        if (vertsList == null)
        {
            vertsList = new List<ushort>();
        }
        else
        {
            vertsList.Clear();
        }

        if (vertsQueue == null)
        {
            vertsQueue = new Queue<ushort>();
        }
        else
        {
            vertsQueue.Clear();
        }

        // The fill starts from the hit vertex's neighbours rather than the vertex itself.
        en = ground.vertsLinks[world].GetEnumerator();
        while (en.MoveNext())
        {
            vertsQueue.Enqueue(en.Current);
        }
        vertsList.AddRange(ground.vertsLinks[world]);
        ushort actualVert;
        int iterations = 0;
        height = 0;
        while (vertsQueue.Count > 0)
        {
            actualVert = vertsQueue.Dequeue();
            iterations++;
            // used stops a vertex being processed twice when several neighbours enqueue it.
            if (used.Contains(actualVert))
            {
                continue;
            }
            used.Add(actualVert);

            // The vertex goes from ground space to world space, then into the trigger's local
            // space, for the bounds test. Vertices outside the bounds or already flat are skipped
            // without enqueuing their neighbours, so the fill stops at those edges.
            if (!bounds.Contains(trigger.InverseTransformPoint(ground.transform.TransformPoint(ground.verts[actualVert]))) || ground.verts[actualVert].z <= 0)
                continue;

            // Heights are summed before flattening. Three raised vertices of 0.1, 0.15 and 0.05
            // give height 0.3, add 3 to rolled and return 0.3 times heightToQuantityCoversion.
            height += ground.verts[actualVert].z;
            ground.verts[actualVert].z = 0;
            ground.vertColors[actualVert] = Color.white;
            rolled++;

            en = ground.vertsLinks[actualVert].GetEnumerator();
            while (en.MoveNext())
            {
                if (used.Contains(en.Current) == false)
                {
                    vertsQueue.Enqueue(en.Current);
                }
            }
        }
        // The mesh is rebuilt and progress reported only when something was flattened.
        if (height != 0)
        {
            iterations = ground.GetColliderIndex(col);
            ground.UpdateMesh(true);
            if (build != null)
            {
                JobProgress((float)rolled / (float)changedVerts);
            }
        }
        // The returned amount is also added to the running rolledQuantity total.
        rolledQuantity += height * ground.heightToQuantityCoversion;
        return height * ground.heightToQuantityCoversion;
    }

    /// <summary>
    /// Starts from the vertex nearest the position and doesn't consult changedVertsList, so any
    /// raised vertex reachable inside the bounds is flattened. Returns 0 while the ground has no
    /// links or isn't ready.
    /// </summary>
    public float Roll(Vector3 position, MeshCollider col, Bounds bounds, Transform trigger)
    {
        int index = ground.GetClosestIndex(position, col);

        if ((ground.vertsLinks == null) || (ground.vertsLinks.Length == 0) || (ground.isReady == false))
        {
            return 0;
        }

        if (used == null)
        {
            used = new HashSet<int>();
        }
        else
        {
            used.Clear();
        }

        if (vertsList == null)
        {
            vertsList = new List<ushort>();
        }
        else
        {
            vertsList.Clear();
        }

        if (vertsQueue == null)
        {
            vertsQueue = new Queue<ushort>();
        }
        else
        {
            vertsQueue.Clear();
        }

        // A vertex with no link set yields 0.
        if(ground.vertsLinks[index] == null)
        {
            return 0;
        }

        en = ground.vertsLinks[index].GetEnumerator();
        while (en.MoveNext())
        {
            vertsQueue.Enqueue(en.Current);
        }
        vertsList.AddRange(ground.vertsLinks[index]);
        height = 0;
        while (vertsQueue.Count > 0)
        {
            ushort actualVert = vertsQueue.Dequeue();
            if (used.Contains(actualVert))
            {
                continue;
            }

            used.Add(actualVert);
            if (!bounds.Contains(trigger.InverseTransformPoint(ground.transform.TransformPoint(ground.verts[actualVert]))) || ground.verts[actualVert].z <= 0)
                continue;

            height += ground.verts[actualVert].z;
            if (ground.verts[actualVert].z != 0)
            {
                ground.verts[actualVert].z = 0;
                rolled++;
                ground.vertColors[actualVert] = Color.white;
            }
            en = ground.vertsLinks[actualVert].GetEnumerator();
            while (en.MoveNext())
            {
                if (used.Contains(en.Current) == false)
                {
                    vertsQueue.Enqueue(en.Current);
                }
            }
        }
        if (height > 0)
        {
            index = ground.GetColliderIndex(col);
            ground.UpdateMesh(true);
            if (build != null)
            {
                JobProgress((float)rolled / (float)changedVerts);
            }
        }

        rolledQuantity += height *ground.heightToQuantityCoversion;
        return height * ground.heightToQuantityCoversion;
    }
    public override void Finish(bool skippded = false)
    {
        base.Finish(false);
        // Leftover vertices are forced flat and white only when this task is the building's
        // current one; a vertex still raised but already white keeps its height.
        if (build.currentTask.task == this)
        {
            int i = changedVertsList.Count;
            for (int j = 0; j < i; j++)
            {
                if (ground.verts[changedVertsList[j]].z > 0 && ground.vertColors[changedVertsList[j]] != Color.white)
                    ground.verts[changedVertsList[j]].z = 0;

                ground.vertColors[changedVertsList[j]] = Color.white;
            }
        }

        // Restores the lock state recorded by InitCoroutine or LoadData.
        if (isGroundInteractable)
            ground.UnlockGround(changedVertsList);
        else
        {
            ground.LockGround(changedVertsList);
        }
        // Set to the full count so any later progress reads as complete.
        rolled = (ushort)changedVertsList.Count;
        if (ground.isReady)
        {
            ground.UpdateMesh(true);
        }

    }

    public override void LoadVariables(PlotData pd)
    {
        // The rolled total comes from saved stats before the base class loads its own variables.
        rolledQuantity = pd.stats.dirtRolled;
        base.LoadVariables(pd);
        StartCoroutine("LoadData", pd);
    }

    IEnumerator LoadData(PlotData pd)
    {
        while (ground.isReady == false)
        {
            yield return new WaitForEndOfFrame();
        }

        isGroundInteractable = ground.IsUnlocked(ushort.MaxValue);

        limitX = ground.boundsExtentX;
        limitY = ground.boundsExtentY;

        int length = ground.verts.Length;
        // Replaced below by the rebuilt list's count.
        changedVerts = pd.amountToRoll;
        Vector3 tranPos = ground.transform.InverseTransformPoint(transform.position);

        for (ushort i = 0; i < length; i++)
        {
            if (ContainsVert(i))
            {
                // A saved height above 0 is restored and tinted as unrolled. A zero or missing
                // saved height means the vertex is flattened and whitened, and it is counted in
                // rolled only if inside the bounds extents.
                if (pd.groundVerts != null && pd.groundVerts.Length > 0 && (pd.groundVerts[i] > 0))
                {
                    ground.verts[i].z = pd.groundVerts[i];
                    ground.vertColors[i] = unrolledTintColor;
                    if (changedVertsList.Contains(i) == false)
                    {
                        changedVertsList.Add(i);
                    }
                }
                else
                {
                    ground.vertColors[i] = Color.white;
                    ground.verts[i].z = 0;
                    if(Mathf.Abs(ground.verts[i].x) < limitX && Mathf.Abs(ground.verts[i].y) < limitY)
                    {
                        rolled++;
                        if (changedVertsList.Contains(i) == false)
                            changedVertsList.Add(i);
                    }
                }
            }
        }

        ground.LockGround(changedVertsList);

        changedVerts = (ushort)changedVertsList.Count;
        ground.UpdateMesh(true);
        if (build != null)
        {
            if (changedVerts == 0)
            {
                JobProgress(1f);
            }
            else
            {
                JobProgress((float)rolled / (float)changedVerts);
            }
        }
        // Set last; if InitCoroutine finishes waiting after this, it returns without re-raising
        // the ground.
        loaded = true;
    }

    void Update()
    {
        if(showVerts)
        {
            // Draws a short upward ray at each managed vertex for 0.1 s in the debug colour.
            for(int i =0; i < changedVertsList.Count; i++)
            {
                Debug.DrawRay(ground.transform.TransformPoint(ground.verts[changedVertsList[i]]), Vector3.up, col, 0.1f);
            }
        }
    }

    /// <summary>
    /// True when the vertex lies strictly within build.size of this object's position on the
    /// ground's local x and y axes, z being height. This gives a square 2·size wide: position (10,
    /// 5) with size 3 accepts x in (7, 13) and y in (2, 8).
    /// </summary>
    bool ContainsVert(int index)
    {
        if (ground != null)
        {
            Vector3 tranPos = ground.transform.InverseTransformPoint(transform.position);

            Vector3 vertPos = ground.verts[index];

            if (vertPos.x < (tranPos.x + build.size) && vertPos.y < (tranPos.y + build.size) && vertPos.x > (tranPos.x - build.size) && vertPos.y > (tranPos.y - build.size))
            {
                return true;
            }
        }
        return false;
    }
}
