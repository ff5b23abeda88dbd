/*
 * Moves each snappable onto the spawn location with the same index and makes its rigidbody
 * kinematic so it stays put. snappables must have at least as many entries as spawnLocations.
 */
using System.Collections.Generic;
using UnityEngine;

public class RelocateSnappableElements : MonoBehaviour
{
	public void SetSnappablesPosition(List<SnappableObject> snappables)
	{
		for (int i = 0; i < this.spawnLocations.Count; i++)
		{
			snappables[i].transform.position = this.spawnLocations[i].position;
			snappables[i].transform.rotation = this.spawnLocations[i].rotation;
			snappables[i]._rigidbody.isKinematic = true;
		}
	}

	public List<Transform> spawnLocations;
}
