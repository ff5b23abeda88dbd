/*
 * Asset holding a phase's text, price (default 100), tasks and terrain-requirement flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConstructionPhase : ScriptableObject {
    public string name;
    public string description;
    public float price = 100f;
    public List<ConstructionTask> tasks;
    public bool ignoreTerrainRequirements = false;
}
