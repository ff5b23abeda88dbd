/*
 * Builds LOD levels for this object's descendants from their name suffixes: the last lodPartLength
 * characters of a name pick a level by the first number from 0 to maxLODGroups−1 found in them.
 * Init gathers every descendant and gets or adds the LODGroup here. GroupAndConnect can first put
 * meshes that share a base name under a new parent. The renderers found go either into per-level
 * lists that SetLODs writes to this LODGroup, or straight into the nearest LODGroup above them
 * when that is another one. Both public methods start with Init, so each run rebuilds the lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class LODConnector : MonoBehaviour {

    /// <summary>
    /// One renderer list per LOD level, filled by the single-argument AddToGroup and read by
    /// SetLODs.
    /// </summary>
    private List<MeshRenderer>[] lodRenderers;
    private List<Transform> allObjects;
    private Queue<Transform> currentChildren;
    private LOD[] lodGroups;
    private List<Transform> allMatching;
    private Transform current;
    private string currentName;
    private Transform currentParent;
    private string lodNumber;
    private LODGroup group;



    [Tooltip("Ile znakow zabiera \"_LODx\" czesc nazwy obiektow")]
    public int lodPartLength = 5;
    [Tooltip("Ile obiekt ma miec grup LOD")]
    public int maxLODGroups = 2;
    [Tooltip("% przy ktorym ma LOD maja sie cullowac"), Range(0.0f, 1.0f)]
    public float cullingPercent = 0.05f;
    [Tooltip("Jakich znakow unikac przy dopasowywaniu LOD (nawiasy z liczba (po kopiowaniu obiektow) mieszaja w skrypcie)")]
    public string avoidStrings = "()";
    [Tooltip("Zapisuje informacje o LOD do najblizszego LODGroup w parencie")]
    public bool useParentLODGroup = true;

    /// <summary>
    /// With lodPartLength 5, "Door_LOD0" and "Door_LOD1" both cut to "Door". They are moved under a
    /// new "Door" object placed where the first one was, and each gets zero local position; a name
    /// with no partner is left in place and gets no LOD entry here.
    /// </summary>
    public void GroupAndConnect(bool connect) {
        Init();
        List<Transform> connected = new List<Transform>();

        for (int i = 0; i < allObjects.Count; i++) {
            if (!connected.Contains(allObjects[i]) && allObjects[i].GetComponent<MeshFilter>() != null) {
                if (allObjects[i].name.Length - lodPartLength < 0) continue;
                currentName = allObjects[i].name.Substring(0, allObjects[i].name.Length - lodPartLength);
                currentParent = allObjects[i].parent;

                // Names no longer than lodPartLength are compared by their first character instead
                // of a cut name.
                allMatching = allObjects.FindAll(n => currentName == n.name.Substring(0, (n.name.Length > lodPartLength ? n.name.Length - lodPartLength : 1)));
                if (allMatching.Count > 1) {
                    GameObject go = new GameObject();
                    go.name = currentName;
                    go.transform.SetParent(currentParent);
                    go.transform.localPosition = allObjects[i].transform.localPosition;
                    for (int j = 0; j < allMatching.Count; j++) {
                        allMatching[j].SetParent(go.transform);
                        allMatching[j].transform.localPosition = Vector3.zero;
                        connected.Add(allMatching[j]);
                        // Renderers whose nearest LODGroup above them is this object's go into the
                        // local lists; any other group is updated at once.
                        if (useParentLODGroup) {
                            LODGroup tmpGroup = allMatching[j].GetComponentInParent<LODGroup>();
                            if (group == tmpGroup) {
                                AddToGroup(allMatching[j].GetComponent<MeshRenderer>());
                            } else {
                                AddToGroup(allMatching[j].GetComponent<MeshRenderer>(), tmpGroup);
                            }
                        } else {
                            AddToGroup(allMatching[j].GetComponent<MeshRenderer>());
                        }
                    }
                }
            }
        }

        // Without connect, only the regrouping and the direct writes to other LODGroups take
        // effect.
        if(connect) SetLODs();
    }

    /// <summary>
    /// Same level assignment as GroupAndConnect but over every descendant as it stands, with no
    /// regrouping; transforms without a MeshRenderer pass null and are skipped.
    /// </summary>
    public void Connect()
    {
        Init();
        for (int i = 0; i < allObjects.Count; i++) {
            if (useParentLODGroup) {
                LODGroup tmpGroup = allObjects[i].GetComponentInParent<LODGroup>();
                if (group == tmpGroup) {
                    AddToGroup(allObjects[i].GetComponent<MeshRenderer>());
                } else {
                    AddToGroup(allObjects[i].GetComponent<MeshRenderer>(), tmpGroup);
                }
            } else {
                AddToGroup(allObjects[i].GetComponent<MeshRenderer>());
            }
        }
        SetLODs();
    }

    private void AddToGroup(MeshRenderer lodObj) {
        if (lodObj == null || lodObj.gameObject.name.Length < lodPartLength) {
            return;
        }

        string lodNumber = lodObj.gameObject.name.Substring(lodObj.gameObject.name.Length - lodPartLength, lodPartLength);
        // A copied object like "Cube (1)" ends in "e (1)", which holds a bracket, so it is skipped
        // instead of being read as level 1.
        if (lodNumber.IndexOfAny(avoidStrings.ToCharArray()) != -1) return;

        int groupNumber = GetGroup(lodNumber);
        if (groupNumber != -1) {
            lodRenderers[groupNumber].Add(lodObj);
        }
    }

    /// <summary>
    /// Returns the lowest level whose number occurs anywhere in the suffix, or -1 if none does:
    /// with maxLODGroups 2, "_LOD1" gives 1 and "_LOD3" gives -1.
    /// </summary>
    private int GetGroup(string objName) {
        for (int i = 0; i < maxLODGroups; i++) {
            if (objName.Contains(i + "")) {
                return i;
            }
        }
        return -1;
    }

    private void Init() {
        // Includes this object itself and inactive children.
        allObjects = new List<Transform>(GetComponentsInChildren<Transform>(true));
        currentChildren = new Queue<Transform>(allObjects);
        lodGroups = new LOD[maxLODGroups];
        group = GetComponent<LODGroup>();
        if (group == null) {
            group = gameObject.AddComponent<LODGroup>();
        }

        lodRenderers = new List<MeshRenderer>[maxLODGroups];
        for (int i = 0; i < maxLODGroups; i++) {
            lodRenderers[i] = new List<MeshRenderer>();
        }
        // Breadth-first walk over the hierarchy that adds any transform not already listed.
        while (currentChildren.Count > 0) {
            current = currentChildren.Dequeue();
            if (!allObjects.Contains(current)) {
                allObjects.Add(current);
            }
            for (int i = 0; i < current.transform.childCount; i++) {
                currentChildren.Enqueue(current.transform.GetChild(i));
            }
        }
    }

    private void SetLODs() {
        for (int i = 0; i < maxLODGroups; i++) {
            // Level i gets a screen height of 1 − ((i+1)/maxLODGroups)·(1 − cullingPercent), so
            // heights fall as i rises; with 2 levels and 0.05 that gives 0.525 and 0.05.
            lodGroups[i] = new LOD(1.0f - Mathf.Clamp01((float)(i + 1) / maxLODGroups) * (1.0f - cullingPercent), lodRenderers[i].ToArray());
        }
        // The last level ends at cullingPercent, below which the LODGroup culls the object.
        lodGroups[maxLODGroups - 1].screenRelativeTransitionHeight = cullingPercent;
        group.SetLODs(lodGroups);
    }

    /// <summary>
    /// Reads the other group's levels, appends the renderer to the matching one if it is not there
    /// yet, and writes them back; that group must already have at least groupNumber+1 levels.
    /// </summary>
    private void AddToGroup(MeshRenderer renderer, LODGroup tmpGroup) {
        if (renderer == null || renderer.gameObject.name.Length < lodPartLength) {
            return;
        }

        string lodNumber = renderer.gameObject.name.Substring(renderer.gameObject.name.Length - lodPartLength, lodPartLength);
        if(lodNumber.IndexOfAny(avoidStrings.ToCharArray()) != -1) return;
        LOD[] lods = tmpGroup.GetLODs();

        int groupNumber = GetGroup(lodNumber);
        if (groupNumber != -1) {
            List<Renderer> tmpRenderers = new List<Renderer>(lods[groupNumber].renderers);
            if (!tmpRenderers.Contains(renderer)) {
                tmpRenderers.Add(renderer);
                lods[groupNumber].renderers = tmpRenderers.ToArray();
                tmpGroup.SetLODs(lods);
                tmpGroup.RecalculateBounds();
            }
        }
    }
}
