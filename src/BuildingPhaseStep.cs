/*
 * Asset giving a phase step a name and a multi-line description.
 */
using UnityEngine;

public class BuildingPhaseStep : ScriptableObject {
	public string name;
	[TextArea]
	public string description;
}
