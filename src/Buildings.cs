/*
 * Scene-wide registry of building sites, grounds, templates, step behaviours and resource
 * buildings, reached through a lazily cached singleton. GetInstance looks up an object named
 * Buildings on its first call, so such an object must exist in the scene by then.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Buildings : MonoBehaviour
{
    public Building[] buildingSites;
    public BuildingGround[] grounds;
    public BuildingObject[] templates;
    public StepBehavior[] stepBehaviors;

    public List<ResourceBuilding> resourceBuildings = new List<ResourceBuilding>();

    private static Buildings _instance = null;
    public static Buildings GetInstance()
    {
        if (_instance == null)
        {
            _instance = GameObject.Find("Buildings").GetComponent<Buildings>();
        }
        return _instance;
    }

    public ResourceBuilding GetResourceBuilding(ResourcesObject resourceObject)
    {
        // Returns the first resource building whose resources list contains the object, or null
        // when none does.
        return resourceBuildings.Find(n => n.resources.Contains(resourceObject));
    }
}
