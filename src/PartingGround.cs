/*
 * Splits a ground mesh into a grid of square fragments, each with its own dynamic mesh and
 * optionally its own MeshCollider, so a height change only rebuilds the colliders of the fragments
 * that hold it. Start sizes the grid from the mesh bounds, builds vert links from groundData or
 * over several frames from the triangles, and calls AssignVerts to sort verts and triangles into
 * fragments; GenerateMeshColliders then waits for didWorkerFinish, builds the fragment meshes and
 * refreshes every collider. When readGroundSO is set and groundData is not overridable, the sorted
 * data is read from it; otherwise it is computed and, where groundData exists, saved into it.
 * Fragments are named by packed ushort ids that the lookup methods decode to find the vert nearest
 * a hit. Callers queue ids in collidersToUpdate and then call UpdateColliders.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Linq;

/// <summary> You can access current verts via verts variable. Changing will not refresh the colliders.
/// Modificate them manualy using UpdateColliders(bool updateAllColliders) method, or read actual mesh object it contains </summary>
public class PartingGround : Ground {

    /// <summary> Contains verts that are available for digging </summary>
    [HideInInspector]
    public HashSet<ushort> diggableVerts;

    /// <summary>
    /// Scriptable object with values that can be read from,
    /// or overriden in case of using editor
    /// Values are stored in arrays [points, verts, isDiggable]
    /// </summary>
    public GroundData groundData;

    /// <summary>
    /// True: Only the verts that are in diggableVerts collection will be linked
    /// </summary>
    public bool linkOnlyDiggable;

    #region PartingGround
    [HeaderAttribute("MeshColliders generation")]
    /// <summary> Turn off to use single MeshCollider instead of multiple </summary>
    public bool usePartingSystem;

    /// <summary> Collider updates [/assigns] all mesh elements </summary>
    public bool updateAllColliders;

    public float eventSendingInterval = 1f;
    public bool generateMultipleColliders = true;
    /// <summary>
    /// Fragment count along the shorter mesh axis; Start multiplies it for the longer axis, so the
    /// grid is howManyPartsX by howManyPartsY.
    /// </summary>
    [Range(0, 15)]
    public int howManyParts = 3;
    /// <summary>
    /// Defaults only; Start overwrites both from howManyParts and the mesh bounds before any grid
    /// array is allocated.
    /// </summary>
    protected int howManyPartsX = 3;
    protected int howManyPartsY = 3;
    /// <summary> Indexes of verts that are in chosen fragments of mesh </summary>
    [HideInInspector]
    public System.Collections.Generic.List<ushort>[,] points;
    /// <summary> Overlapping verts in mesh fragments </summary>
    [HideInInspector]
    public System.Collections.Generic.List<ushort>[,] trianglesOther;
    [HideInInspector]
    public Mesh[,] meshes;
    [HideInInspector]
    public Vector3 center;
    [HideInInspector]
    public int ind;
    protected BackgroundWorker bw;
    /// <summary>
    /// One MeshCollider per fragment, indexed [x, y]; it stays null unless
    /// generateMultipleColliders is set, which GetColliderIndex and UpdateColliders check.
    /// </summary>
    protected MeshCollider[,] mc1;
    float startTime;
    private Vector3 vec;
    public bool readGroundSO = true;
    public bool updateOneColliderPerFrame;
    /// <summary>
    /// Edge length of one square fragment cell in local units, shared by both axes.
    /// </summary>
    protected float partLenght;
    /// <summary>
    /// Square root of the vert count; boundsDivSqrt is derived from it and is the margin by which
    /// AssignVerts widens each cell.
    /// </summary>
    private float vertsSQRT;
    private float boundsDivSqrt;
    /// <summary>
    /// Moving cell cursors for AssignVerts, reset from the const copies for every vert.
    /// </summary>
    private float startPoint;
    private float constStartPoint;
    private float constStartPointY;
    public bool didWorkerFinish;
    /// <summary>
    /// Copy of mesh.triangles used only by AssignVerts, which empties it when done.
    /// </summary>
    private int[] tri;
    public HashSet<ushort>[] coliderIndex;
    public BoxCollider passiveCollider;
    /// <summary>
    /// Packed fragment ids (see PartIndexesIntoUshort) whose colliders must be rebuilt;
    /// UpdateColliders consumes and clears it, and Start creates it only outside preview.
    /// </summary>
    public HashSet<ushort> collidersToUpdate;
    public UnityEngine.Color32[] vertColors;
    private float partWeidth;
    private float boundsDivSqrtY;
    private float startPointU;
    [HideInInspector]
    public float boundsExtent;
    public float boundsExtentX;
    public float boundsExtentY;
    private bool readGroundChanged;

    /// <summary>
    /// Scratch result shared by the lookup methods and UpdateColliders: Key is y, Value is x.
    /// </summary>
    protected KeyValuePair<ushort, ushort> decodePartIndex;
    public GameObject colliderContainer;
    public bool fillDiggableVerts;
    /// <summary>
    /// Buffer reused across fragments in UpdateColliders, reallocated only when a fragment's vert
    /// count differs from its length.
    /// </summary>
    protected Vector3[] vectorsColliderUpdateArray;
    private HashSet<ushort>.Enumerator colliderUpdateEnumerator;
    #endregion

    /// <summary>
    /// Runs Setup, then gives every vert a white color when vertColors is missing or shorter than
    /// verts; Init repeats the same check after base.Init.
    /// </summary>
    protected virtual void Awake() {
        defaultLayer = gameObject.layer;
        Setup();
        if (vertColors == null || vertColors.Length < verts.Length) {
            vertColors = new Color32[mesh.vertices.Length];
            for (int i = 0; i < vertColors.Length; i++) {
                vertColors[i] = Color.white;
            }
        }
    }

    public override void Init() {
        base.Init();
        if (vertColors == null || vertColors.Length < verts.Length) {
            vertColors = new Color32[mesh.vertices.Length];
            for (int i = 0; i < vertColors.Length; i++) {
                vertColors[i] = Color.white;
            }
        }
    }
    /// <summary>
    /// Prepare object to use.
    /// Loads builds from file if exists,
    /// or generates colliders if there are no predefined builds
    /// </summary>
    protected virtual void Start() {
        if (!initGround) return;
        // Done before the preview check, so the passive collider is off whenever multiple
        // colliders are requested, even in preview.
        if (passiveCollider != null && generateMultipleColliders) {
            passiveCollider.enabled = false;
        }

        // Preview stops here, so collidersToUpdate, the grid and the colliders are never created.
        if (preview) return;
        collidersToUpdate = new HashSet<ushort>();

        if (diggableVerts == null)
            diggableVerts = new HashSet<ushort>();
        vertsSQRT = Mathf.Sqrt(verts.Length);
        // The shorter axis gets howManyParts cells and the longer one a whole multiple of it.
        // Example: extents 10 by 25 with howManyParts 3 give boundsExtent 10, howManyPartsX 3 and
        // howManyPartsY 3 * ceil(2.5) = 9.
        if (mesh.bounds.extents.x < mesh.bounds.extents.y) {
            boundsExtent = mesh.bounds.extents.x;
            howManyPartsX = howManyParts;
            howManyPartsY = howManyParts * Mathf.CeilToInt(mesh.bounds.extents.y / boundsExtent);
        } else {
            boundsExtent = mesh.bounds.extents.y;
            howManyPartsY = howManyParts;
            howManyPartsX = howManyParts * Mathf.CeilToInt(mesh.bounds.extents.x / boundsExtent);
        }
        boundsDivSqrt = boundsExtent * 2f / (vertsSQRT);
        boundsExtentX = mesh.bounds.extents.x;
        boundsExtentY = mesh.bounds.extents.y;
        // Simplifies to 2 * boundsExtent / howManyParts: 20 / 3 ≈ 6.67 in the example, so nine
        // rows span 60 units for a 50-unit side and the last cells overhang the mesh.
        partLenght = boundsDivSqrt * (vertsSQRT / howManyParts);
        // Cells start at -extents on each axis; GetFragmentIndex and getUVPoint shift positions by
        // the same extents.
        startPoint = -mesh.bounds.extents.x;
        startPointU = -mesh.bounds.extents.y;
        constStartPoint = startPoint;
        constStartPointY = startPointU;
        if (!CanReadGroundData() && !CanOverrideGroundData()) {
        }
        if (build == null) {
            PrepareToUse();
        }
        // In override mode the stored arrays are reset to one-element placeholders and
        // howManyParts to 0, which lets SetVertsLinksWithTriangles pass its part-count check; the
        // later stages write the real data.
        if (CanOverrideGroundData()) {
            groundData.links = new GroundData.VertLinks[1];
            groundData.meshes = new GroundData.MeshesData[1];
            groundData.points = new GroundData.VertLinks[1];
            groundData.howManyParts = 0;
            groundData.trianglesOther = new GroundData.VertLinks[1];
        }
        if (linkVerts) {
            // Stored links fill only entries that are still null, and the ground is ready at once;
            // otherwise the links are built over several frames.
            if (readGroundSO && CanReadGroundData()) {
                for (int i = 0; i < groundData.links.Length; i++) {
                    if (vertsLinks[i] == null)
                        vertsLinks[i] = new HashSet<ushort>(groundData.links[i].connections);
                }
                isReady = true;
            } else {
                StartCoroutine("SetVertsLinksWithTriangles");
            }
        }
        // Heights within 0.001 of zero compare equal to 0 afterwards.
        for (int i = 0; i < verts.Length; i++) {
            if (Mathf.Abs(verts[i].z) < 0.001f) {
                verts[i].z = 0;
            }
        }
        if (usePartingSystem) {
            center = transform.TransformPoint(mesh.bounds.center);

            points = new List<ushort>[howManyPartsX, howManyPartsY];
            trianglesOther = new List<ushort>[howManyPartsX, howManyPartsY];
            meshes = new Mesh[howManyPartsX, howManyPartsY];
            if (generateMultipleColliders) {
                mc1 = new MeshCollider[howManyPartsX, howManyPartsY];
            }
            tri = mesh.triangles;
            // Every fragment gets an empty vert list, an empty triangle list and a dynamic mesh;
            // colliders go on colliderContainer when set, otherwise on this object.
            for (int i = 0; i < howManyPartsX; i++) {
                for (int j = 0; j < howManyPartsY; j++) {
                    points[i, j] = new List<ushort>();
                    trianglesOther[i, j] = new List<ushort>();
                    meshes[i, j] = new Mesh();
                    meshes[i, j].MarkDynamic();
                    if (generateMultipleColliders) {
                        if (colliderContainer != null)
                            mc1[i, j] = colliderContainer.AddComponent<MeshCollider>();
                        else
                            mc1[i, j] = gameObject.AddComponent<MeshCollider>();
                    }

                }
            }
            // Runs synchronously here, so didWorkerFinish is already true when
            // GenerateMeshColliders starts.
            AssignVerts();
            if(generateMultipleColliders)
                StartCoroutine("GenerateMeshColliders");

        } else {
            // Use single collider for entire ground.
            if (colliderContainer != null)
                meshCollider = colliderContainer.AddComponent<MeshCollider>();
            else
                meshCollider = gameObject.AddComponent<MeshCollider>();
            // Clearing sharedMesh first makes the collider take the mesh again even if the same
            // mesh was assigned before.
            meshCollider.sharedMesh = null;
            meshCollider.sharedMesh = mesh;
        }
    }

    /// <summary>
    /// Builds vertsLinks from the triangle list: each vert links to the other two verts of every
    /// triangle it is in. With linkOnlyDiggable, only diggable verts get links, though they may
    /// link to non-diggable ones.
    /// </summary>
    IEnumerator SetVertsLinksWithTriangles() {
        int loopCount = verts.Length;
        List<ushort> prealocationList = new List<ushort>(7);
        for (int i = 0; i < loopCount; i++) {
            // Yields a frame and collects garbage when i is a multiple of a third of the vert
            // count: for 900 verts, at 0, 300 and 600.
            if (i % (loopCount / 3) == 0) {
                System.GC.Collect();
                yield return new WaitForEndOfFrame();
            }
            vertsLinks[i] = new HashSet<ushort>(prealocationList);
        }

        for (int i = 0; i < triangles.Length; i += 3) {
            ushort[] tmpTab = new ushort[3];
            for (int j = 0; j < 3; j++) {
                tmpTab[j] = triangles[i + j];
            }
            for (int v = 0; v < tmpTab.Length; v++) {
                // Reduces to: link when linkOnlyDiggable is off or the vert is diggable.
                if ((diggableVerts.Contains(tmpTab[v]) && linkOnlyDiggable) || !linkOnlyDiggable) {
                    for (int f = 0; f < tmpTab.Length; f++) {
                        if (f != v) {
                            vertsLinks[tmpTab[v]].Add(tmpTab[f]);
                        }
                    }
                }
            }
        }
        int currIndex = 0;
        // Links are saved only when the stored part count is unset (0) or equals howManyParts.
        if (CanOverrideGroundData()) {
            readGroundChanged = true;
            if (groundData.howManyParts == 0 || groundData.howManyParts == howManyParts) {
                groundData.howManyParts = howManyParts;
                groundData.links = new GroundData.VertLinks[vertsLinks.Length];
                for (int i = 0; i < vertsLinks.Length; i++) {
                    currIndex = 0;
                    var enumer = vertsLinks[i].GetEnumerator();
                    groundData.links[i].connections = new ushort[vertsLinks[i].Count];
                    while (enumer.MoveNext()) {
                        groundData.links[i].connections[currIndex++] = enumer.Current;
                    }
                }
            }
        }
        // Set only after the links exist, so isReady marks that vertsLinks may be used.
        isReady = true;
    }
    /// <summary> Background method to sort verts into sets </summary>	
    void AssignVerts() {
        didWorkerFinish = false;
        HashSet<int> chosenFragmentsX = new HashSet<int>();
        HashSet<int> chosenFragmentsY = new HashSet<int>();
        // Computed path: each vert is tested against every cell along both axes.
        if (!readGroundSO || !CanReadGroundData()) {
            for (int i = 0; i < verts.Length; i++) {
                chosenFragmentsX.Clear();
                chosenFragmentsY.Clear();
                startPoint = constStartPoint;
                startPointU = constStartPointY;
                int loopCount = howManyPartsX > howManyPartsY ? howManyPartsX : howManyPartsY;
                for (int j = 0; j < loopCount; j++) {
                    // A cell takes a vert lying within boundsDivSqrt beyond either edge, so verts
                    // near a border land in both neighbours. Example: partLenght 6.67, margin 0.5,
                    // start -10: x = -3.4 fits cell 0 [-10.5, -2.83] and cell 1 [-3.83, 3.84].
                    if (verts[i].y >= startPointU - (boundsDivSqrt) && verts[i].y <= startPointU + partLenght + (boundsDivSqrt)) {
                        if (j < howManyPartsY) {
                            chosenFragmentsY.Add(j);
                        }
                    }
                    if (verts[i].x >= startPoint - (boundsDivSqrt) && verts[i].x <= startPoint + partLenght + (boundsDivSqrt)) {
                        if (j < howManyPartsX) {
                            chosenFragmentsX.Add(j);
                        }
                    }
                    startPoint += partLenght;
                    startPointU += partLenght;
                }
                // The vert joins every combination of its chosen columns and rows.
                foreach (int chosenFrag1 in chosenFragmentsX) {
                    foreach (int chosenFrag2 in chosenFragmentsY) {
                        points[chosenFrag1, chosenFrag2].Add((ushort)i);
                    }
                }
            }
            if (groundData != null) {
                readGroundChanged = true;
                // Stored flattened, fragment (i, j) at i + j * howManyPartsX; the read path below
                // and GenerateMeshColliders use the same layout.
                groundData.points = new GroundData.VertLinks[howManyPartsX * howManyPartsY];
                for (int i = 0; i < howManyPartsX; i++) {
                    for (int j = 0; j < howManyPartsY; j++) {
                        groundData.points[i + j * howManyPartsX].connections = points[i, j].ToArray();
                    }
                }
            }
        } else {
            for (int i = 0; i < howManyPartsX; i++) {
                for (int j = 0; j < howManyPartsY; j++) {
                    points[i, j] = new List<ushort>(groundData.points[i + j * howManyPartsX].connections);
                }
            }
        }

        if (!readGroundSO || !CanReadGroundData()) {

            bool good = false;
            ushort[] triangle = new ushort[3];
            // Each triangle goes to a fragment holding all three of its verts. The break after a
            // match leaves only the j loop, so the scan goes on in the next column k and a
            // triangle can be added once per column.
            for (int i = 0, loopCount = tri.Length; i < loopCount; i += 3) {
                for (int a = 0; a < 3; a++) {
                    triangle[a] = (ushort)tri[i + a];
                }
                for (int k = 0; k < howManyPartsX; k++) {
                    for (int j = 0; j < howManyPartsY; j++) {
                        for (int a = 0; a < 3; a++) {
                            if (!points[k, j].Contains(triangle[a])) {
                                break;
                            }
                            // Reaching a == 2 without a break means all three verts are in this
                            // fragment.
                            if (a == triangle.Length - 1) {
                                good = true;
                            }
                        }
                        if (good) {
                            good = false;
                            for (int a = 0; a < 3; a++) {
                                trianglesOther[k, j].Add(triangle[a]);
                            }

                            break;
                        }
                    }
                }
            }

            if (groundData != null) {
                groundData.trianglesOther = new GroundData.VertLinks[trianglesOther.Length];
                readGroundChanged = true;
                for (int i = 0; i < howManyPartsX; i++) {
                    for (int j = 0; j < howManyPartsY; j++) {
                        groundData.trianglesOther[i + j * howManyPartsX].connections = trianglesOther[i, j].ToArray();
                    }
                }
            }
        } else {
            for (int i = 0; i < howManyPartsX; i++) {
                for (int j = 0; j < howManyPartsY; j++) {
                    trianglesOther[i, j] = new List<ushort>(groundData.trianglesOther[i + j * howManyPartsX].connections);
                }
            }
        }

        // With fillDiggableVerts and nothing marked yet, every vert becomes diggable.
        if (fillDiggableVerts && diggableVerts.Count == 0) {
            for (ushort i = 0; i < verts.Length; i++) {
                diggableVerts.Add(i);
            }
        }
        // Releases the triangle copy and signals GenerateMeshColliders, which polls
        // didWorkerFinish.
        tri = new int[0];
        didWorkerFinish = true;
    }

    /// <summary>
    /// Matches the BackgroundWorker DoWork signature and just runs AssignVerts.
    /// </summary>
    private void AssignVertsAsync(System.Object sender, DoWorkEventArgs e) {
        AssignVerts();
    }

    /// <summary>
    /// Finds where global vert ind sits in fragment array mv by comparing world-space positions
    /// exactly; -1 maps to 0, no match returns -1, and when positions repeat the first one in mv
    /// wins.
    /// </summary>
    private int newIndex(int ind, Vector3[] mv) {
        if (ind == -1)
            return 0;

        newIndextmpVert = transform.TransformPoint(verts[ind]);
        for (int i = 0; i < mv.Length; i++) {
            if (transform.TransformPoint(mv[i])==newIndextmpVert) {
                return i;
            }
        }
        return -1;

    }
    private Vector3 newIndextmpVert = Vector3.zero;

    /// <summary>
    /// Creates Mesh objects for each fragment, also assigns verts to them.
    /// </summary>
    /// <returns></returns>
    IEnumerator GenerateMeshColliders() {
        // Polls each frame until AssignVerts has filled points and trianglesOther.
        while (!didWorkerFinish) {
            yield return new WaitForEndOfFrame();
        }
        int tmpInt = 0;
        Vector3[] tmpTab = new Vector3[points[0, 0].Count];
        // Read path: fragment meshes and their local triangle lists come straight from groundData
        // at index i + j * howManyPartsX.
        if (readGroundSO && CanReadGroundData()) {
            for (int i = 0; i < howManyPartsX; i++) {
                for (int j = 0; j < howManyPartsY; j++) {
                    tmpInt = i + j * howManyPartsX;
                    if (meshes[i, j] == null) {
                        meshes[i, j] = new Mesh();
                        meshes[i, j].MarkDynamic();
                    }

                    meshes[i, j].vertices = groundData.meshes[tmpInt].verts;
                    meshes[i, j].triangles = groundData.meshes[tmpInt].triangles;
                    trianglesOther[i, j] = new List<ushort>(Array.ConvertAll(groundData.meshes[tmpInt].triangles, n => (ushort)n));

                }
            }
        } else {
            for (int i = 0; i < howManyPartsX; i++) {
                for (int j = 0; j < howManyPartsY; j++) {
					byte random = (byte) UnityEngine.Random.Range(0, 255);
                    if (tmpTab.Length != points[i, j].Count) {
                        tmpTab = new Vector3[points[i, j].Count];
                    }
                    // A fragment mesh's vertex k is global vert points[i, j][k];
                    // TranslateColliderVertToMesh and UpdateColliders rely on this order.
                    for (int k = 0; k < points[i, j].Count; k++) {
                        tmpTab[k] = verts[points[i, j][k]];
                    }
                    meshes[i, j] = new Mesh();
                    meshes[i, j].MarkDynamic();
                    meshes[i, j].vertices = tmpTab;
                    // Rewrites the triangle list in place from global vert indexes to indexes into
                    // tmpTab.
                    for (int k = 0; k < trianglesOther[i, j].Count; k++) {
                        trianglesOther[i, j][k] = (ushort)newIndex(trianglesOther[i, j][k], tmpTab);
                    }
                    meshes[i, j].triangles = Array.ConvertAll(trianglesOther[i, j].ToArray(), n => (int)n);
                }
            }
            // Saves the built meshes flattened the same way as points.
            if (groundData != null) {
                readGroundChanged = true;
                groundData.meshes = new GroundData.MeshesData[howManyPartsX * howManyPartsY];
                for (int i = 0; i < howManyPartsX; i++) {
                    for (int j = 0; j < howManyPartsY; j++) {
                        tmpInt = i + j * howManyPartsX;
                        groundData.howManyParts = howManyParts;
                        groundData.meshes[tmpInt].verts = meshes[i, j].vertices;
                        groundData.meshes[tmpInt].triangles = meshes[i, j].triangles;
                    }
                }
            }
        }
        // Pushes current heights into every fragment mesh and assigns the colliders.
        UpdateColliders(true);
    }

    /// <summary>
    /// Function that is used to find out which vert is actualy touched.
    /// </summary>
    /// <param name="worldSpacePosition">world space hit position.</param>
    /// <param name="coll">collider that got hit.</param>
    /// <returns>index of touched vert.</returns>
    public virtual int GetClosestIndex(Vector3 worldSpacePosition, MeshCollider coll) {
        // Position lookup is tried first; the hit collider is the fallback, and 0 is returned when
        // neither gives a fragment.
        Vector3 pos = transform.InverseTransformPoint(worldSpacePosition);
        int fragInd = GetFragmentIndex(pos);
        if (fragInd < 0) {
            fragInd = GetColliderIndex(coll);
            if (fragInd < 0) return 0;
        }
        // Key is the row (y) and Value the column (x), hence points[fragInd, rowIndex].
        decodePartIndex = UshortIntoPartIndexes((ushort)fragInd);
        int rowIndex = decodePartIndex.Key;
        fragInd = decodePartIndex.Value;

        float tmpLength = float.MaxValue;
        float bufor;
        int tmpReturn = -1;
        // Linear scan of the fragment's verts by full 3D distance; -1 if the fragment has no
        // verts.
        for (int i = 0; i < points[fragInd, rowIndex].Count; i++) {
            bufor = Vector3.Distance(pos, verts[points[fragInd, rowIndex][i]]);
            if (bufor < tmpLength) {
                tmpLength = bufor;
                tmpReturn = points[fragInd, rowIndex][i];
            }
        }
        return tmpReturn;
    }
    /// <summary>
    /// Function that is used to find out which vert is actualy touched. 2D version.
    /// </summary>
    /// <param name="worldSpacePosition">world space hit position.</param>
    /// <param name="coll">collider that is mannaging fragment of ground.</param>
    /// <returns>index of touched vert.</returns>
    public virtual int GetClosestIndex2D(Vector3 worldSpacePosition, MeshCollider coll = null) {
        // Same as GetClosestIndex but compares only x and y, works without a collider, and skips
        // missing lists and vert indexes past the end of verts.
        Vector3 pos = transform.InverseTransformPoint(worldSpacePosition);
        int fragInd = GetFragmentIndex(pos);
        if (fragInd < 0) {
            if (coll != null)
                fragInd = GetColliderIndex(coll);
            if (fragInd < 0) return 0;
        }
        decodePartIndex = UshortIntoPartIndexes((ushort)fragInd);
        int rowIndex = decodePartIndex.Key;
        fragInd = decodePartIndex.Value;
        float tmpLength = float.MaxValue;
        float bufor;
        int tmpReturn = -1;
        Vector2 pos2D = new Vector2(pos.x, pos.y);
        if (points != null && points.Length > 0 && points[fragInd, rowIndex] != null) {
            for (int i = 0; i < points[fragInd, rowIndex].Count; i++) {
                if (verts.Length > points[fragInd, rowIndex][i]) {
                    bufor = Vector2.Distance(pos2D, new Vector2(verts[points[fragInd, rowIndex][i]].x, verts[points[fragInd, rowIndex][i]].y));
                    if (bufor < tmpLength) {
                        tmpLength = bufor;
                        tmpReturn = points[fragInd, rowIndex][i];
                    }
                }
            }
        }
        return tmpReturn;
    }

    /// <summary>
    /// Returns 3 vert indexes, first is overlapped or otherwise unimportant,
    /// the actuall one it second, 3rd is other overlapped or unimportant
    /// </summary>
    /// <param name="worldSpacePosition"></param>
    /// <param name="coll"></param>
    /// <param name="isWorldscace"></param>
    /// <returns></returns>
    public virtual int[] GetClosestIndexes2D(Vector3 worldSpacePosition, MeshCollider coll, bool isWorldscace = true) {
        // retArr[1] is the nearest vert by x and y, retArr[2] onward are other verts of the
        // fragment at exactly the same x and y, and retArr[0] is the next free slot. Example:
        // nearest 40 with twins 41 and 90 gives [4, 40, 41, 90, 0, ...]. The array has room for 8
        // twins.
        int[] retArr = new int[10];
        Vector3 pos = worldSpacePosition;
        if (isWorldscace)
            pos = transform.InverseTransformPoint(pos);
        int fragInd = GetFragmentIndex(pos);
        if (fragInd < 0) {
            fragInd = GetColliderIndex(coll);
            if (fragInd < 0) return new int[1];
        }
        decodePartIndex = UshortIntoPartIndexes((ushort)fragInd);
        int rowIndex = decodePartIndex.Key;
        fragInd = decodePartIndex.Value;
        float tmpLength = float.MaxValue;
        float bufor;
        Vector2 pos2D = new Vector2(pos.x, pos.y);
        int i2 = 2;
        int loopCount = points[fragInd, rowIndex].Count;
        for (int i = 0; i < loopCount; i++) {
            bufor = Vector2.Distance(pos2D, new Vector2(verts[points[fragInd, rowIndex][i]].x, verts[points[fragInd, rowIndex][i]].y));
            if (bufor < tmpLength) {
                tmpLength = bufor;
                retArr[1] = points[fragInd, rowIndex][i];
            }
        }
        //list with overlapping verts
        for (int i = 0; i < loopCount; i++) {
            if (verts[points[fragInd, rowIndex][i]].x == verts[retArr[1]].x &&
                verts[points[fragInd, rowIndex][i]].y == verts[retArr[1]].y && points[fragInd, rowIndex][i] != retArr[1]) {
                retArr[i2++] = points[fragInd, rowIndex][i];
            }
        }
        retArr[0] = i2;

        return retArr;
    }

    /// <summary> Returns fragment ID that contains point of given local coordinates
    /// </summary>
    /// <param name="localSpacePosition">X, Y, and Z in local space</param>
    /// <returns></returns>
    public int GetFragmentIndex(Vector3 localSpacePosition) {

        // Shifts the position so the mesh's lower-left corner is 0, divides by the cell length and
        // truncates; clamping snaps positions outside the grid to the nearest edge cell. Example:
        // extents 10, partLenght 6.67, x = -3.4 gives 6.6 / 6.67, column 0.
        localSpacePosition += new Vector3(boundsExtentX, boundsExtentY, 0f);

        int vertx = Mathf.Clamp((int)(localSpacePosition.x / partLenght), 0, howManyPartsX - 1);
        int verty = Mathf.Clamp((int)(localSpacePosition.y / partLenght), 0, howManyPartsY - 1);
        if (vertx < howManyPartsX && verty < howManyPartsY && vertx >= 0 && verty >= 0) {
            return PartIndexesIntoUshort(vertx, verty); ;
        }
        return -1;
    }

    /// <summary>
    /// Returns coordinates of uv map picture point for projecting building pictures
    /// </summary>
    /// <param name="worldPositionPoint">point in world space</param>
    /// <returns></returns>
    public KeyValuePair<float, float> getUVPoint(Vector3 worldPositionPoint) {
        Vector3 localPos = transform.InverseTransformPoint(worldPositionPoint);
        localPos.x += boundsExtentX;
        localPos.y += boundsExtentY;
        // Both axes are divided by twice the shorter extent, so along the longer axis the value
        // runs past 1: with extents 10 by 25, local y = 25 gives 50 / 20 = 2.5.
        KeyValuePair<float, float> retKeyValue = new KeyValuePair<float, float>((localPos.x) / (boundsExtent * 2f), (localPos.y) / (boundsExtent * 2f));
        return retKeyValue;
    }

    /// <summary> Translates index of verts in collider to vert index in global mesh
    /// </summary>
    /// <param name="vert"></param>
    /// <param name="collider">returning collider from raycast</param>
    /// <returns></returns>
    public int TranslateColliderVertToMesh(int vert, Vector3 hitPoint, MeshCollider collider) {
        // vert is used as a triangle number in the hit collider's mesh: the three local indexes at
        // 3 * vert come from trianglesOther, map to global verts through points, and the one
        // nearest the hit wins. Returns -1 when the collider is not a fragment collider.
        int retVert = -1;
        float distance = float.MaxValue, currDist = 0;
        int tmpVert = -1;
        Vector3 localHit = transform.InverseTransformPoint(hitPoint);
        for (int j = 0; j < howManyPartsX; j++) {
            for (int k = 0; k < howManyPartsY; k++) {
                if (collider == mc1[j, k]) {
                    for (int i = 0; i < 3; i++) {
                        tmpVert = points[j, k][trianglesOther[j, k][3 * vert + i]];
                        // Both Vector3 values convert to Vector2, so z is ignored.
                        currDist = Vector2.Distance(verts[tmpVert], localHit);
                        if (currDist < distance) {
                            distance = currDist;
                            retVert = tmpVert;
                        }
                    }

                    return retVert;
                }
            }

        }
        return retVert;
    }

    /// <summary>
    /// Function searching for which collider made hit, will be called mostly from dig script.
    /// </summary>
    /// <param name="col">collider</param>
    /// <returns></returns>
    public int GetColliderIndex(MeshCollider col) {
        // Compares collider references against every fragment; -1 when none matches or no fragment
        // colliders exist.
        if (mc1 != null) {
            for (int j = 0; j < howManyPartsX; j++) {
                for (int k = 0; k < howManyPartsY; k++) {
                    if (col == mc1[j, k]) return PartIndexesIntoUshort((ushort)j, (ushort)k);
                }

            }
        }
        return -1;
    }

    /// <summary> Update "Hm" coordinate or Z in collider verts </summary>
    public virtual void UpdateColliders(bool updateAllColliders) {
        // Nothing to do until Start has built the grid.
        if (points == null || points.Length == 0) {
            return;
        }
        int currIndex = 0;

        // Queues every fragment, replacing whatever was queued.
        if (updateAllColliders) {
            collidersToUpdate.Clear();
            for (int i = 0; i < howManyPartsX; i++) {
                for (int j = 0; j < howManyPartsY; j++) {
                    currIndex = PartIndexesIntoUshort(i, j);
                    collidersToUpdate.Add((ushort)currIndex);
                }
            }
        }

        ushort i1, j1;
        Vector3 BlueToolPointer = new Vector3(0, 0, 1f);
        colliderUpdateEnumerator = collidersToUpdate.GetEnumerator();

        while (colliderUpdateEnumerator.MoveNext()) {
            decodePartIndex = UshortIntoPartIndexes(colliderUpdateEnumerator.Current);
            i1 = decodePartIndex.Value;
            j1 = decodePartIndex.Key;
            if (vectorsColliderUpdateArray == null ||
                vectorsColliderUpdateArray.Length != points[i1, j1].Count)
                vectorsColliderUpdateArray = new Vector3[points[i1, j1].Count];
            // While IsUnlocked(ushort.MaxValue) is false, v - (0, 0, 1) * v.z sets each collider
            // vert's z to 0, keeping the collider flat; otherwise the current heights are used.
            for (int k = 0; k < points[i1, j1].Count; k++) {
                if (!IsUnlocked(ushort.MaxValue))
                    vectorsColliderUpdateArray[k] = verts[points[i1, j1][k]] - BlueToolPointer * verts[points[i1, j1][k]].z;
                else
                    vectorsColliderUpdateArray[k] = verts[points[i1, j1][k]];
            }
            // The shared buffer can be reused for the next fragment because the mesh keeps its own
            // copy of the assigned vertices.
            meshes[i1, j1].vertices = vectorsColliderUpdateArray;
            if (mc1 != null) {
                // Same clear-then-assign as in Start, so the collider picks up the changed mesh.
                mc1[i1, j1].sharedMesh = null;
                mc1[i1, j1].sharedMesh = meshes[i1, j1];
            }
        }
        // Emptied afterwards, so ids queued by callers are applied once.
        collidersToUpdate.Clear();
    }

    /// <summary>
    /// Uses the updateAllColliders field to choose between every fragment and only the queued ones.
    /// </summary>
    public void UpdateColliders() { UpdateColliders(updateAllColliders); }

    /// <summary> Save vert and mesh values to ScriptableObject file </summary>
    private bool CanOverrideGroundData() {
        // Both are false without groundData; otherwise they are exact opposites, so data is
        // either read or overwritten, never both.
        return groundData != null && groundData.isOverridable;
    }

    /// <summary> Load vert and mesh values from ScriptableObject file </summary>
    private bool CanReadGroundData() {
        return groundData != null && !groundData.isOverridable;
    }

    /// <summary>
    /// x goes into the high bits and y into the low 8 bits: (2, 5) gives 517. y must stay below
    /// 256 or it spills into x.
    /// </summary>
    public ushort PartIndexesIntoUshort(int x, int y) {
        int i = 0;
        // The ushort cast keeps only the low 8 bits of x, so x also needs to stay below 256.
        i = x << 8;
        i += y;
        return (ushort)i;
    }

    /// <summary>
    /// Key is y from the low 8 bits, Value is x.
    /// </summary>
    public KeyValuePair<ushort, ushort> UshortIntoPartIndexes(ushort x) {
        ushort val = x;
        // Example: 517 gives Key 5 and Value 2, undoing PartIndexesIntoUshort.
        KeyValuePair<ushort, ushort> returnKeyVal = new KeyValuePair<ushort, ushort>((ushort)(val & 0xff),(ushort)(val>>8));
        return returnKeyVal;
    }
    /// <summary> Get index of every fragment that contains the vertex given by argument as index</summary>
    /// <param name="index">vertex id</param>
    /// <returns>first value is a list length, the rest are areas that contain id vertex </returns>
    public ushort[] GetPartIndex(ushort index) {
        // retList[0] is the next free slot, one more than the count. Example: a vert in fragments
        // (0, 1) and (1, 1) gives [3, 1, 257, 0, 0]. Here y walks the x axis and x the y axis, and
        // there is room for four fragments.
        ushort[] retList = new ushort[5];
        int j = 1;
        for (int y = 0; y < howManyPartsX; y++) {
            for (int x = 0; x < howManyPartsY; x++) {
                if (points[y, x].Contains(index)) {
                    retList[j++] = PartIndexesIntoUshort(y, x);
                }
            }
        }
        retList[0] = (ushort)j;
        return retList;
    }

    /// <summary>
    /// Sets z to 0 for every vert within boundsLimit * 1.42 of the other transform, measured in
    /// this ground's local space. A fragment is scanned only if its first vert is within that
    /// radius plus partLenght * 1.42. Example: boundsLimit 5 and partLenght 6.67 give 7.1 and
    /// 16.57. No collider is queued, so colliders change only after a later UpdateColliders call.
    /// </summary>
    public void FlatenGround(float boundsLimit, Transform otherTransform) {
        float bufor;
        float realboundsLimit = boundsLimit *1.42f;
        float realboundsLimit2 = realboundsLimit + partLenght* 1.42f;
        Vector3 localSpace = transform.InverseTransformPoint(otherTransform.position);
        for (int x = 0; x < howManyPartsX; x++) {
            for (int y = 0; y < howManyPartsY; y++) {
                bufor = Vector3.Distance(verts[points[x, y][0]], localSpace);
                if (bufor < realboundsLimit2) {
                    for (int k = 0; k < points[x, y].Count; k++) {
                        bufor = Vector3.Distance(verts[points[x, y][k]], localSpace);
                        if (bufor < realboundsLimit) {
                            verts[points[x, y][k]].z = 0;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// After the base class loads heights, rebuilds every fragment collider, waits until some vert
    /// is diggable plus one more frame, then reports progress from GetPercent.
    /// </summary>
    protected override IEnumerator LoadHeightsCoroutine(float[] heights) {
        yield return StartCoroutine(base.LoadHeightsCoroutine(heights));
        UpdateColliders(true);
        while (diggableVerts == null || diggableVerts.Count == 0) yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        JobProgress(GetPercent());
    }
}
