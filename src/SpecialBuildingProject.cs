/*
 * Asset for a special building, holding the experience a profile needs and the Resources names of
 * its part prefabs.
 */
using UnityEngine;

public class SpecialBuildingProject : ScriptableObject {
  
  public BuildingProject buildingProject;
  
  public int reqiredExp;

  [Tooltip("prefaby poszczegolnych czesci(jesli budynek sklada sie z wielu czesci(odzielnych budow)).")]
  public string[] prefabsNames;

  public bool CanTake() {
    return GameController.getInstance().currentProfile.GetExp() >= reqiredExp;
  }

  public GameObject GetPrefab(int index) {
    GameObject prefab = null;
    // An index past the end gives null, while a negative index throws.
    if (prefabsNames.Length > index) {
      prefab = Resources.Load<GameObject>("ConstructionPrefabs/" + prefabsNames[index]);
    }
    return prefab;
  }
}
