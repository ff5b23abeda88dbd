/*
 * Deformable ground mesh task whose vertex z values stand for depth. Setup caches the mesh, its
 * vertices and triangles once, and digging or filling then edits z. Edits reach the rendered mesh
 * at once but reach the MeshCollider only when Bake sees hasChanges. Init runs the base set-up,
 * then Setup, then PrepareToUse, which leaves the ground unlocked. Saved heights are applied by a
 * coroutine that waits until the mesh is ready.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Ground : BuildingTask {
  public float stepDepthSize = 0.002f;

  [Header("Ground")] [HideInInspector] public Vector3[] verts;
  /// <summary>
  /// Holds one set per vertex, allocated in Setup.
  /// </summary>
  [HideInInspector] public HashSet<ushort>[] vertsLinks;
  public Product product;
  
  protected MeshCollider meshCollider;
  protected MeshFilter filter;
  
  public bool linkVerts = true;
  public bool initGround = true;

  protected Mesh mesh;
  
  [HideInInspector] public bool hasChanges = false;
  public bool isInteractable = false;
  protected int defaultLayer = 0;

  protected ushort[] triangles;

  public bool isReady = false;

  protected Rigidbody _rigidbody;
  public bool tmpemporaryLock = false;
  
  public virtual void Bake() {
    // Setting sharedMesh to null first makes the collider rebuild from the edited mesh. Without a
    // collider, as in preview, changes stay pending.
    if (hasChanges && meshCollider != null) {
      meshCollider.sharedMesh = null;
      meshCollider.sharedMesh = mesh;
      hasChanges = false;
    }
  }
  
  public override void Init() {
    base.Init();
    Setup();
    PrepareToUse();
  }

  protected void PrepareToUse() {
    _rigidbody = GetComponent<Rigidbody>();
    gameObject.layer = defaultLayer;
    UnlockGround();
  }

  public virtual void SetAvailableVerts(Bounds b, Transform t) { }

  public virtual void SetAvailableVertsInCapsule(float radious, float height, Bounds b, Transform t) {
  }
  
  private bool isSetUp;
  protected HoleBounds[] holeBounds;
  public GameObject boundsParent;

  protected void Setup() {
    // The guard turns repeat calls into no-ops that keep the first cached mesh.
    if (isSetUp) return;

    build = GetComponentInParent<Building>();

    if (!preview) {
      meshCollider = GetComponent<MeshCollider>();
    }

    filter = gameObject.GetComponent<MeshFilter>();
    // MeshFilter.mesh gives this object its own copy, so edits do not touch the shared asset.
    // MarkDynamic hints that vertices will change often.
    mesh = filter.mesh;

    mesh.MarkDynamic();

    verts = mesh.vertices;
    // Triangle indexes are narrowed to ushort, which holds values up to 65535.
    triangles = Array.ConvertAll(mesh.triangles, n => (ushort)n);
    vertsLinks = new HashSet<ushort>[verts.Length];

    // With no boundsParent set, HoleBounds are looked for under the parent building's object.
    if (boundsParent == null) {
      if (build != null) {
        boundsParent = build.gameObject;
      }
    }

    if (boundsParent != null) {
      holeBounds = boundsParent.GetComponentsInChildren<HoleBounds>();
    }

    if (holeBounds != null) {
      for (int i = 0; i < holeBounds.Length; i++) {
        holeBounds[i].Init(this);
      }
    }

    isSetUp = true;
  }

  public virtual void Revers(Vector3 point) { }
  public virtual float Revers(Vector3 point, Vector3 sourcePosition, float vehilceDropSpeed, ref float radious, Collider hitCollider = null, float vehicleQuantity = -1) { return -1;}
  public virtual float Revers(Vector3 point, Vector3 vehiclePosition, float vehicleRadious, float quantity, float dist, float radious) {return -1;}
  public virtual float Dig(Vector3 point, Vector3 vehiclePosition, float vehicleRadious, float quantity, float maxDepth, float radious) {return -1;}
  
  /// <summary>
  /// Unlocks the ground, flattens every vertex to z 0 and flags the collider for the next Bake.
  /// </summary>
  public override void ResetTask(Building build = null) {
    UnlockGround();
    for (int i = 0; i < verts.Length; i++) {
      verts[i].z = 0;
    }      
    mesh.vertices = verts;
    mesh.RecalculateNormals();
    mesh.OptimizeIndexBuffers();
    filter.mesh = mesh;
    hasChanges = true;
  }

  public override void LoadVariables(float[] heights) {
    StartCoroutine("LoadHeightsCoroutine", heights);
  }

  protected virtual IEnumerator LoadHeightsCoroutine(float[] heights) {
    if (heights == null) yield break;
    
    // Waits until Setup has run and there is exactly one vertex per height, then waits one more
    // frame.
    while (mesh == null || filter == null || (verts == null || verts.Length != heights.Length)) {
      yield return new WaitForEndOfFrame();
    }
    yield return new WaitForEndOfFrame();

    if (heights.Length > 0) {
      for (int i = 0; i < verts.Length; i++) {
        verts[i].z = heights[i];
      }
    } 
    mesh.vertices = verts;
    mesh.RecalculateNormals();
    mesh.OptimizeIndexBuffers();
    filter.mesh = mesh;
    hasChanges = true;
    loaded = true;
    // The percentage is taken before waiting for isReady, so it reflects the heights just loaded.
    var percent = GetPercent();
    while (!isReady) yield return new WaitForEndOfFrame();
    JobProgress(percent);
  }

  public virtual float GetPercent() {
    return -1;
  }

  /// <summary>
  /// The base lock ignores the vertex list and blocks the whole ground, and IsUnlocked likewise
  /// ignores vert.
  /// </summary>
  public virtual void LockGround(List<ushort> verts = null) {
    isInteractable = false;
  }

  public virtual bool IsUnlocked(ushort vert = ushort.MaxValue) {
    return isInteractable;
  }

  public virtual void UnlockGround(List<ushort> verts = null) {
    isInteractable = true;
  }
}
