/*
 * Starts three endless coroutines. Each waits 3 seconds, then acts once per second on
 * UniqueObjectManager's objects: it spawns or destroys prefabs, re-parents the first created
 * object, or rescales a random scene object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UniqueGameLogic : MonoBehaviour {
	public void Start()
	{
		StartCoroutine(DestroyOrCreateRoutine(3.0f, 1.0f));
		StartCoroutine(ScaleRoutine(3.0f, 1.0f));
		StartCoroutine(MakeChildRoutine(3.0f, 1.0f));
	}

	public IEnumerator DestroyOrCreateRoutine(float delaySeconds, float runEverySeconds)
	{
		yield return new WaitForSeconds(delaySeconds);
		while(true)
		{
			// Spawns one object per second until ten exist. After that it alternates between
			// destroying a random object and spawning a new one, so the count stays at 9 or 10.
			if(UniqueObjectManager.CreatedObjects.Count > 9)
			{
				UniqueObjectManager.DestroyObject(UniqueObjectManager.CreatedObjects[Random.Range(0, UniqueObjectManager.CreatedObjects.Count)]);
			}
			else
			{
				UniqueObjectManager.InstantiatePrefab(
					UniqueObjectManager.Prefabs[Random.Range(0, UniqueObjectManager.Prefabs.Length)].name, 
					Random.insideUnitSphere * 10, 
					Random.rotation);
			}
			yield return new WaitForSeconds(runEverySeconds);
		}
	}

	public IEnumerator MakeChildRoutine(float delaySeconds, float runEverySeconds)
	{
		yield return new WaitForSeconds(delaySeconds);
		while(true)
		{
			if(UniqueObjectManager.CreatedObjects.Count > 4)
			{
				// The random index starts at 1, so the first object is never parented to itself.
				UniqueObjectManager.CreatedObjects[0].transform.parent = UniqueObjectManager.CreatedObjects[Random.Range(1, UniqueObjectManager.CreatedObjects.Count)].transform;
			}
			yield return new WaitForSeconds(runEverySeconds);
		}
	}

	public IEnumerator ScaleRoutine(float delaySeconds, float runEverySeconds)
	{
		yield return new WaitForSeconds(delaySeconds);
		while(true)
		{
			// insideUnitSphere gives each axis a value between -1 and 1, so scales can be negative
			// or near zero.
			UniqueObjectManager.SceneObjects[Random.Range(0, UniqueObjectManager.SceneObjects.Length)].transform.localScale = Random.insideUnitSphere;
			yield return new WaitForSeconds(runEverySeconds);
		}
	}
}
