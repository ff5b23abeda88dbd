using System.Collections.Generic;
using UnityEngine;

// Token: 0x020007BB RID: 1979
public class RelocateSnappableElements : MonoBehaviour
{
	// Token: 0x06003081 RID: 12417 RVA: 0x0017979C File Offset: 0x0017799C
	public void SetSnappablesPosition(List<SnappableObject> snappables)
	{
		// The loop is driven by spawnLocations, so snappables needs at least as many entries.
		// Making them kinematic keeps them at the set pose.
		for (int i = 0; i < this.spawnLocations.Count; i++)
		{
			snappables[i].transform.position = this.spawnLocations[i].position;
			snappables[i].transform.rotation = this.spawnLocations[i].rotation;
			snappables[i]._rigidbody.isKinematic = true;
		}
	}

	// Token: 0x04002B42 RID: 11074
	public List<Transform> spawnLocations;
}
