/*
 * Asset listing a phase's resources and its ordered list of steps.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingPhase : ScriptableObject {
	public ResourcesObject[] resources;
	public List<BuildingPhaseStep> steps;
}
