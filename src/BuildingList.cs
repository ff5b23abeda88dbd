/*
 * Asset holding two building lists: all buildings and project buildings.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BuildingList : ScriptableObject
{
    public List<BuildingObject> allBuildings;
    public List<BuildingObject> projectBuildings;
}
