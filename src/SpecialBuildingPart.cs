/*
 * Wraps one separately built part of a larger building run by a BigSpecialBuildingManager, holding
 * its Building and project. Init wires the part to the manager's ground and must run before use.
 * Save and Load pack and restore the building's plot data, and Load ignores data saved for another
 * project.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class SpecialBuildingPart {
  public Building build;
  
  private BuildingProject project;
  private BuildingSaveData bsd;
  private BigSpecialBuildingManager sbm;

  public SpecialBuildingPart(Building b, BuildingProject bp, BigSpecialBuildingManager sbm) {
    build = b;
    project = bp;
    bsd = build.GetComponent<BuildingSaveData>();
    this.sbm = sbm;
  }

  /// <summary>
  /// Leaves build and bsd unset, so build must be assigned before Init, Save or Load.
  /// </summary>
  public SpecialBuildingPart(BuildingProject bp, BigSpecialBuildingManager sbm) {
    project = bp;
    this.sbm = sbm;
  }
  
  public SpecialBuildingPart(Building build, Quaternion rotation, Vector3 position, BigSpecialBuildingManager sbm) {
    this.build = build;
    project = build.project;
    // Rotate adds these angles to the current rotation instead of replacing it.
    build.transform.Rotate(rotation.eulerAngles);
    build.transform.localPosition = position;
    this.sbm = sbm;
  }

  public void Init() {
    bsd = build.GetComponent<BuildingSaveData>();
    // The back-reference and shared ground are set before build.Init, so it starts with them.
    build.sendEvents = false;
    build.sb = this;
    build.ground = sbm.ground;
    build.Init(sbm.terrainType, project);
  }

  public PlotData Save() {
    PlotData pd = new PlotData();
    bsd.PackData(ref pd);
    pd.project = project;
    // A finished part is saved with no current task, so its load ends its last task too.
    if (build.finished) pd.currentTask = null;
    return pd;
  }

  public void Load(PlotData pd) {
    if (project == pd.project) {
      build.LoadData(pd);
    }
  }
  public void UpdatePercentage() {
    sbm.UpdatePercentage();
  }
}
