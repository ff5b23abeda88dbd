/*
 * Turns a ground mesh into a hole dug by an excavator shovel and reports the dug share to a
 * building phase. Init caches the mesh, its vertices and colors, and sizes the hole. After that,
 * shovel collisions lower the nearest painted vertex one step at a time and queue each index, and
 * Revers(point) raises them back in the same order. Every change rewrites the mesh and its
 * collider and calls UpdateCapacity, which finishes the phase once more than 5% is dug. The longer
 * Revers overload raises the vertices around a point according to a quantity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DigHole : Ground
{
    public float depth = 0.01f;
    public Text testLabel;
    
    /// <summary>
    /// Indices of lowered vertices, oldest first. An index appears once for each step it was
    /// lowered.
    /// </summary>
    private Queue<int> changedIndexes = new Queue<int>();
    private Color[] colors;
    public bool isActive = false;


    public int holeSize;
    public int currentHoleSize;
    
    private BuildingPhaseObject phaseObject;

    public void Init(BuildingPhaseObject obj)
    {
        phaseObject = obj;
        isActive = true;
        meshCollider = gameObject.GetComponent<MeshCollider>();
        filter = gameObject.GetComponent<MeshFilter>();
        mesh = filter.mesh;
        verts = mesh.vertices;
        colors = mesh.colors;
        // Counts one unit per vertex per step of depth. For example, 100 vertices with depth 0.01
        // and stepDepthSize 0.005 give 100 × 2 = 200.
        holeSize = verts.Length * Mathf.FloorToInt(depth / stepDepthSize);
        currentHoleSize = holeSize;
    }

    public void Cleanup()
    {
        
    }

    public override void Bake()
    {
        
    }

    public override void Revers(Vector3 point)
    {
        // Raises the earliest lowered vertex still in the queue by one step, undoing one dig step.
        // The point argument is not used.
        if (changedIndexes.Count > 0)
        {
            int i = changedIndexes.Dequeue();
            verts[i].z += stepDepthSize;
            mesh.vertices = verts;
            // Clearing sharedMesh before reassigning it makes the collider rebuild from the
            // changed vertices.
            meshCollider.sharedMesh = null;
            meshCollider.sharedMesh = mesh;
            currentHoleSize++;
            UpdateCapacity();
        }
    }

    void UpdateCapacity()
    {
        if (testLabel)
        {
            testLabel.text = Mathf.Round((float)(holeSize - currentHoleSize) / holeSize * 100) + "%";
        }
        // Share dug, in percent. For example, holeSize 200 with currentHoleSize 189 gives 11 / 200
        // × 100 = 5.5, which finishes the phase. Finish is called again on each later change while
        // the share stays above 5.
        float capacity = (float)(holeSize - currentHoleSize) / holeSize * 100;
        if (capacity > 5)
        {
            phaseObject.Finish();
        }
    }

    public override float Revers(Vector3 point, Vector3 vehiclePosition, float vehicleRadious, float quantity, float maxDepth, float radious)
    {
        float distance;
        Queue<int> changedIndexesThisTurn = new Queue<int>();
        Queue<float> changedIndexesThisTurnDist = new Queue<float>();


        float quantityChanged = quantity, addingChanged;
        float minDist = Mathf.Infinity;

        int closest = 0;
        int current;

        // Vertices within 5 units of the point are candidates. The closest of them is tracked even
        // when it is at or above maxDepth and therefore not queued. If no vertex is within 5
        // units, vertex 0 stands as the closest.
        for (int i = 0; i < verts.Length; i++)
        {
            distance = Vector3.Distance(point, gameObject.transform.TransformPoint(verts[i]));
            if (distance < 5)
            {
                if (distance < minDist)
                {
                    minDist = distance;
                    closest = i;
                }
                if (verts[i].z < maxDepth)
                {
                    changedIndexesThisTurn.Enqueue(i);
                    changedIndexesThisTurnDist.Enqueue(distance);
                }
            }
        }

        

        while (changedIndexesThisTurn.Count > 0 && quantityChanged > 0)
        {
            current = changedIndexesThisTurn.Dequeue();
            distance = changedIndexesThisTurnDist.Dequeue();
            // Skips any vertex other than the closest whose height exceeds the closest vertex's
            // height scaled by 1 - distance/5.
            if (closest != current && verts[current].z > verts[closest].z * (1 - distance / 5))
            {
                continue;
            }
            // The weight falls linearly with distance: at 2 units, a quantity of 1 adds 0.6 and
            // raises z by 0.6 steps. Vertices are taken in index order until the quantity is
            // spent, so the last one taken can push the remainder below zero.
            addingChanged = (Mathf.Abs(5 - distance) / 5) * quantity;
            quantityChanged -= addingChanged;

            verts[current].z += addingChanged * stepDepthSize;
        }

        mesh.vertices = verts;
        filter.mesh = mesh;
        meshCollider.sharedMesh = null;
        meshCollider.sharedMesh = mesh;
        // The radius passed in is returned unchanged.
        return radious;
    }

    public override float Dig(Vector3 point, Vector3 vehiclePosition, float vehicleRadious, float quantity, float dist, float radious)
    {
        // Digging through this override does nothing; the hole is dug in OnCollisionEnter instead.
        return 0;
    }

    void OnCollisionEnter(Collision col)
    {
        if (!isActive)
        {
            return;
        }

        if (col.contacts.Length > 0 && col.contacts[0].otherCollider.tag == "Respawn")
        {
            ExcavatorShovel es = col.contacts[0].otherCollider.gameObject.GetComponent<ExcavatorShovel>();
            // Shovel capacity is checked once for the whole collision, and each contact that
            // lowers a vertex then adds to it.
            if (es.hasCapacity())
            {
                for (int i = 0; i < col.contacts.Length; i++)
                {
                    float distance;
                    float minDist = Mathf.Infinity;

                    int closest = 0;


                    // Finds the vertex nearest to the contact in world space, searching all
                    // vertices.
                    for (int v = 0; v < verts.Length; v++)
                    {
                        distance = Vector3.Distance(col.contacts[i].point, gameObject.transform.TransformPoint(verts[v]));
                        if (distance < minDist)
                        {
                            minDist = distance;
                            closest = v;
                        }
                    }

                    // A vertex is lowered only while it is above -depth and the red channel of its
                    // vertex color exceeds 0.1.
                    if (verts[closest].z > -depth && colors[closest].r > 0.1f)
                    {
                        verts[closest].z -= stepDepthSize;
                        currentHoleSize--;
                        es.AddCapacity();

                        changedIndexes.Enqueue(closest);

                        mesh.vertices = verts;
                        filter.mesh = mesh;
                        meshCollider.sharedMesh = null;
                        meshCollider.sharedMesh = mesh;
                        UpdateCapacity();
                    }

                }
            }
        }
    }
}
