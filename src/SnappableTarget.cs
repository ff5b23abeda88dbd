/*
 * Runs a building task in which loose snappable pieces are matched to hidden target slots on a
 * construction. Start hides the slots and pieces, Init shows them as transparent, collider-less
 * ghosts, and each SnappedObject call raises progress as the share of slots filled. Pieces and
 * slots are matched by mesh: the same mesh name, or the same vertex and triangle-index counts,
 * sometimes also checked by the UV at the middle vertex. snappedObjectsSet records the filled
 * slots so that none is offered twice, and it is used by matching, loading, coloring and quest
 * guidance. LoadVariables rebuilds this state from PlotData, and GetQuestTarget picks the
 * transform that quest guidance points to.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Artngame.SKYMASH.TDM_N;
using Artngame.SKYMASH.TDM;

public class SnappableTarget : BuildingTask
{
    [Header("SnappableTarget")]
    public SnappableObject[] snappableObjects;

    /// <summary>
    /// Slot objects that pieces snap onto; their count is the denominator of every progress value.
    /// </summary>
    public List<GameObject> targets;
    public GameObject finishedObject;

    public float percentage = 0;
    /// <summary>
    /// Kept as a float so the divisions in SnappedObject and LoadVariables give fractions, e.g. 3
    /// connected of 4 targets gives 0.75 rather than 0.
    /// </summary>
    public float connectedObjects = 0;
    public bool finished = false;

    public bool disableSnappableObjects = true;
    public bool savePositions = true;
    public float minDistFromConstruction = 20f;

    /// <summary>
    /// Static, so every instance shares these colors; each Init overwrites them from the
    /// environment configuration.
    /// </summary>
    public static Color highlightedColor = Color.white;
    public static Color targetColor = Color.white;
    public static Color unchangedColor = Color.white;

    /// <summary>
    /// Targets already filled; may be null before Start, so FindMatchingTargets and
    /// LoadVisibleWalls create it themselves.
    /// </summary>
    protected HashSet<GameObject> snappedObjectsSet;

    /// <summary>
    /// Filled once on the first GetQuestTarget call and never rebuilt, so vehicles added to the
    /// list later are not considered.
    /// </summary>
    List<Vehicle> tmpRequiredVehicles;
    /// <summary>
    /// Reused buffer of the pieces with the lowest queue value, cleared on each GetQuestTarget
    /// call.
    /// </summary>
    List<SnappableObject> potentialTargets;

    public Material transparentMat;
    public Material opaqueMat;

	protected virtual void Start()
	{
		if(snappedObjectsSet == null){
			snappedObjectsSet = new HashSet<GameObject>();
		}

        build = GetComponentInParent<Building>();

        // When Init has already run, hiding here would undo the targets and pieces it just showed.
        if (!inited) 
		{
			for (int i = 0; i < targets.Count; i++) 
				targets [i].SetActive (false);
		}
        if (disableSnappableObjects && !inited)
        {
            for (int i = 0; i < snappableObjects.Length; i++)
                snappableObjects[i].gameObject.SetActive(false);
        }
    }

    public override void Init()
    {
        if (disableSnappableObjects)
        {
            for (int i = 0; i < snappableObjects.Length; i++)
                snappableObjects[i].gameObject.SetActive(true);
        }

        // Targets appear as ghosts with their colliders off; LoadSnappedTargets turns colliders
        // back on for filled ones.
        for (int i = 0; i < targets.Count; i++) {
			targets [i].SetActive (true);
			Collider[] cs = targets [i].GetComponentsInChildren <Collider> ();
			for (int j = 0; j < cs.Length; j++) {
				cs [j].enabled = false;
			}
		}

        highlightedColor = GameController.getInstance().environmentConfiguration.targetObjectColor;
		targetColor = GameController.getInstance().environmentConfiguration.snappTargetObjectColor;
        unchangedColor = GameController.getInstance().environmentConfiguration.unsnappedObjectColor;

        // After a load, LoadVariables has already set materials and made restored targets opaque,
        // so repainting here would turn them transparent again.
        if (!loaded)
        {
            ChangeAllMaterials(true);
            SelectAll(false);
        }

        inited = true;
    }

    public override void Finish(bool skippded = false)
    {
        // Resets the color override of unfilled targets before they are hidden.
        SelectAll(false);
        base.Finish(false);

		if(targets != null){
			for (int i = 0; i < targets.Count; i++) 
			{
                if(targets[i] != null)
				    targets [i].SetActive (false);
			}
		}


		if(snappableObjects != null){
        	for (int i = 0; i < snappableObjects.Length; i++) 
			{
				if(snappableObjects [i] != null)
				{
		            snappableObjects [i].gameObject.SetActive (false); 
				}
        	}
		}
		finished = true;

        // The completed form that replaces the hidden targets and pieces.
        if (finishedObject)
        {
            finishedObject.SetActive(true);
        }
    }

    public virtual void SnappedObject(SnappableObject so, GameObject target){
        // Pre-increment, then division: with 4 targets, the third call makes connectedObjects 3
        // and percentage 0.75.
        percentage = ++connectedObjects / targets.Count;
		snappedObjectsSet.Add (target);
		JobProgress(percentage);
    }

	/// <summary>
	/// Collects active pieces with a child mesh matching filter's mesh; &amp;&amp; binds tighter
	/// than ||, so the test is a name match or equal vertex and triangle-index counts, and in both
	/// cases the UV at index vertexCount/2 must also be equal. A piece is added once per matching
	/// child filter, so the list can hold duplicates, and an empty result sends a not-found
	/// notification.
	/// </summary>
	protected List<SnappableObject> FindMatchingSnappableObjects(MeshFilter filter){
		Mesh referenceMesh = filter.sharedMesh;
		Mesh compMesh;
		List < SnappableObject > activeObjects = new List < SnappableObject > ();
		List<MeshFilter> filters = new List<MeshFilter>();
		MeshFilter foundFilter=null;
		for (int i = 0; i < snappableObjects.Length; i++) {
			if (snappableObjects[i].gameObject.activeSelf) {
				// This overload clears and refills filters, and the true argument includes
				// inactive children.
				snappableObjects[i].GetComponentsInChildren<MeshFilter> (true, filters);
				for (int y = 0; y < filters.Count; y++) {
					foundFilter = filters [y];
					compMesh = foundFilter.sharedMesh;
					if (compMesh == null)
						continue;
					if (compMesh.name == referenceMesh.name || referenceMesh.vertexCount == compMesh.vertexCount && referenceMesh.triangles.Length == compMesh.triangles.Length) {
						if ( compMesh.uv [compMesh.vertexCount / 2] == referenceMesh.uv[referenceMesh.vertexCount / 2] ) {
							activeObjects.Add (snappableObjects [i]);
						}
					}
				}
			}
		}
		if(activeObjects.Count == 0){
			MGNotifications2.GetInstance ().SendNotification (MGNotifications2.NotificationTypes.MATCHING_WALL_NOT_FOUND, null, null);
		}
		return activeObjects;
	}

	/// <summary>
	/// Returns the first unfilled target with a child mesh that matches by name or by vertex and
	/// triangle-index counts, without the UV check; it returns null and sends a notification when
	/// none match.
	/// </summary>
	public virtual GameObject FindMatchingTarget(SnappableObject so){
		Mesh so_mesh = so.matchReference.sharedMesh;
		Mesh referenceMesh;
		List<MeshFilter> filters = new List<MeshFilter>();
		MeshFilter foundFilter=null;
		for (int i = 0; i < targets.Count; i++) {
			if (! snappedObjectsSet.Contains (targets [i])) {
				//can't snap twice on the same object
				targets [i].GetComponentsInChildren<MeshFilter> (true, filters);
				for (int y = 0; y < filters.Count; y++) {
					foundFilter = filters [y];
					referenceMesh = foundFilter.sharedMesh;
					if (referenceMesh.name == so_mesh.name || so_mesh.vertexCount == referenceMesh.vertexCount && so_mesh.triangles.Length == referenceMesh.triangles.Length) {
						return targets [i];
					}
				}
			}
		}
		MGNotifications2.GetInstance ().SendNotification (MGNotifications2.NotificationTypes.MATCHING_WALL_NOT_FOUND, null, null);
		return null;
	}

	/// <summary>
	/// Checks for nulls at each step. The piece's mesh comes from matchReference, or else from its
	/// first child MeshFilter. Every unfilled target matching by name or counts plus the
	/// middle-vertex UV is returned once.
	/// </summary>
	public virtual List<GameObject> FindMatchingTargets(SnappableObject so){
		if (so == null) {
			// Returns before any notification, so a null piece sends no not-found message.
			return new List<GameObject> ();
		}
		if (snappedObjectsSet == null) {
			snappedObjectsSet = new HashSet<GameObject> ();
		}
		Mesh so_mesh=null; 
		if (so.matchReference != null && so.matchReference.sharedMesh != null) {
			so_mesh = so.matchReference.sharedMesh;
		} else {
			MeshFilter meshFilterOfSO = so.GetComponentInChildren <MeshFilter> ();
			if (meshFilterOfSO != null) {
				so_mesh = meshFilterOfSO.sharedMesh;
			}
		}
		Mesh referenceMesh;
		List<GameObject> matchingObjects = new List<GameObject>();
		List<MeshFilter> filters = new List<MeshFilter>();
		MeshFilter foundFilter=null;
		if (targets != null) {			
			// With no mesh to compare, the list stays empty and the notification below is sent.
			if (so_mesh != null) {
				for (int i = 0; i < targets.Count; i++) {
					if (targets [i] != null) {
						if (snappedObjectsSet == null || !snappedObjectsSet.Contains (targets [i])) {
							//can't snap twice on the same object
							targets [i].GetComponentsInChildren<MeshFilter> (true, filters);
							if (filters != null && filters.Count > 0) {
								for (int y = 0; y < filters.Count; y++) {
									if (filters [y] != null) {
										foundFilter = filters [y];
										referenceMesh = foundFilter.sharedMesh;
										if (referenceMesh != null) {
											if (referenceMesh.name == so_mesh.name || so_mesh.vertexCount == referenceMesh.vertexCount && so_mesh.triangles.Length == referenceMesh.triangles.Length) {
												// Extra check for meshes of equal size: for two
												// 24-vertex meshes it compares uv[12] of each.
												if( referenceMesh.uv[referenceMesh.vertexCount / 2] == so_mesh.uv[so_mesh.vertexCount / 2] ){
													// Several child filters of one target can match, so
													// the check keeps each target in the list once.
													if (!matchingObjects.Contains (targets [i]))
														matchingObjects.Add (targets [i]);
												} 
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		if (matchingObjects.Count == 0) {
			MGNotifications2.GetInstance ().SendNotification (MGNotifications2.NotificationTypes.MATCHING_WALL_NOT_FOUND, null, null);
		}
		return matchingObjects;
	}    

    /// <summary>
    /// Hides targets, pieces and the finished object, and zeroes the progress counters; colors and
    /// materials are left as they are, and Init shows the pieces again.
    /// </summary>
    public override void ResetTask(Building build = null)
    {
		if (targets!=null) {
			for (int i = 0; i < targets.Count; i++) {
				if (targets [i] != null)
					targets [i].SetActive (false);
			}
		}

        if (snappableObjects != null)
        {
            for (int i = 0; i < snappableObjects.Length; i++)
            {
				if (snappableObjects [i] != null) {
					if (snappableObjects [i].gameObject != null) {
						snappableObjects [i].gameObject.SetActive (false);
					}
				}
            }
        }

        if(finishedObject != null)
            finishedObject.SetActive(false);

        if (snappedObjectsSet != null)
            snappedObjectsSet.Clear();
        connectedObjects = 0;
        percentage = 0;
    }

    /// <summary>
    /// Order matters: LoadVisibleWalls fills connectedObjects and the set, all targets then turn
    /// transparent, and LoadSnappedTargets makes the matched ones opaque again.
    /// </summary>
    public override void LoadVariables(PlotData pd)
    {
        loaded = true;
        List<string> visibleTargets = new List<string>(pd.visibleWalls);
        List<GameObject> tmpActiveTargets = LoadVisibleWalls(pd);
        ChangeAllMaterials(true);
        SelectAll(false);

        LoadSnappedTargets(pd, tmpActiveTargets);
        if (savePositions)
        {
            LoadUnsnappedTransforms(pd);
        }

        // With 2 of 5 targets restored, progress is 0.4; with no targets the float division 0/0
        // gives NaN.
        JobProgress(connectedObjects / targets.Count);
    }
    /// <summary>
    /// Shows and counts as filled each target named in pd.visibleWalls. Each saved name is removed
    /// once matched, so if two targets share a name only the first is restored unless the name is
    /// saved twice.
    /// </summary>
    protected virtual List<GameObject> LoadVisibleWalls(PlotData pd)
    {
        List<GameObject> tmpActiveTargets = new List<GameObject>();
        List<string> tmpVisibleWalls = new List<string>(pd.visibleWalls);
		if (snappedObjectsSet == null) {
			snappedObjectsSet = new HashSet<GameObject> ();
		}
        if (targets != null)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i] != null)
                {
                    if (tmpVisibleWalls.Contains(targets[i].name))
                    {
                        targets[i].SetActive(true);
                        connectedObjects++;
                        tmpVisibleWalls.Remove(targets[i].name);
                        tmpActiveTargets.Add(targets[i]);
						snappedObjectsSet.Add (targets [i]);
                    }
                    else
                    {
                        // Unlisted targets only get the unchanged color; their active state is not
                        // changed here.
                        SelectTarget(false, targets[i]);
                    }
                }
            }
        }
        return tmpActiveTargets;
    }

    /// <summary>
    /// For each saved piece name, finds the first restored target that is still active and has a
    /// child whose sharedMesh is the same object as the piece's matchReference mesh. It binds that
    /// target, makes it opaque and enables its colliders. The piece is hidden whether or not a
    /// target was found.
    /// </summary>
    protected virtual void LoadSnappedTargets(PlotData pd, List<GameObject> tmpActiveTargets)
    {
        List<string> snappableObjs = new List<string>(pd.snappable);
        Mesh refMesh = null;
        MeshFilter[] filters = null;
        Collider[] colls = null;
        bool found = false;
        for (int i = 0; i < snappableObjects.Length; i++)
        {
            if (snappableObjs.Contains(snappableObjects[i].name))
            {
                refMesh = snappableObjects[i].matchReference.sharedMesh;
                for (int j = 0; j < tmpActiveTargets.Count; j++)
                {
                    found = false;
                    if (tmpActiveTargets[j].activeSelf)
                    {
                        filters = tmpActiveTargets[j].GetComponentsInChildren<MeshFilter>(true);
                        for (int k = 0; k < filters.Length; k++)
                        {
                            if (refMesh == filters[k].sharedMesh)
                            {
                                snappableObjects[i].snappedTarget = tmpActiveTargets[j];
                                snappedObjectsSet.Add(tmpActiveTargets[j]);
                                ChangeTargetMaterial(false, tmpActiveTargets[j]);
                                colls = tmpActiveTargets[j].GetComponentsInChildren<Collider>();
                                for (int l = 0; l < colls.Length; l++)
                                    colls[l].enabled = true;
                                // Removing the target stops a later piece with the same mesh from
                                // claiming it; the break right after keeps the loop index valid.
                                tmpActiveTargets.RemoveAt(j);
                                found = true;
                                break;
                            }
                        }
                    }

                    if (found)
                        break;
                }
                // Consumes one occurrence of the name, so a repeated saved name can match another
                // piece with that name.
                snappableObjs.Remove(snappableObjects[i].name);
                snappableObjects[i].gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Name, position and rotation lists are parallel by index. Removing all three at the same
    /// index keeps them aligned and lets a repeated name take the next saved pose.
    /// </summary>
    protected virtual void LoadUnsnappedTransforms(PlotData pd)
    {
        List<string> unsnappedObjects = new List<string>(pd.unsnapped);
        List<Vector3> unsnappedPos = new List<Vector3>(pd.unsnappedPos);
        List<Quaternion> unsnappedRot = new List<Quaternion>(pd.unsnappedRot);
        int index = 0;
        for (int i = 0; i < snappableObjects.Length; i++)
        {
            if (unsnappedObjects.Contains(snappableObjects[i].name))
            {
                index = unsnappedObjects.IndexOf(snappableObjects[i].name);
                snappableObjects[i].transform.position = unsnappedPos[index];
                snappableObjects[i].transform.rotation = unsnappedRot[index];
                unsnappedObjects.RemoveAt(index);
                unsnappedPos.RemoveAt(index);
                unsnappedRot.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// Shows the completed look, with the targets and finished object visible and the pieces
    /// hidden; there are no null checks here.
    /// </summary>
    public override void Preview()
    {
        foreach (var it in targets)
        {
            it.SetActive(true);
        }
        foreach (var it in snappableObjects)
        {
            it.gameObject.SetActive(false);
        }
        finishedObject.SetActive(true);
    }

    public override Transform GetQuestTarget()
    {
        //have to search because loading parameters happened before awake()
        if (build == null)
            build = GetComponentInParent<Building>();



		// With no pieces there is nothing to guide to, so the building itself is the target.
		if (snappableObjects == null || snappableObjects.Length < 1)
            return build.transform;

        // Default result if the vehicle loops below pick nothing.
        Transform transportQuestTarget = snappableObjects[0].transform;
        int min = int.MaxValue;

        if(tmpRequiredVehicles == null)
        {
            tmpRequiredVehicles = new List<Vehicle>();
            for (int i = 0; i < GameController.getInstance().vehiclesList.Count; i++)
            {
                if (IsRequiredVehicle(GameController.getInstance().vehiclesList[i]))
                {
                    tmpRequiredVehicles.Add(GameController.getInstance().vehiclesList[i]);
                }
            }
        }

        if(potentialTargets == null)
        {
            potentialTargets = new List<SnappableObject>();
        }else
        {
            potentialTargets.Clear();
        }
        // The lowest queue value among active pieces marks the next step. If none is active, min
        // stays int.MaxValue and only pieces with that exact queue value are selected.
        for (int i = 0; i < snappableObjects.Length; i++)
        {
            if (snappableObjects[i].gameObject.activeSelf && min > snappableObjects[i].queue)
            {
                min = snappableObjects[i].queue;
            }
        }
        // This pass does not check activeSelf, so inactive pieces with the minimum queue are also
        // candidates.
        for (int i = 0; i < snappableObjects.Length; i++)
        {
            if (snappableObjects[i].queue == min)
            {
                potentialTargets.Add(snappableObjects[i]);
            }
        }

        // Among candidates whose connectedVehicle is a ConnectingVehicle, the first sets
        // requiredVehicle. A later one whose vehicle is not a transport returns the building at
        // once. A later one whose vehicle is the player's current vehicle replaces it if the held
        // vehicle is a transport.
        Vehicle requiredVehicle = null;

        for(int i = 0; i<potentialTargets.Count; i++)
        {
            if(potentialTargets[i].rc != null || potentialTargets[i].connectedVehicle != null)
            {
				if (potentialTargets [i].connectedVehicle is ConnectingVehicle) {
	                if(requiredVehicle != null)
	                {
	                    if ((potentialTargets[i].connectedVehicle == GameController.getInstance().currentVehicle && (requiredVehicle as ConnectingVehicle).isTransportVehicle) || !(potentialTargets[i].connectedVehicle as ConnectingVehicle).isTransportVehicle) 
	                    {
	                        requiredVehicle = potentialTargets[i].connectedVehicle;

	                        if (!(potentialTargets[i].connectedVehicle as ConnectingVehicle).isTransportVehicle)
	                        {
	                            return build.transform;
	                        }
	                    }
	                    if ((requiredVehicle as ConnectingVehicle).isTransportVehicle && !(potentialTargets[i].connectedVehicle as ConnectingVehicle).isTransportVehicle)
	                    {
	                        requiredVehicle = potentialTargets[i].connectedVehicle;
	                    }
	                }else
	                {
	                    requiredVehicle = potentialTargets[i].connectedVehicle;
	                }
				}
            }
        }

        // Points to the required vehicle until the player is driving it, and then to the building.
        if(requiredVehicle != null)
        {
            if (requiredVehicle != GameController.getInstance().currentVehicle)
            {
                return requiredVehicle.transform;
            }else
            {
                return build.transform;
            }
        }else if(potentialTargets.Count > 0)
        {
            // A candidate with rc and saved target positions sends guidance to the building.
            // Otherwise, for a piece farther than minDistFromConstruction (20 by default) the
            // result is the transport vehicle, or the piece itself once the player drives it. A
            // nearby piece points to a non-transport or tool vehicle while the player drives none
            // of the required vehicles. Later matches overwrite earlier ones, so the last one
            // wins.
            for(int i = 0; i < potentialTargets.Count; i++)
            {
                if(potentialTargets[i].rc != null && potentialTargets[i].targetPostions != null && potentialTargets[i].targetPostions.Count > 0)
                {
                    return build.transform;
                }
                for (int j = 0; j < tmpRequiredVehicles.Count; j++)
                {
					if (Vector3.Distance (potentialTargets [i].transform.position, this.transform.position) > minDistFromConstruction) {
						if (tmpRequiredVehicles [j] is ConnectingVehicle && (tmpRequiredVehicles [j] as ConnectingVehicle).isTransportVehicle) {
							if (GameController.getInstance ().currentVehicle != tmpRequiredVehicles [j]) {
								transportQuestTarget = tmpRequiredVehicles [j].transform;
							} else {
								transportQuestTarget = potentialTargets [i].transform;
							}
						}
					}else{
						if ((tmpRequiredVehicles [j] is ConnectingVehicle && (tmpRequiredVehicles [j] as ConnectingVehicle).isTransportVehicle == false)
						    || (tmpRequiredVehicles [j] is ToolVehicle)
						) {
							if (tmpRequiredVehicles.Contains (GameController.getInstance ().currentVehicle) == false) {
								transportQuestTarget = tmpRequiredVehicles [j].transform;
							}
						}
					}
                }
            }

            if(transportQuestTarget != null)
                return transportQuestTarget;
        }
        // Reached only when there are no candidates at all.
        return base.GetQuestTarget();
    }

    public void StopObjectGlow()
    {
        
    }

    /// <summary>
    /// Colors every renderer under the target: targetColor when active, highlightedColor otherwise.
    /// </summary>
    public void HighlightTarget(bool active, GameObject target)
    {
        Renderer[] rs = target.GetComponentsInChildren<Renderer>();
        for(int i = 0; i<rs.Length; i++)
            HighlightTarget(active, rs[i]);
    }
    /// <summary>
    /// Skips filled targets so their restored look is kept, and does nothing while the set is still
    /// null.
    /// </summary>
    public void SelectAll(bool active)
    {
        for (int i = 0; i < targets.Count; i++)
        {
			if (snappedObjectsSet != null) {
				if (!snappedObjectsSet.Contains (targets [i])) {
					SelectTarget (active, targets [i]);
				}
			}
        }
    }
    public void SelectTarget(bool active, GameObject target)
    {
		if (target != null) {
			Renderer[] rs = target.GetComponentsInChildren <Renderer> ();
			if (rs != null && rs.Length > 0) {
				for (int i = 0; i < rs.Length; i++) {
					if (rs [i] != null)
						SelectTarget (active, rs [i]);
				}
			}
		}
    }

    /// <summary>
    /// Reads the existing block first so other per-renderer overrides survive; only _Color changes,
    /// and the shared material is untouched.
    /// </summary>
    public void HighlightTarget(bool active, Renderer rend)
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        rend.GetPropertyBlock(block);
        if (active)
            block.SetColor("_Color", targetColor);
        else
            block.SetColor("_Color", highlightedColor);
        
        rend.SetPropertyBlock(block);
    }
    /// <summary>
    /// Same approach as HighlightTarget, but it switches between highlightedColor and
    /// unchangedColor.
    /// </summary>
    public void SelectTarget(bool active, Renderer rend)
    {
        if (rend != null)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            rend.GetPropertyBlock(block);
            if (active)
                block.SetColor("_Color", highlightedColor);
            else
                block.SetColor("_Color", unchangedColor);
            
            rend.SetPropertyBlock(block);
        }
    }

    /// <summary>
    /// Toggles whole unfilled target objects and leaves filled ones visible.
    /// </summary>
    public void SwitchRenderer(bool active)
    {
        //just switch parent gameobjects active
        if (targets != null && snappedObjectsSet != null) {
			for (int i = 0; i < targets.Count; i++) {
				if (targets [i] != null && !snappedObjectsSet.Contains (targets [i]))
					targets [i].SetActive (active);
			}
		}
    }

    /// <summary>
    /// Assigning Renderer.material gives each renderer its own material instance. The opaque path
    /// resets the _Color override to white first, so a leftover ghost tint does not carry over to
    /// the finished part.
    /// </summary>
    public void ChangeTargetMaterial(bool changeToTransparent, GameObject target)
    {
		if (target != null) {
			Renderer[] rs = target.GetComponentsInChildren <Renderer> ();
			if (rs != null) {
				for (int i = 0; i < rs.Length; i++) {
					if (rs [i] != null) {
						if (changeToTransparent) {
							rs [i].material = transparentMat;
						} else {
							MaterialPropertyBlock block = new MaterialPropertyBlock ();
							rs [i].GetPropertyBlock (block);
							if (block != null) {
								block.SetColor ("_Color", Color.white);
								rs [i].SetPropertyBlock (block);
							}
							rs [i].material = opaqueMat;
						}
					}
				}
			}
		}
    }

    /// <summary>
    /// Applies ChangeTargetMaterial to every non-null target, filled or not.
    /// </summary>
    public void ChangeAllMaterials(bool changeToTransparent)
    {
        if(targets != null)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if(targets[i] != null)
                {
                    ChangeTargetMaterial(changeToTransparent, targets[i]);
                }
            }
        }
    }
}
