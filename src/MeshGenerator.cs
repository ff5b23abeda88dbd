/*
 * Builds a flat grid mesh in the local XY plane and assigns it to the MeshFilter. Generate fills
 * sizeX*sizeY vertices, two triangles per grid cell, and UVs stretched over the grid's bounds.
 * Normals are then recomputed by the mesh.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]

public class MeshGenerator : MonoBehaviour
{
	public Mesh m;
	public Vector3[] verts;
	public int[] triangles;
	public Vector3[] normals;
	public Vector2[] uvs;
	[Tooltip("Max zakres randomu do offsetu na plaszczyznie mesha")]
	public float randomOffset = 0.0f;
	public int sizeX = 4;
	public int sizeY = 4;
	public float distance = 1f;
	public float distanceY = -1f;
	
	public void Generate()
	{
		// -1 acts as a marker for "same spacing as distance"; after the first call distanceY keeps
		// the copied value.
		if (distanceY==-1f) {
			distanceY = distance;
		}
		
		// The inner loop over sizeY moves along x, so sizeY sets the width. With sizeY 4 and
		// distance 1, x starts at -1.5 and runs -1.5, -0.5, 0.5, 1.5, centred on the origin.
		float startPosX = -((float)(sizeY-1)/2.0f)*distance;
		float startPosY = -((float)(sizeX-1)/2.0f)*distanceY;
		
		float maxX = float.MinValue;
		float minX = float.MaxValue;
		float maxZ = float.MinValue;
		float minZ = float.MaxValue;
		verts = new Vector3[sizeX * sizeY];
		uvs = new Vector2[sizeX * sizeY];
		normals = new Vector3[sizeX * sizeY];
		// Only the first (sizeX-1)*(sizeY-1)*6 entries are filled below; the rest stay 0.
		triangles = new int[verts.Length*6];
		
		m = new Mesh ();
		  
		
		float addPosition = startPosX;
		float addPositionY = startPosY;
		
		for (int i = 0; i < sizeX; ++i)
		{
			addPosition = startPosX;
			for (int j = 0; j < sizeY; ++j)
			{
				// The random jitter is in 0..randomOffset times the spacing, so points only shift
				// in the positive direction.
				verts[i + j * sizeX]  = new Vector3(addPosition + distance*UnityEngine.Random.Range(0.0f,randomOffset),addPositionY+distanceY*UnityEngine.Random.Range(0.0f,randomOffset),0);
				
				
				if(verts[i + j * sizeX].x > maxX)
					maxX = verts[i + j * sizeX].x;
				if (verts[i + j * sizeX].x < minX)
					minX = verts[i + j * sizeX].x;
				if(verts[i + j * sizeX].y > maxZ)
					maxZ = verts[i + j * sizeX].y;
				if (verts[i + j * sizeX].y < minZ)
					minZ = verts[i + j * sizeX].y;
         
				addPosition += distance;
			}
			addPositionY += distanceY;      
		}
		
		int count = 0;
		
		for (int j = 0; j < sizeY - 1;++j)
		{
			for (int i = 0; i < sizeX - 1;++i)
			{
				// Index i + j*sizeX addresses vertex row i, column j. Each cell uses corners k,
				// k+1, k+sizeX and k+sizeX+1.
				triangles[count] = (i + j * sizeX);
				triangles[count + 1] = (i + j * sizeX) + 1 + sizeX;
				triangles[count + 2] = (i + j * sizeX) + 1;
				
				triangles[count + 3] = (i + j * sizeX);
				triangles[count + 4] = (i + j * sizeX) + sizeX;
				triangles[count + 5] = (i + j * sizeX) + sizeX + 1;
				count += 6;
			}
		}
		
		float u,v;
		u = 0.0f;
		float w=Mathf.Abs(minX) + Mathf.Abs(maxX);
		float h = Mathf.Abs(minZ) + Mathf.Abs(maxZ);
		Vector2 v2;
		v2 = new Vector2();
		  
		for(int j=0;j<sizeY;++j)
		{
			for(int i=0;i<sizeX;++i)
			{
				// u maps minX..maxX to 0..1: for the 4-wide grid, x = -1.5 gives 0 and x = 1.5
				// gives 1. This holds only while minX ≤ 0 ≤ maxX.
				u = (Mathf.Abs(minX)+verts[i+j*sizeX].x)/w;
				v = (Mathf.Abs(minZ)+verts[i+j*sizeX].y)/h;
				
				v2.x = u;
				v2.y = v;
				uvs[i+j*sizeX] = v2;
			}
		}
		
		m.vertices = verts;
		m.triangles = triangles;
		m.SetUVs(0, new System.Collections.Generic.List<Vector2>(uvs));
		m.RecalculateNormals();
		
		this.GetComponent<MeshFilter> ().mesh = m;
	}
}
