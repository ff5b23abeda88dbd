/*
 * Declares no members; it is a distinct ConstructionTask type using only inherited behaviour.
 */
using UnityEngine;

public class ConstructionWorkTask : ConstructionTask {
}
