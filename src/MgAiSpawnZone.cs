// Game component: an area of road where traffic cars may appear; sites block nearby points while they work.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds traffic spawn points. A point whose disableCounter is above 0 (construction sites nearby
/// count it up and down) must not spawn cars. Points are taken from the child transforms when the
/// list is empty.
/// </summary>
public class MgAiSpawnZone : MonoBehaviour
{
	[System.Serializable]
	public class SpawnPoint
	{
		public Vector3 position;
		public int disableCounter = 0;
	}

	public List<SpawnPoint> spawnPoints = new List<SpawnPoint>();

	private void Awake()
	{
		if (spawnPoints == null)
		{
			spawnPoints = new List<SpawnPoint>();
		}
		if (spawnPoints.Count == 0)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				SpawnPoint sp = new SpawnPoint();
				sp.position = transform.GetChild(i).position;
				spawnPoints.Add(sp);
			}
		}
	}

	/// <summary>
	/// The usable points (disableCounter 0).
	/// </summary>
	public List<SpawnPoint> GetFreePoints()
	{
		List<SpawnPoint> free = new List<SpawnPoint>();
		for (int i = 0; i < spawnPoints.Count; i++)
		{
			if (spawnPoints[i] != null && spawnPoints[i].disableCounter <= 0)
			{
				free.Add(spawnPoints[i]);
			}
		}
		return free;
	}
}
