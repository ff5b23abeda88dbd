/*
 * Trigger component tied to a resource and ground; its trigger handler is empty.
 */
using UnityEngine;

public class BuildingResourceDelivery : MonoBehaviour {
	public ResourcesObject resource;
	public BuildingGround buildingGround;

	void OnTriggerEnter(Collider col) {
    }

}
