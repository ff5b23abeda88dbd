/*
 * Keeps a ground's per-part mesh colliders in step with its vertex heights, and reports digging
 * progress to receivers found above the transforms passed in. SetAvailableVerts registers each
 * receiver with the vertices inside its bounds and the parts those vertices touch. UpdateColliders
 * rebuilds the queued part colliders and queues every receiver that tracks a rebuilt part.
 * UpdateReceivers then turns each queued receiver's vertex depths into a progress fraction.
 * Locking can cover the whole ground, or single vertices held in blockedPoints.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingGroundProxy : BuildingGround {
  private HashSet<ushort> tmpHashSet;

  private List<BuildingGroundProxyReceiver> listeners;
  /// <summary>
  /// Receivers waiting for a progress report: UpdateColliders fills it without duplicates and
  /// UpdateReceivers drains it.
  /// </summary>
  private Queue<BuildingGroundProxyReceiver> listenersToUpdate;
  /// <summary>
  /// Vertex indexes locked one by one, kept apart from the whole-ground lock held by the base
  /// class.
  /// </summary>
  private HashSet<ushort> blockedPoints;

  protected override void Awake() {
    base.Awake();
    tmpHashSet = new HashSet<ushort>();
    listeners = new List<BuildingGroundProxyReceiver>();
    listenersToUpdate = new Queue<BuildingGroundProxyReceiver>();
    blockedPoints = new HashSet<ushort>();
  }

  public override void UpdateColliders(bool updateAllColliders) {
    if (points == null || points.Length == 0) {
      return;
    }

    int cI = 0;

    // With updateAllColliders, the queue is replaced by every part, each encoded by
    // PartIndexesIntoUshort.
    if (updateAllColliders) {
      collidersToUpdate.Clear();
      for (int x = 0; x < howManyPartsX; x++) {
        for (int y = 0; y < howManyPartsY; y++) {
          cI = PartIndexesIntoUshort(x, y);
          collidersToUpdate.Add((ushort)cI);
        }
      }
    }

    int i, j, t;
    
    Vector3 offset = new Vector3(0, 0, 1);
    
    foreach (ushort kp in collidersToUpdate) {
      decodePartIndex = UshortIntoPartIndexes(kp);
      i = decodePartIndex.Key;
      j = decodePartIndex.Value;
      
      // A receiver is queued once even when several of its parts are rebuilt.
      for (int l = 0; l < listeners.Count; l++) {
        if (listeners[l].trackingParts.Contains(kp) && !listenersToUpdate.Contains(listeners[l])) {
          listenersToUpdate.Enqueue(listeners[l]);
        }
      }
      t = 0;
      // The buffer is reused between parts and is reallocated only when a part's vertex count
      // differs, so its length always matches the current part.
      if (vectorsColliderUpdateArray == null || vectorsColliderUpdateArray.Length != points[j, i].Count) {
        vectorsColliderUpdateArray = new Vector3[points[j, i].Count];
      }
      foreach (int p in points[j, i]) {
        // While the whole ground is locked, the collider is built flat: subtracting (0,0,1) times
        // z turns (3, 2, -0.5) into (3, 2, 0).
        if (IsUnlocked() == false) {
          vectorsColliderUpdateArray[t++] = verts[p] - offset * verts[p].z;
        } else {
          vectorsColliderUpdateArray[t++] = verts[p];
        }
      }
      meshes[j,i].vertices = vectorsColliderUpdateArray;
      mesh.RecalculateBounds();
      // Clearing sharedMesh before assigning it again makes the collider take up the changed
      // vertices.
      mc1[j, i].sharedMesh = null;
      mc1[j, i].sharedMesh = meshes[j, i];
    }

    collidersToUpdate.Clear();
    UpdateReceivers();
  }

  /// <summary>
  /// A receiver's progress is the mean, over its tracked vertices, of z clamped at -maxHoleDepth
  /// and divided by -maxHoleDepth. With maxHoleDepth 2, z -1 counts 0.5, z -3 counts 1 and z 0.4
  /// counts -0.2. Finished receivers are dropped without a report.
  /// </summary>
  private void UpdateReceivers() {
    BuildingGroundProxyReceiver receiver;
    float dP = 0;
    float cV = 0;
    while (listenersToUpdate.Count > 0) {
      receiver = listenersToUpdate.Dequeue();
      if (receiver.finished) continue;
      cV = receiver.trackingVerts.Count;
      dP = 0;
      foreach (var p in receiver.trackingVerts) {
        dP += Mathf.Clamp((float)verts[p].z, -maxHoleDepth, float.MaxValue) / -maxHoleDepth;  
      }
      receiver.ReceiveProgress(dP / cV);
    }
  }
  
  public override void SetAvailableVerts(Bounds b, Transform t) {
    if (diggableVerts == null) {
      diggableVerts = new HashSet<ushort>();
    }

    if (tmpHashSet == null) {
      tmpHashSet = new HashSet<ushort>();
    }
    
    if (listeners == null) {
      listeners = new List<BuildingGroundProxyReceiver>();
    }

    BuildingGroundProxyReceiver bgpr = t.GetComponentInParent<BuildingGroundProxyReceiver>();
    if (bgpr == null) return;

    // The tracking sets are created only on a receiver's first registration, so later calls add to
    // them.
    if (!listeners.Contains(bgpr)) {
      bgpr.trackingVerts = new HashSet<ushort>();
      bgpr.trackingParts = new HashSet<ushort>();
      listeners.Add(bgpr);
    }

    // The search radius is half the diagonal of t's x/y scale plus about one part diagonal. Scale
    // 4 by 2 gives sqrt(2²+1²) ≈ 2.24, plus 1.415 for a partLenght of 1.
    float distToBeTested = Mathf.Sqrt(t.lossyScale.x/2 * (t.lossyScale.x/2) + t.lossyScale.y/2 * (t.lossyScale.y/2));
    distToBeTested += partLenght * 1.415f;

    bgpr.ground = this;
    ushort[] indexes;
    
    for (int i = 0; i < howManyPartsX; i++) {
      for (int j = 0; j < howManyPartsY; j++) {
        // This is a pre-filter on each part's first vertex, done before every vertex is tested
        // against b in t's local space.
        if (Vector3.Distance(transform.InverseTransformPoint(t.position), verts[points[i, j][0]]) < distToBeTested) {
          for (ushort k = 0; k < points[i,j].Count; k++) {
            if (b.Contains(t.InverseTransformPoint(transform.TransformPoint(verts[points[i,j][k]])))) {
              diggableVerts.Add(points[i,j][k]);
              bgpr.trackingVerts.Add(points[i,j][k]);
              indexes = GetPartIndex(points[i,j][k]);
              // Entry 0 of the GetPartIndex result is the bound: part keys are read from index 1
              // up to one below it.
              for (int l = 1; l < indexes[0]; l++) {
                bgpr.trackingParts.Add(indexes[l]);
              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Receivers are matched by build, so the default null resets only receivers whose build is null.
  /// </summary>
  public override void ResetTask(Building build = null) {
    StopCoroutine("FinishHoleCoroutine");

    for (int i = 0; i < listeners.Count; i++) {
      if (listeners[i].build == build) {
        foreach (var kp in listeners[i].trackingVerts) {
          verts[kp].z = 0;
        }
      }
    }

    UpdateMesh(true);
  }

  public override void Finish(bool skippded = false) {
    // Starting the coroutine by name is what lets ResetTask stop it by name.
    StartCoroutine("FinishHoleCoroutine");
  }

  /// <summary>
  /// Every vertex tracked for b is set to -maxHoleDepth, which counts as progress 1.
  /// UpdateColliders(false) then rebuilds only the parts already queued.
  /// </summary>
  public void Finish(Building b) {
    for (int i = 0; i < listeners.Count; i++) {
      if (listeners[i].build == b) {
        foreach (var kp in listeners[i].trackingVerts) {
          verts[kp].z = -maxHoleDepth;
        }
      }
    }

    UpdateMesh(true);
    UpdateColliders(false);
  }

  /// <summary>
  /// A null list locks the whole ground through the base class. A list only adds those vertices to
  /// blockedPoints.
  /// </summary>
  public override void LockGround(List<ushort> verts = null) {
    if (verts == null) {
      base.LockGround(null);
    } else {
      blockedPoints.UnionWith(verts);
    }
  }

  /// <summary>
  /// ushort.MaxValue marks the whole-ground query, so vertex 65535 cannot be checked on its own.
  /// </summary>
  public override bool IsUnlocked(ushort vert = ushort.MaxValue) {
    if (vert == ushort.MaxValue) {
      return base.IsUnlocked();
    }
    return !blockedPoints.Contains(vert);
  }
  
  public override void UnlockGround(List<ushort> verts = null) {
    if (verts == null) {
      base.UnlockGround(null);
    } else {
      foreach (var vert in verts) {
        blockedPoints.Remove(vert);
      }
    }
  }
  
  public override void LoadVariables(PlotData pd) {
    var verts = pd.groundVerts;
    base.LoadVariables(verts);
    JobProgress(GetPercent());
  }
}
