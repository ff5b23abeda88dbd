/*
 * Declares a ResourceBuilding subtype that adds no members of its own.
 */
using UnityEngine;

public class ConcreteBuilding : ResourceBuilding {

    
}
