/*
 * Tracks the objects currently inside this trigger: entering adds one, leaving removes it, and the
 * set is built in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class DiggingFinishTrigger : MonoBehaviour {

	public HashSet<GameObject> canFinish;

	void Awake() {
		canFinish = new HashSet<GameObject>();
	}

	void OnTriggerEnter(Collider col) {
		canFinish.Add(col.gameObject);
	}

	void OnTriggerExit(Collider col) {
		canFinish.Remove(col.gameObject);
	}
}
