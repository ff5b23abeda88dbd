/*
 * Defines a vehicle asset, with texts, a vehicle type, specs as name-value pairs, a level and an
 * experience requirement. The getters join the stored names onto fixed Resources paths to load the
 * prefab, the part model and the preview model.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;
using System;

public class VehicleObject : Inapp
{
	//-----------serialized field-----
	public string vehicleName;
	public string vehicleDescription;
	public string vehicleShortDescription;
	public string iconAtlasName;
	public string iconName;
	public VehicleType vehicleType;
	public List<SpecsData> specs;
	public string prefabName;
	public string modelPath;
	public CameraOrbitSettings orbitSettings;


	//----------- For Static Vehicles-----
	[Header("For Static Vehicles")]
	public string parts;
	/// <summary>
	/// Used for static vehicles; GetPartModel loads the asset named by parts.
	/// </summary>
	public int partsCount;

	//---------------Lvl------------
	public int requiredExp = 300;
	public VehicleLevel vehicleLevel = VehicleLevel.LOW;

	//--------------- Specyfication Data Class-------------
	[System.Serializable]
	public class SpecsData{
		public string specName;
		public string specValue;
	}

	//----------level enum--------
	public enum VehicleLevel{
		NONE =0,
		LOW = 1,
		MEDIUM = 2,
		HIGH = 3
	}

	public GameObject GetPrefab() {
		// Resources.Load returns null when no asset exists at the joined path.
		GameObject prefab = Resources.Load<GameObject>("Vehicles/VehiclePrefabs/Vehicles/" + prefabName);
		return prefab;
	}

	public GameObject GetPartModel() {
		GameObject prefab = Resources.Load<GameObject>("Vehicles/VehiclePrefabs/Vehicles/VehiclesParts/" + parts);
		return prefab;
	}

	public GameObject GetModel() {
		GameObject model = Resources.Load<GameObject>("Vehicles/UiModels/" + this.modelPath);
		return model;
	}
}
