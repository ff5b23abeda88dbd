using UnityEngine;

// Token: 0x020008E0 RID: 2272
public class HoleBounds : MonoBehaviour
{
	// Token: 0x060038C9 RID: 14537 RVA: 0x0020500E File Offset: 0x0020320E
	public void Init(Ground g)
	{
		this.col = base.GetComponent<Collider>();
		if (g != null)
		{
			// Box colliders use the bounds of child meshes, and capsules use their radius and
			// height.
			if (this.col is BoxCollider)
			{
				foreach (MeshFilter meshFilter in base.GetComponentsInChildren<MeshFilter>())
				{
					g.SetAvailableVerts(meshFilter.mesh.bounds, base.transform);
				}
			}
			if (this.col is CapsuleCollider)
			{
				g.SetAvailableVertsInCapsule((this.col as CapsuleCollider).radius, (this.col as CapsuleCollider).height, this.col.bounds, base.transform);
			}
			// used is set only when a ground was given.
			this.used = true;
		}
	}

	// Token: 0x040033B2 RID: 13234
	public bool used;

	// Token: 0x040033B3 RID: 13235
	public LayerMask targetLayer;

	// Token: 0x040033B4 RID: 13236
	private Collider col;
}
