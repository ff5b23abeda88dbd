/*
 * Resource-producing building with display text, the resources it offers and the points where they
 * appear. SpawnResources loads the object once and, for each of number units, places it at the
 * first clear spawn point; a unit with no clear point is not spawned.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourceBuilding : MonoBehaviour
{
    /// <summary>
    /// Hides UnityEngine.Object.name, so name read through this type gives this text.
    /// </summary>
    public string name = "<building_name>";
    [TextArea]
    public string description = "<building_description>";

    public List<ResourcesObject> resources = new List<ResourcesObject>();
    public List<ResourcesSpawnPoint> spawnPoints = new List<ResourcesSpawnPoint>();

    public virtual void SpawnResources(ResourcesObject resourceObject, int number)
    {
        GameObject obj = resourceObject.Load();

        for (int i = 0; i < number; i++)
        {
            ResourcesSpawnPoint point = spawnPoints.Find(n => n.IsClear());
            if (point != null)
            {
                point.Spawn(obj);
            }
            else
            {
            }
        }
    }
}
