/*
 * Plain data holder for a building's bought, active and worker flags and its template name.
 */
using UnityEngine;

public class BuildingObjectData {
	public bool isBought;
	public bool isActive;
	public string selectedTemplate;
	public bool isWorkerActive;
}
