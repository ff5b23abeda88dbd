/*
 * Defines one construction task as an asset, with the vehicle types it requires, those that can
 * help, the parcel types it applies to, a tutorial and a price to skip it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConstructionTask : ScriptableObject {

	public string taskName;
	[TextArea()]
	public string taskDescription;
	public List<RequiredVehicleType> requiredVehicleTypes;
	public List<RequiredVehicleType> optionalVehicleTypes;
	[EnumFlags]
	public PlotObject.ParcelType activePlotTypes;

	public TutorialObject tutorial;
	public float skippPrice = 1000;

	public bool IsCompleted{
		get{
			return false;
		}
	}

	[System.Serializable]
	public class RequiredVehicleType {
		public VehicleType vehicleType;
		public VehicleObject.VehicleLevel vehicleLevel;
	}
}
