/*
 * Ties one ConstructionTask asset to a BuildingTask found among its children and drives that task
 * through its life. Init enables and initializes the task once, Reset restarts it, End or Skipp
 * finish it, and Preview shows it without starting it. Alongside that, it toggles the additional
 * objects by their start and end flags and keeps the quest marker target. On request, it credits
 * skill points on the profile and building for the vehicle categories the task requires. Several
 * BuildingTask calls are simply forwarded.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonoTask : MonoBehaviour{
	[Tooltip("Za jakie zadanie jest odpowiedzialny dany MonoTask")]
	public ConstructionTask scriptableObject;
	public bool isCurrent;
	public BuildingTask task;
	public Building build;
	[Range(0f,1f)]
	[Tooltip("Ile procent zakończonej akcji, żeby zaliczyć zadanie")]
	public float minRequiredPercent;
	[Range(0f,1f)]
	public float skippPercent;
	[Tooltip("Czy zadanie jest aktywne")]
	public bool IsActive;
	[Tooltip("Czy deaktywować zadanie na starcie")]
	public bool disableTaskOnStart;
	[Tooltip("Czy deaktywować zadanie na starcie")]
	public bool disableAdditionalStuffOnStart;
	[Tooltip("Chorągiewki, słupki itp")]
	public AdditionalStuff[] additionalStuff;
	public List<AdditionalStuff> additionalStuffList;
	public Transform questTarget;
	public byte queue;
	protected bool inited=false;
	public bool disableAfterCompletion=false;
	public bool resetGroundOnFinish=false;
	public float skippPrice;
	public bool skippable = true;
	[TextArea]
	public string customDescription;
	[System.Serializable]
	public struct AdditionalStuff{
		public GameObject additionalObject;
		public bool disableOnStart;
		public bool enableOnStart;
		public bool disableOnEnd;
		public bool enableOnEnd;
	}
	public bool clearProductsOnSite = false;
	public int exp;

	/// <summary>
	/// Copies the skip price from the asset and hides every enableOnStart object at wake-up, so
	/// those objects only appear once Init or Preview turns them on.
	/// </summary>
	void Awake(){
		skippPrice = scriptableObject.skippPrice;
		additionalStuffList.AddRange(additionalStuff);
		task=GetComponentInChildren<BuildingTask>(true);
		foreach(AdditionalStuff obj in additionalStuffList){
			if(obj.additionalObject!=null)
				if(obj.enableOnStart){
					obj.additionalObject.SetActive(false);
				}
		}
	}

	void OnEnable(){
		if(task==null)
			task=GetComponentInChildren<BuildingTask>(true);
		
	}
	
	void Start(){
		if(task==null)
			task=GetComponentInChildren<BuildingTask>(true);
		// A task disabled here stays off until Init or Reset enables it again.
		if(disableTaskOnStart&&!isCurrent)
			if(task!=null)
				task.enabled=false;
		SetQuestTarget();
	}
	
	/// <summary>
	/// The task is enabled and initialized only on the first call that finds one. The additional
	/// objects are toggled on every call while additionalObjects is true, disabling before
	/// enabling, so an object with both flags ends up active.
	/// </summary>
	public virtual void Init (bool additionalObjects=true) {
		if(task==null)
			task=GetComponentInChildren<BuildingTask>(true);
		if(!inited){
			isCurrent=true;
			if(task!=null){
				inited=true;
				if(!task.gameObject.activeInHierarchy)
					task.gameObject.SetActive(true);
				task.enabled=true;
				task.build=build;
				task.Init();
				
			}
		}
		if(additionalObjects){
			for(int i = 0; i < additionalStuffList.Count; i++)
				{
					if(additionalStuffList[i].additionalObject!=null){
						if(additionalStuffList[i].disableOnStart){
							additionalStuffList[i].additionalObject.SetActive(false);
						}
					}
					if(additionalStuffList[i].additionalObject!=null){
						if(additionalStuffList[i].enableOnStart){
							additionalStuffList[i].additionalObject.SetActive(true);
						}
					}
				
			}
		}
	}
	
	public virtual Transform SetQuestTarget(){
		if(task!=null)
			questTarget=task.GetQuestTarget();
		if(questTarget==null)
			questTarget=transform;
		return questTarget;
	}

	/// <summary>
	/// Unlike Init, this doesn't run task.Init again; it hands build to ResetTask and hides
	/// enableOnStart objects the same way Awake does.
	/// </summary>
	public virtual void Reset(){
		isCurrent=true;
		if(task!=null){
			task.enabled=true;
			task.ResetTask(build);
			foreach(AdditionalStuff obj in additionalStuffList){
				if(obj.additionalObject!=null)
					if(obj.enableOnStart){
						obj.additionalObject.SetActive(false);
					}
			}
		}
	}
	
	/// <summary>
	/// disableOnEnd is applied before enableOnEnd, so an object flagged for both ends up active.
	/// </summary>
	public virtual void End(bool skippded=false)
	{
		isCurrent = false;
		task.Finish(skippded);

		if (resetGroundOnFinish && build != null && build.ground != null)
		{
			build.ground.FlatenDiggableSurface();
		}
		if(disableAfterCompletion)
			task.gameObject.SetActive(false);
		foreach(AdditionalStuff obj in additionalStuffList){
			if(obj.additionalObject!=null){
				if(obj.disableOnEnd){
					obj.additionalObject.SetActive(false);
				}
				if(obj.enableOnEnd){
					obj.additionalObject.SetActive(true);
				}
			}
		}
	}

	public void Skipp()
	{
		// The value passed to AddCoins shrinks as progress passes minRequiredPercent. With
		// skippPrice 100, minRequiredPercent 0.5 and 0.75 done, (0.75 - 0.5) / 0.5 = 0.5, giving
		// 100 * 0.5 = 50; the int cast truncates toward zero.
		int value = (int)(skippPrice * (1f - ((build.currentTaskDonePercentage - minRequiredPercent) / (1f - minRequiredPercent))));
        MGPaymentSystem.GetInstance().AddCoins(value, ref GameController.getInstance().currentProfile.profileData.coins);

		End(true);
	}
	
	public virtual void LoadVariables(PlotData pd){
		task.LoadVariables(pd);
	}
	
	public virtual void PrepareToPreview(){
		if(task!=null){
			task.PrepareToPreview();
		}
	}
	
	public virtual void Preview(){
		if(task!=null){	
			task.Preview();
			foreach(AdditionalStuff obj in additionalStuffList){
				if(obj.additionalObject!=null){
					if(obj.disableOnStart){
						obj.additionalObject.SetActive(false);
					}
				}
				if(obj.additionalObject!=null){
					if(obj.enableOnStart){
						obj.additionalObject.SetActive(true);
					}
				}
			}
		}
	}


	private static Dictionary<string, int> apq;

	public void addExp(float donePercentage)
	{
		// Scaled by completion: exp 100 at 0.75 done gives 75, and each skill receives the value
		// truncated to an int.
		float value = exp * donePercentage;

		// Each listed required vehicle type adds the value again, so two crane entries credit
		// picking up twice; categories outside these cases add nothing.
		for (int i = 0; i < scriptableObject.requiredVehicleTypes.Count; i++)
		{
			switch (scriptableObject.requiredVehicleTypes[i].vehicleType.categoryName)
			{
			
			case "Mobile Crane":
			case "Crane":
					GameController.getInstance().currentProfile.profileData.skillPickingUp += (int)value;
					build.skillPickingUp += (int)value;
				break;
			
			case "Flatbed":
			case "Delivery Truck":
					GameController.getInstance().currentProfile.profileData.skillTransporting += (int)value;
					build.skillTransporting += (int)value;
				break;
			
			case "Concrete pump":
			case "Concrete Mixer":
			case "Big Concrete Mixer":
					GameController.getInstance().currentProfile.profileData.skillCementFilling += (int)value;
					build.skillCementFilling += (int)value;
				break;
			case "Excavator":
			case "Big Excavator":
					GameController.getInstance().currentProfile.profileData.skillDigging += (int)value;
					build.skillDigging += (int)value;
				break;
			
			case "Roller":
					GameController.getInstance().currentProfile.profileData.skillRolling += (int)value;
					build.skillRolling += (int)value;
				break;
			}
		}
	}

	public void FirstEverTaskInit()
	{
	}

	public bool CanStart(bool sendNotification)
	{
		return task.CanStart(sendNotification);
	}
}
