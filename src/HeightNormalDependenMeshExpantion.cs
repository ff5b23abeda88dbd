using System;
using UnityEngine;

// Token: 0x02000665 RID: 1637
public class HeightNormalDependenMeshExpantion : MonoBehaviour
{
	// Token: 0x06002A82 RID: 10882 RVA: 0x00147FE3 File Offset: 0x001461E3
	public void Init()
	{
		// Each instance gets its own copy of the mesh, marked dynamic for per-frame edits.
		this.filter = base.GetComponent<MeshFilter>();
		this.m = this.filter.mesh;
		this.m.MarkDynamic();
		this.verts = this.m.vertices;
		this.originalVerts = this.m.vertices;
		this.normals = this.m.normals;
		this.maxVertHeight = float.MinValue;
		this.minVertHeight = float.MaxValue;
		// Height is measured along local z.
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
			// Vertices start fully displaced, and the first SetMeshPercentage call overwrites
			// them.
			this.verts[i] = this.originalVerts[i] + this.normals[i] * this.maxMultiplier;
		}
	}

	public float SetMeshPercentage(float percValue = -1f)
	{
		float totalDisplacement = 0f;
		// -1 reuses the stored percent, and any other value replaces it.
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
			// Example: min 0, heightDiff 1, offset 0.2, z 0.5 gives (0.5+0.2)/1.2, about 0.58.
			float vertPercent = Mathf.Clamp01((this.originalVerts[i].z - this.minVertHeight + this.offset) / (this.heightDiff + this.offset));
			if (percValue < vertPercent)
			{
				// Only vertices within offset above the threshold move, scaled by
				// maxMultiplier*(distance/offset). Vertices farther above keep their last value.
				// The default negative maxMultiplier pulls them inward.
				if (vertPercent - percValue <= this.offset)
				{
					Vector3 expansion = this.normals[i] * Mathf.Lerp(this.maxMultiplier, 0f, 1f - (vertPercent - percValue) / this.offset);
					totalDisplacement += (this.verts[i] - this.originalVerts[i] + expansion).magnitude;
					this.verts[i] = this.originalVerts[i] + expansion;
				}
			}
			else
			{
				// Vertices at or below the threshold return to their original position.
				this.verts[i] = this.originalVerts[i];
			}
		}
		this.m.vertices = this.verts;
		this.filter.mesh = this.m;
		return totalDisplacement;
	}

	// Token: 0x06002A83 RID: 10883 RVA: 0x00147FEC File Offset: 0x001461EC
	private void Awake()
	{
		this.Init();
	}

	// Token: 0x06002A84 RID: 10884 RVA: 0x00147FF4 File Offset: 0x001461F4
	private void Update()
	{
		// The mesh is reapplied every frame from percent.
		this.SetMeshPercentage(-1f);
	}

	// Token: 0x04002880 RID: 10368
	public Vector3[] verts;

	// Token: 0x04002881 RID: 10369
	public Vector3[] originalVerts;

	// Token: 0x04002882 RID: 10370
	private Vector3[] normals;

	// Token: 0x04002883 RID: 10371
	private MeshFilter filter;

	// Token: 0x04002884 RID: 10372
	private Mesh m;

	// Token: 0x04002885 RID: 10373
	[Range(0f, 1f)]
	public float percent;

	// Token: 0x04002886 RID: 10374
	public float maxVertHeight;

	// Token: 0x04002887 RID: 10375
	public float minVertHeight;

	// Token: 0x04002888 RID: 10376
	public float heightDiff;

	// Token: 0x04002889 RID: 10377
	public float maxMultiplier = -0.005f;

	// Token: 0x0400288A RID: 10378
	public float offset = 0.2f;
}
