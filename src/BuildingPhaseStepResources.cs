/*
 * Phase step that names a single resource asset.
 */
using UnityEngine;

public class BuildingPhaseStepResources : BuildingPhaseStep {
	public ResourcesObject resource;
}
