/*
 * Base component for one step of a building's construction. Subclasses override the virtual hooks
 * for init, reset, loading saved values, preview and finishing. This class finds its Building and
 * MonoTask in the parent hierarchy. It also picks the transform a quest marker should point at by
 * checking vehicles against the vehicle types the MonoTask's ConstructionTask asks for.
 */
using UnityEngine;


public class BuildingTask : MonoBehaviour {
	[Header("BuildingTask")]
	public Building build;
	public bool preview;
	protected bool loaded;
	protected bool inited=false;
	[HideInInspector]
	public MonoTask monotask;

	public BuildingTask(){}
	
	/// <summary>
	/// Reports progress to the owning Building, passing itself as the source, and does nothing
	/// while build is unset.
	/// </summary>
	protected void JobProgress(float percent){
		if(build!=null)
			build.JobProgress(percent, this);
	}
	
	public virtual void Finish(bool skipped=false){}
	/// <summary>
	/// Replaces build with the nearest Building in the parents, overriding any value set before the
	/// call, such as the one MonoTask.Init assigns just before calling this; monotask is looked up
	/// only while still unset.
	/// </summary>
	public virtual void Init(){
		build=GetComponentInParent<Building>();
		inited=true;
		if(monotask==null)
			monotask=GetComponentInParent<MonoTask>();
	}
	
	public virtual void ResetTask(Building build=null){}
	public virtual void LoadVariables(PlotData pd){}
	public virtual void LoadVariables(float[] heights){}
	public virtual void LoadVariables(string[] visible, string[] snappable){}
	
	public virtual void PrepareToPreview(){
		preview=true;
	}
	public virtual void Preview(){}
	public virtual void QuestEnd (){}
	public virtual void AddRequiredProducts(){}


	private ConstructionTask.RequiredVehicleType currVeh;

	/// <summary>
	/// Points at the building unless the task lists required vehicle types and the player's current
	/// vehicle doesn't qualify. In that case the target is the first qualifying vehicle in
	/// vehiclesList, falling back to the building when none qualifies.
	/// </summary>
	public virtual Transform GetQuestTarget()
	{
		if (monotask == null)
			monotask = GetComponentInParent<MonoTask>();
		if (build == null)
			build = GetComponentInParent<Building>();

		if (monotask == null ||  monotask.scriptableObject == null || monotask.scriptableObject.requiredVehicleTypes == null || monotask.scriptableObject.requiredVehicleTypes.Count < 1 || GameController.getInstance().currentVehicle == null)
		{
			return build.transform;
		}

		if (IsRequiredVehicle(GameController.getInstance().currentVehicle))
		{
			return build.transform;
		}

		for (int i = 0; i < GameController.getInstance().vehiclesList.Count; i++)
		{
			if (IsRequiredVehicle(GameController.getInstance().vehiclesList[i]))
			{
				return GameController.getInstance().vehiclesList[i].transform;
			}
		}
		return  build.transform;
	}


	/// <summary>
	/// A vehicle qualifies when its type equals a listed type and its level is at least the listed
	/// level, checking required types before optional ones; currVeh is reused and overwritten on
	/// every call.
	/// </summary>
	protected bool IsRequiredVehicle(Vehicle vehicle)
	{
		if (currVeh == null)
			currVeh = new ConstructionTask.RequiredVehicleType();

		if (monotask == null)
			monotask = GetComponentInParent<MonoTask>();
		currVeh.vehicleType = vehicle.vehicleObject.vehicleType;
		currVeh.vehicleLevel = vehicle.vehicleObject.vehicleLevel;

		for (int i = 0; i < monotask.scriptableObject.requiredVehicleTypes.Count; i++)
		{

			if (currVeh.vehicleType == monotask.scriptableObject.requiredVehicleTypes[i].vehicleType && currVeh.vehicleLevel >= monotask.scriptableObject.requiredVehicleTypes[i].vehicleLevel)
			{
				return true;
			}
		}

		for (int i = 0; i < monotask.scriptableObject.optionalVehicleTypes.Count; i++)
		{
			if (currVeh.vehicleType == monotask.scriptableObject.optionalVehicleTypes[i].vehicleType && currVeh.vehicleLevel >= monotask.scriptableObject.optionalVehicleTypes[i].vehicleLevel)
			{
				return true;
			}
		}
		return false;
	}

	public virtual bool CanStart(bool sendNotification){
		return true;
	}
}
