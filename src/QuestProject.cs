/*
 * A building project with a time limit and its completed phases.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestProject : BuildingProject {

	public float timeLimit = 20f;
	public List<ConstructionPhase> completedPhases;
}
