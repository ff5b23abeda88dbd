using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Object whichs contains the information about the list of all buildings projects.
/// </summary>
[Serializable]
public class BuildingProjectsList : ScriptableObject
{
    /// <summary>
    /// The list of all buildings.
    /// </summary>
    public List<BuildingProject> list = new List<BuildingProject>();
}
