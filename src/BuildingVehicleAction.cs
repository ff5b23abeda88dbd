/*
 * Component that holds one BuildingPhaseStepAction for the GameObject it is on.
 */
using UnityEngine;

public class BuildingVehicleAction : MonoBehaviour
{
    public BuildingPhaseStepAction action;
}
