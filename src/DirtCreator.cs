/*
 * Raises this object's copied mesh into a mound around a world point. Add finds the nearest vertex
 * and orders every vertex by planar distance from it. SolveGroup walks that order as rings: the
 * nearest vertex, then the next 9, then the next 13, and so on. When a raised ring would differ
 * from the next vertex by more than maxVertexHeightDelta, the excess is passed outward recursively
 * and also becomes this ring's height. SetGroup then adds the height along local z.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class DirtCreator : MonoBehaviour {

    public Mesh mesh;
    /// <summary>
    /// Limit on |ring start z + height − next ring's first z| before the excess spills outward.
    /// </summary>
    public float maxVertexHeightDelta;

	// Use this for initialization
	void Start () {
        // Clone the shared asset so vertex edits change only this object.
        mesh = GetComponent<MeshFilter>().sharedMesh;
        mesh = UnityEngine.Object.Instantiate(mesh);
        GetComponent<MeshFilter>().sharedMesh = mesh;
	}

    public void Add(Vector3 pos, float height)
    {
        // -1 only when the mesh has no vertices.
        int index = GetClosestVertexIndex(pos);
        if (index > -1)
        {
            Vector3[] vertices = mesh.vertices;
            // GetVerticesSortedArray expects a world point, so map the local vertex back to world.
            Vector3 p = transform.position;
            Vector3 v = vertices[index];
            // With p=(1,2,3) and v=(4,5,6) this passes (5,8,-2), which the conversion inside turns
            // back into exactly (4,5,6).
            IndexHolder<Vector3>[] sortedVertices = GetVerticesSortedArray(new Vector3(v.x + p.x, v.z + p.y, p.z - v.y));
            if (sortedVertices.Length > 0)
            {
                // The first ring is just the nearest vertex, [0,1).
                SolveGroup(sortedVertices, vertices, 0, 1, height);
            }

            // mesh.vertices returns a copy, so the edited array must be assigned back.
            mesh.vertices = vertices;
        }
    }

    int GetClosestVertexIndex(Vector3 point)
    {
        float closestDist = float.MaxValue;
        int closestIndex = -1;
        float dist = -1f;

        // World y-up becomes mesh space with world z as -y and world y as z, minus the position
        // mapped the same way.
        var offset = new Vector3(transform.position.x, -transform.position.z, transform.position.y);
        point = new Vector3(point.x, -point.z, point.y) - offset;

        Vector3[] verts = mesh.vertices;

        for (int i = 0; i < verts.Length; i++)
        {
            dist = Vector3.Distance(point, verts[i]);
            
            if (dist < closestDist) {
                closestDist = dist;
                closestIndex = i;
            }
        }
        return closestIndex;
    }

    IndexHolder<Vector3>[] GetVerticesSortedArray(Vector3 point)
    {
        var offset = new Vector3(transform.position.x, -transform.position.z, transform.position.y);
        point = new Vector3(point.x, -point.z, point.y) - offset;

        Vector3[] verts = mesh.vertices;

        Dictionary<IndexHolder<Vector3>, float> dict = new Dictionary<IndexHolder<Vector3>, float>();
        for (int i = 0; i < verts.Length; i++)
        {
            // Vector2.Distance drops z, so ordering ignores current height.
            dict.Add(new IndexHolder<Vector3>(verts[i], i), Vector2.Distance(point, verts[i]));
        }

        return dict.OrderBy(n => n.Value).Select(m => m.Key).ToArray();
    }

    void SolveGroup(IndexHolder<Vector3>[] holders, Vector3[] vertices, int groupStartIndex, int groupEndIndex, float height)
    {
        float delta = 0;

        if (holders.Length > groupEndIndex)
        {
            // Stays 0 when no vertex lies past this ring, which stops the recursion.
            delta = Mathf.Abs(holders[groupStartIndex].obj.z + height - holders[groupEndIndex].obj.z);
        }
        Debug.Log("Delta: " + delta + ", Max: " + maxVertexHeightDelta + ", height: " + height);
        if (delta > maxVertexHeightDelta)
        {
            int groupCount = groupEndIndex - groupStartIndex;

            
            // A 1-vertex ring is followed by 9 vertices, a 9-vertex ring by 13 (count + 4).
            SolveGroup(holders, vertices, groupEndIndex, groupEndIndex + groupCount + (groupCount == 1 ? 8 : 4), delta - maxVertexHeightDelta);

            

            SetGroup(holders, vertices, groupStartIndex, groupEndIndex, delta - maxVertexHeightDelta);
        }
        else
        {
            SetGroup(holders, vertices, groupStartIndex, groupEndIndex, height);
        }
    }

    void SetGroup(IndexHolder<Vector3>[] holders, Vector3[] vertices, int groupStartIndex, int groupEndIndex, float height)
    {
        int groupCount = groupEndIndex - groupStartIndex;
        if (holders.Length < groupEndIndex)
        {
            groupCount = holders.Length - groupStartIndex;
        }

        // Equal shares, e.g. height 0.9 over 9 vertices raises each by 0.1.
        float step = height / groupCount;

        for (int i = groupStartIndex; i < groupEndIndex && i < holders.Length; i++)
        {
            vertices[holders[i].index] += Vector3.forward * step;
        }
    }

    /// <summary>
    /// Keeps each position's mesh index so the distance order can write back to the right slot.
    /// </summary>
    class IndexHolder<T> {
        public T obj;
        public int index;

        public IndexHolder(T obj, int index)
        {
            this.obj = obj;
            this.index = index;
        }
    }
}
