/*
 * Phase step listing, for each construction size, the vehicles the step needs.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingPhaseStepAction : BuildingPhaseStep {
	[System.Serializable]
	public class PhaseStepVehicle{
		public BuildingProject.ProjectSize constructionSize;
		public List<VehicleObject> vehiclesNeeded;
	}
	public PhaseStepVehicle[] vehiclesNeeded;
}
