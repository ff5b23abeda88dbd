/*
 * Asset describing a resource and its vehicles; Load fetches its prefab by path through
 * Resources.Load, which returns null when no asset exists there.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcesObject : ScriptableObject {
	public string name = "";
	[TextArea]
	public string description = "";
	public string prefabPath = "";
	public List<VehicleObject> vehiclesForTransport;
	public List<VehicleObject> vehiclesForPickup;

	public ResourceBuilding resourceBuilding;

	public GameObject Load(){
		return (GameObject)Resources.Load(prefabPath, typeof(GameObject));
	}
}
