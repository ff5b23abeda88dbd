/*
 * Declares a phase object with five public GameObject references.
 */
using UnityEngine;

public class BuildingFoundation : BuildingPhaseObject {
	public GameObject topGround;
	public GameObject digging;
	public GameObject concrete;
	public GameObject building;
	public GameObject buildingPrefabs;
}
