/*
 * Blends a mesh between two shapes of equal vertex count: quantity 0 gives meshB and 1 gives
 * meshA, with an optional matching scale. Start copies both vertex arrays and gives the filter its
 * own copy of meshA. Update redraws only when quantity or meshBfactor has changed. UpdateMesh then
 * writes the blended vertices and stretches the box collider along z by meshBfactor.
 */
using UnityEngine;

public class MeshMixer : MonoBehaviour {

    public Mesh meshA;
    public Mesh meshB;
    public MeshFilter meshFilter;
    public MeshCollider meshCollider;
    public float secoundsPerRefresh;
    /// <summary>
    /// Starts at -1 so the first Update always redraws.
    /// </summary>
    private float lastQuantity = -1;
    private float lastBfactor = -1;
    public float meshBfactor;
    public float quantity;
    public BoxCollider collider;
    private float startColliderPosition;
    private float startColliderZheight;
    private Vector3[] verticesA;
    private Vector3[] verticesB;
    private Vector3[] verticesCurrent;
    private int currLoop = 0;
    private int lastNormalUpdate = 0;

    [Header("Scale Settings")]
    public bool isScalable;
    public Vector3 scaleA = Vector3.one;
    public Vector3 scaleB = Vector3.one;
    private Vector3 scale;
    private float sc;
    public float startScale = 0.009f;

    // Use this for initialization
    void Awake()
    {
        
    }

	void Start () {

        if(meshA != null && meshB != null)
        {
            verticesA = meshA.vertices;
            verticesB = meshB.vertices;
            verticesCurrent = new Vector3[verticesA.Length];

            // Assigns an instance so that vertex edits change this copy rather than the meshA
            // asset.
            meshFilter.mesh = Instantiate(meshA);

        }

        if(collider != null)
        {
            // Base size and center along z, which UpdateCollider scales by meshBfactor.
            startColliderZheight = collider.size.z;
            startColliderPosition = collider.center.z;
        }

        UpdateMesh();
	}


    void Update()
    {
        if(lastQuantity != quantity || lastBfactor != meshBfactor)
        {
            UpdateMesh();
            lastQuantity = quantity;
            lastBfactor = meshBfactor;
        }
        else if (lastNormalUpdate != currLoop)
        {
            meshFilter.mesh.RecalculateNormals();
            lastNormalUpdate = currLoop;
        }
    }

    public void UpdateCollider()
    {
        if(collider != null)
        {
            collider.size = new Vector3(collider.size.x, collider.size.y, meshBfactor * startColliderZheight);
            // For example, meshBfactor 0.5 with a starting size of 2 and a starting center of 1
            // gives size 1 and center 0.5.
            collider.center = new Vector3(collider.center.x, collider.center.y, meshBfactor * startColliderPosition);
        }
    }

    private void UpdateMesh()
    {
        if (meshA == null || meshB == null)
            return;

        for (int i = 0; i < verticesA.Length;  i++)
        {
            // Vector3.Lerp clamps quantity to 0–1; at 0.25, each vertex lies a quarter of the way
            // from meshB to meshA. meshB needs at least as many vertices as meshA.
            verticesCurrent[i] = Vector3.Lerp(verticesB[i], verticesA[i], quantity);
        }

        if (isScalable)
        {
            transform.localScale = Vector3.Lerp(scaleB, scaleA, quantity);
        }

        currLoop++;
        // Normals are recalculated once every 11 updates, after the new vertices are assigned, and
        // once more when the mesh stops changing.
        meshFilter.mesh.vertices = verticesCurrent;
        if( currLoop - 10 >  lastNormalUpdate)
        {
            meshFilter.mesh.RecalculateNormals();
            lastNormalUpdate = currLoop;
        }
        
        UpdateCollider();
    }

    /// <summary>
    /// verticesCurrent is allocated only once, so new meshes need the vertex count of the first meshA.
    /// </summary>
    public void SetMeshes(Mesh meshA, Mesh meshB)
    {
        this.meshA = meshA;
        this.meshB = meshB;
        verticesA = this.meshA.vertices;
        verticesB = this.meshB.vertices;
        // The new shapes are not drawn here; they appear on the next change of quantity or
        // meshBfactor.
        if (verticesCurrent == null)
            verticesCurrent = new Vector3[verticesA.Length];
    }
}
