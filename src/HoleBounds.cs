/*
 * Init hands a Ground the shape of this object's collider so it can mark vertices inside it. Box
 * colliders pass each child mesh's bounds, capsule colliders pass radius, height and world bounds,
 * and used becomes true whenever a ground is given.
 */
using UnityEngine;

public class HoleBounds : MonoBehaviour
{
	public void Init(Ground g)
	{
		this.col = base.GetComponent<Collider>();
		if (g != null)
		{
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
			this.used = true;
		}
	}

	public bool used;

	public LayerMask targetLayer;

	private Collider col;
}
