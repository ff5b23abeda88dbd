/*
 * Describes a construction project as a Mission asset, with its texts, price, allowed parcel
 * types, Resources names for its prefab and preview models, and camera settings. IsAvailable walks
 * the inherited phases and their tasks to check that the player's vehicles cover every required
 * vehicle type. Completion is stored per player profile in PlayerPrefs rather than in the asset.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingProject : Mission{

	public string projectName;
	public ProjectSize size;
	[TextArea()]
	public string shortDescription = string.Empty;
	[TextArea()]
	public string longDescription = string.Empty;
	[EnumFlags]

	public PlotObject.ParcelType parcelType;
	public float defaultZoomSize = 1.0f;
	public float priceFactor = 1.0f;
	public int price = 10000;
	public string smallIcon;
	public string modelName;
	public string secondModelName;
	public bool spawnFinishedBuilding = true;
	public bool canSkippPhases = true;
	public bool isActive;
	public bool ignoreTerrainType;
	public string prefabName;
	public bool spawnCrane;
	public string iconAtlasName;
	public string iconName;
	public float endMissionModelDistans;

	[SerializeField]
	private int _predictedValue;
	public int predictedValue {
		get { return _predictedValue; }
		set { _predictedValue = value; }
	}

	public CameraOrbitSettings orbitSettings;
	public int requiredExp;

	public enum ProjectSize{
		XSMALL,
		SMALL,
		MEDIUM,
		LARGE,
		XLARGE
	}

	/// <summary>
	/// Example: the tasks need types A and B and the player owns two vehicles of type A. Only one
	/// distinct type matches, and 1 &lt; 2, so the result is false. With no required types, 0 &lt;
	/// 0 is false and it returns true. Only vehicle types are compared; levels and optional types
	/// are not.
	/// </summary>
	public bool IsAvailable() {
		HashSet<VehicleType> vehicleTypes = new HashSet<VehicleType>();
		int numberOfUsableVehicles = 0;
		for (int i = 0; i < this.phases.Length; i++) {
			for (int j = 0; j < this.phases[i].tasks.Count; j++) {
				for (int k = 0; k < this.phases[i].tasks[j].requiredVehicleTypes.Count; k++) {
					vehicleTypes.Add(this.phases[i].tasks[j].requiredVehicleTypes[k].vehicleType);
				}
			}
		}

		// Counts each distinct owned vehicle type that is in that set, so every required type
		// must be owned at least once.
		HashSet<VehicleType> ownedTypes = new HashSet<VehicleType>();
		for (int i = 0; i < GameController.getInstance().vehiclesList.Count; i++) {
			VehicleType ownedType = GameController.getInstance().vehiclesList[i].vehicleObject.vehicleType;
			if (vehicleTypes.Contains(ownedType) && ownedTypes.Add(ownedType)) {
				numberOfUsableVehicles += 1;
			}
		}

		if (numberOfUsableVehicles < vehicleTypes.Count) {
			return false;
		}

		return true;
	}

	public GameObject GetPrefab() {
		GameObject prefab = Resources.Load<GameObject>("ConstructionPrefabs/" + prefabName);
		return prefab;
	}
	
	public GameObject GetModel() {
		GameObject model = Resources.Load<GameObject>("ConstructionPrefabs/UiModels/" + modelName);
		return model;
	}

	public GameObject GetSecondModel() {
		// An empty second name falls back to the main preview model.
		if (this.secondModelName.Length > 0) {
			GameObject model = Resources.Load<GameObject>("ConstructionPrefabs/UiModels/" + secondModelName);
			return model;
		} else {		
			return this.GetModel();
		}
	}

	public bool isAchievementDone{
		get {
			// The key is the profile ID joined to the project name, so each profile tracks its own
			// completion. An unset key reads as 0, which means not done.
			int isDone = PlayerPrefs.GetInt(GameController.getInstance().currentProfile.profileID + this.projectName, 0);

			if(isDone>0){
				return true;
			}else{
				return false;
			}
		}

		set {
			if(value){
				PlayerPrefs.SetInt(GameController.getInstance().currentProfile.profileID + this.projectName, 1);
			}else{
				PlayerPrefs.SetInt(GameController.getInstance().currentProfile.profileID + this.projectName, 0);
			}
		}
	}
}
