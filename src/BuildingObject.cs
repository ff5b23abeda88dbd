/*
 * Asset describing one building: its phases, size and a prefab path that LoadBuilding resolves
 * under the Resources "BuildingsPrefs" folder.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingObject : ScriptableObject 
{
	public string prefabPath = string.Empty;
    public List<BuildingPhase> phases = new List<BuildingPhase>();
    public BuildingProject.ProjectSize buildingSize;

    public GameObject LoadBuilding()
	{
		// Resources.Load returns null when nothing matches this path.
		GameObject go = (GameObject)Resources.Load("BuildingsPrefs/" + prefabPath, typeof(GameObject));
        return go;
	}

    public bool CanBuild()
    {
        return true;
    }
}
