/*
 * Base phase component with its phase asset and ground; Init, Finish and Cleanup have empty bodies
 * here.
 */
using UnityEngine;

public class BuildingPhaseObject : MonoBehaviour{
	public delegate void PhaseFinishDelegate();
	public static event PhaseFinishDelegate OnPhaseFinish;
	public BuildingPhase currentPhase;
	public BuildingGround currentBuildingGround;

	public virtual void Init(){
	}
	
	public void Finish(){
	}
	
	public virtual void Cleanup(){
	}
	
}
