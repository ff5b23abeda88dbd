/*
 * Digs into a deformable ground mesh where a tool hits it and piles material onto a second ground.
 * Crush lowers the nearest vertex of this object's ground, marks it red and its still-white
 * neighbours blue, then raises and marks the nearest vertex of otherGround and redraws both
 * meshes. Start must run before Crush, since Start fetches the ground.
 */
using System.Collections.Generic;
using UnityEngine;

public class Bulldozing : BuildingTask
{
    private BuildingGround ground;
    public BuildingGround otherGround;
    public float foundationHeight = .6f;
    public float lowerLimit = .5f;
    public float upperLimit = .7f;
    public int textureSize = 128;

    private int vertsRadious = 3;

    [Range(0, 200)]
    public int pixelsRadious = 20;
    public bool raiseFoundation = true;

    
    private HashSet<ushort> diggableVerts;

    private Material mat;

    private HashSet<ushort>.Enumerator enumerator;
    
    void Start()
    {
        ground = GetComponent<BuildingGround>();
        diggableVerts = new HashSet<ushort>();
    }

    public void Crush(Vector3 worldSpacePosition, MeshCollider hitMeshCollider, float crushingSpeed = 0.3f)
    {
        ushort index = (ushort) ground.GetClosestIndex(worldSpacePosition, hitMeshCollider);

        if (ground.vertsLinks != null && (object)ground.vertsLinks[index] != null)
        {
            enumerator = ground.vertsLinks[index].GetEnumerator();
        }

        // Digging stops once a vertex is at or below 0, but one step can pass it: z 0.2 at speed
        // 0.3 ends at -0.1 and is not dug again.
        if(ground.verts[index].z > 0)
        {
            // crushingSpeed is clamped to -0.1..5, so a negative speed raises the vertex slightly.
            ground.verts[index].z -= Mathf.Clamp(crushingSpeed, -0.1f, 5f);
            ground.vertColors[index] = (Color32)Color.red;

            if (ground.vertsLinks != null && (object)ground.vertsLinks[index] != null)
            {
                while (enumerator.MoveNext())
                {
                    if (ground.vertColors[enumerator.Current] == Color.white)
                        ground.vertColors[enumerator.Current] = (Color32)Color.blue;
                }
            }
            
            // otherGround is matched in 2D and raised by 0.03 to 0.05 per crush, whatever depth
            // was removed here.
            index = (ushort) otherGround.GetClosestIndex2D(worldSpacePosition, hitMeshCollider);
            otherGround.vertColors[index] = (Color32)Color.red;

            otherGround.verts[index].z += Random.Range(0.03f, 0.05f);

            ground.UpdateMesh(true);
            otherGround.UpdateMesh(true);
        }
    }
}
