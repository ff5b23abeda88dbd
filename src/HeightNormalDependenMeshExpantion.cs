/*
 * Pushes mesh vertices along their normals in a band just above a fill level. Init caches the
 * original vertices, normals and local-z range. SetMeshPercentage, run every frame from Update,
 * then restores vertices at or below the level and displaces those within offset above it.
 * Vertices above the band keep whatever position verts last held for them.
 */
using System;
using UnityEngine;

public class HeightNormalDependenMeshExpantion : MonoBehaviour
{
	public void Init()
	{
		this.filter = base.GetComponent<MeshFilter>();
		this.m = this.filter.mesh;
		this.m.MarkDynamic();
		this.verts = this.m.vertices;
		this.originalVerts = this.m.vertices;
		this.normals = this.m.normals;
		this.maxVertHeight = float.MinValue;
		this.minVertHeight = float.MaxValue;
		foreach (Vector3 vert in this.verts)
		{
			if (vert.z < this.minVertHeight)
			{
				this.minVertHeight = vert.z;
			}
			if (vert.z > this.maxVertHeight)
			{
				this.maxVertHeight = vert.z;
			}
		}
		this.heightDiff = this.maxVertHeight - this.minVertHeight;
		for (int i = 0; i < this.verts.Length; i++)
		{
			// verts starts fully expanded, but the mesh itself is updated only by
			// SetMeshPercentage.
			this.verts[i] = this.originalVerts[i] + this.normals[i] * this.maxMultiplier;
		}
	}

	public float SetMeshPercentage(float percValue = -1f)
	{
		float totalDisplacement = 0f;
		if (percValue == -1f)
		{
			percValue = this.percent;
		}
		else
		{
			this.percent = percValue;
		}
		for (int i = 0; i < this.verts.Length; i++)
		{
			// Normalised height. Example: minZ 0, heightDiff 1, offset 0.2, so a vertex at z 0.5
			// gives (0.5 + 0.2) / 1.2 ≈ 0.58.
			float vertPercent = Mathf.Clamp01((this.originalVerts[i].z - this.minVertHeight + this.offset) / (this.heightDiff + this.offset));
			if (percValue < vertPercent)
			{
				if (vertPercent - percValue <= this.offset)
				{
					// t is 0 at the top of the band, giving full maxMultiplier, and 1 at the
					// level, giving none. Example: percent 0.5, vertPercent 0.6, offset 0.2 gives
					// t 0.5 and half of maxMultiplier.
					Vector3 expansion = this.normals[i] * Mathf.Lerp(this.maxMultiplier, 0f, 1f - (vertPercent - percValue) / this.offset);
					// Adds the length of the old displacement plus the new expansion for each
					// vertex moved in the band.
					totalDisplacement += (this.verts[i] - this.originalVerts[i] + expansion).magnitude;
					this.verts[i] = this.originalVerts[i] + expansion;
				}
			}
			else
			{
				this.verts[i] = this.originalVerts[i];
			}
		}
		this.m.vertices = this.verts;
		this.filter.mesh = this.m;
		return totalDisplacement;
	}

	private void Awake()
	{
		this.Init();
	}

	private void Update()
	{
		this.SetMeshPercentage(-1f);
	}

	public Vector3[] verts;

	public Vector3[] originalVerts;

	private Vector3[] normals;

	private MeshFilter filter;

	private Mesh m;

	[Range(0f, 1f)]
	public float percent;

	public float maxVertHeight;

	public float minVertHeight;

	public float heightDiff;

	/// <summary>
	/// Negative by default, so vertices move against their normals.
	/// </summary>
	public float maxMultiplier = -0.005f;

	public float offset = 0.2f;
}
