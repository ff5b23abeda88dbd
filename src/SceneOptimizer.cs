/*
 * Prepares the children for rendering with a single LOD level. Disabled MeshRenderers are
 * stripped: the whole object goes when it has no Collider, otherwise only the renderer and
 * MeshFilter go. All existing LODGroups are removed, and one group on this object then holds every
 * remaining enabled renderer.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneOptimizer : MonoBehaviour
{
	[Tooltip ("Zasieg grupy LOD")]
	public float LODRange = 0.4f;

	public void PrintObjectNumber()
	{
		List<MeshRenderer> meshList = new List<MeshRenderer>();
		meshList.AddRange(this.GetComponentsInChildren<MeshRenderer>());

		List<MeshRenderer> disabled = meshList.FindAll(n => { return !n.enabled; });

		for (int i = 0; i < disabled.Count; i++)
		{
			meshList.Remove(disabled[i]);
			if (disabled[i].GetComponent<Collider>() == null)
			{
				DestroyImmediate(disabled[i].gameObject);
				continue;
			}

			if (disabled[i].GetComponent<MeshFilter>() != null)
			{
				DestroyImmediate(disabled[i].GetComponent<MeshFilter>());
			}
			DestroyImmediate(disabled[i]);
		}

		// Drops entries already destroyed, since the renderer list can still hold them.
		meshList.RemoveAll(n => n == null || !n.enabled);

        // GetComponentsInChildren includes this object, so its own LODGroup is removed too, and
        // the lines below normally add a new one.
        LODGroup[] lods = GetComponentsInChildren<LODGroup>();
        for(int i=0; i<lods.Length; i++)
        {
            DestroyImmediate(lods[i]);
        }

		LODGroup group = this.GetComponent<LODGroup>();
		if (group == null)
			group = this.gameObject.AddComponent<LODGroup>();

        LOD[] g = new LOD[1];
		// Renderers are culled once the group falls below this fraction of screen height, 0.4 by
		// default.
		g[0].screenRelativeTransitionHeight = LODRange;
		g[0].renderers = meshList.ToArray();

		group.SetLODs(g);
		group.RecalculateBounds();


	}
}
