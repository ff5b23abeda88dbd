/*
 * Runs one construction plot. The trigger keeps a per-vehicle count of overlapping colliders and a
 * list of loose products that are not tied to a plot. Init places or reuses the Building for a
 * BuildingProject. SpawnFinishedBuilding swaps the construction for the finished model and then
 * calls ClearPlotSite. ClearPlotSite moves tracked products into warehouse stock, marks the
 * matching profile plot as owned and finished, and drops the plot from the current constructions.
 * SaveData and LoadData carry project, ownership and building state through PlotData.
 */
using UnityEngine;
using System.Collections.Generic;


public class Plot : OnMapArea {
	public GameObject prefab;

	public bool spawnBuildingInStart = true;

	/// <summary>
	/// A vehicle with several colliders enters once per collider, so its count goes up for each
	/// one. It is removed only when its last collider leaves.
	/// </summary>
	private Dictionary<Vehicle, int> vehicles;

	/// <summary>
	/// Holds products that entered the trigger with no plotObj. ClearPlotSite turns them into
	/// warehouse stock.
	/// </summary>
	private List<DragableProduct> dProducts;

	public bool isAvailableForPurchase = true;

	/// <summary>
	/// OnTriggerEnter also creates the dictionary, so it works whichever of the two runs first.
	/// </summary>
	protected override void Start() {
		base.Start();
		if(vsp == null) {
			vsp = GetComponent<VehicleSpawnpoints>();
		}
		if(vehicles == null) {
			vehicles = new Dictionary<Vehicle, int>();
		}
	}

	protected override void OnTriggerEnter(Collider col) {
		base.OnTriggerEnter(col);
		// Turns the layer into a single bit. Layer 8 gives 256, and the test passes when that bit
		// is set in vehiclesMask.
		int layerMask = 1 << col.gameObject.layer;
		if((layerMask&GameController.getInstance().vehiclesMask.value) == layerMask) {
			// vehicle
			Vehicle veh = col.GetComponentInParent<Vehicle>();
			if(veh != null) {
				if(vehicles == null) {
					vehicles = new Dictionary<Vehicle, int>();
				}
				if(vehicles.ContainsKey(veh)) {
					vehicles[veh]++;
				} else {
					vehicles.Add(veh, 1);
				}
			}
		} else {
			DragableProduct prod = col.GetComponentInChildren<DragableProduct>();
			if(prod != null) {
				if(dProducts == null) {
					dProducts = new List<DragableProduct>();
				}
				// Products already bound to a plot are left out, so only loose products get moved
				// to the warehouse.
				if(prod.plotObj == null) {
					dProducts.Add((prod as DragableProduct));
				}
			}
		}
	}

	protected override void OnTriggerExit(Collider col) {
		base.OnTriggerExit(col);
		int layerMask = 1 << col.gameObject.layer;
		if((layerMask&GameController.getInstance().vehiclesMask.value) == layerMask) {
			// vehicle
			Vehicle veh = col.GetComponentInParent<Vehicle>();
			if(veh != null && vehicles != null && vehicles.ContainsKey(veh)) {
				// Counts down per collider and removes the vehicle only at its last collider.
				if(vehicles[veh] > 1) {
					vehicles[veh]--;
				} else {
					vehicles.Remove(veh);
				}
			}
		} else {
			DragableProduct prod = col.GetComponentInChildren<DragableProduct>();
			if(prod != null && dProducts != null) {
				dProducts.Remove(prod);
			}
		}	
	}

	/// <summary>
	/// Averages the positions of the other plots whose building has a current task or is finished.
	/// The price is then baseCost * (1 + factor / max(distance, 1)) + phaseLoss. Example:
	/// plotObj.price 1000, owned gives 800, and one construction 4 units away gives factor 2, so
	/// 800 * 1.5 = 1200. With no such plots the factor is 0 and the price is just baseCost. A
	/// distance below 1 is treated as 1, so the multiplier tops out at 3.
	/// </summary>
	public int GetPrice(bool isOwned) {
		List<Plot> allPlots = GameController.getInstance().parcelsList;
		Vector3 constructionsCenter = Vector3.zero;
		int constructionsCount = 0;
		for(int i = 0; i < allPlots.Count; i++) {
			if(allPlots[i] != this 
				&& allPlots[i].building != null) {
				if(allPlots[i].building.currentTask != null
					|| allPlots[i].building.finished) {
						
					constructionsCenter += allPlots[i].transform.position;
					constructionsCount++;
				}
			}
		}

		if(constructionsCount > 0) {
			constructionsCenter /= constructionsCount;
		}

		float distance = Vector3.Distance(transform.position, constructionsCenter);

		float factor = 0f;

		if(constructionsCount > 0) {
			factor = 2;
		}
		float baseCost = plotObj.price * (isOwned ? 0.8f:  1f);

		float phaseLoss = 0f;
		// Sums price * priceFactor for each phase before the current one. If currentPhaseStep is
		// not in phases, every phase is summed.
		if(building != null && project != null) {
			for(int i = 0; i < project.phases.Length; i++) {
				if(project.phases[i] == building.currentPhaseStep) {
					break;
				}
				phaseLoss += project.phases[i].price * project.priceFactor;
			}
			// Only in this named phase with nothing summed does phaseLoss go negative, scaled by
			// how much of the task is done.
			if(building.currentPhaseStep != null && building.currentPhaseStep.name == "FundationDig_S1" && phaseLoss == 0) {
				phaseLoss = -4000 * building.currentTaskDonePercentage;
			}
		}

		return (int)(baseCost * (1 + factor / (distance > 1 ? distance : 1)) + phaseLoss);
	}

	public bool CanSell() {
		return false;
	}

	/// <summary>
	/// Frees every tracked vehicle and resets the building's layers. It turns the loose products
	/// into warehouse stock, updates the profile and the selection, and destroys the building. It
	/// always returns true.
	/// </summary>
	public bool ClearPlotSite() {
		if(vehicles != null) {
			foreach(Vehicle v in vehicles.Keys) {
				DeliveVehicleFree(v, false);
			}
		}
		float phaseLoss = 0f;
		if(building != null) {
			if(project != null) {
				for(int i = 0; i < project.phases.Length; i++) {
					if(project.phases[i] == building.currentPhaseStep) {
						break;
					}
					phaseLoss += project.phases[i].price * project.priceFactor;
				}
				// Besides the cost calculation, this case also restores the ground level and drops
				// the current task.
				if(building.currentPhaseStep != null && building.currentPhaseStep.name == "FundationDig_S1" && phaseLoss == 0) {
					phaseLoss = -4000 * building.currentTaskDonePercentage;
					building.ResetGroundLevel();
					building.currentTask = null;
				}
			}
			building.UnchangeLayers();
		}

		if(dProducts != null) {
			// Drops entries whose objects have already been destroyed, since Unity compares those
			// equal to null.
			dProducts.RemoveAll(n => n == null);
		}
		for(int i = 0; dProducts != null && i < dProducts.Count; i++) {
			GameController.getInstance().UpdateProfilesProductData();
			if(dProducts[i] == null) {
				continue;
			}
			bool first = false;
			ProductData data = null;
			// Looks for the ON_MAP record at this product's exact position and for any WAREHOUSE
			// record of the same product. A WAREHOUSE record gains storeSellUnit, for example 10 +
			// 5 = 15.
			foreach(ProductData pd in GameController.getInstance().currentProfile.products) {
				if(pd.product == dProducts[i].product && pd.location == ProductData.ProductLocation.ON_MAP
					&& pd.position == dProducts[i].transform.position) {
					data = pd;
				}
				if(pd.product == dProducts[i].product 
					&& pd.location == ProductData.ProductLocation.WAREHOUSE) {
					pd.amount += dProducts[i].product.storeSellUnit;
					first = true;
				}
				if(first && data != null) {
                    break;
                }

			}
			// The map record is dropped only when its amount is at most 1.
			if(data != null && data.amount <= 1) {
				GameController.getInstance().currentProfile.products.Remove(data);
			}

			
			// With no WAREHOUSE record for this product, a new one is created holding one
			// storeSellUnit.
			if(!first) {
				ProductData data2 = new ProductData();
				data2.amount = dProducts[i].product.storeSellUnit;
				data2.location = ProductData.ProductLocation.WAREHOUSE;
				data2.product = dProducts[i].product;
				GameController.getInstance().currentProfile.products.Add(data2);

				GameController.getInstance().UpdateProfilesProductData();
			}

			
			Destroy(dProducts[i].gameObject);
		}

		for(int i = 0; i < GameController.getInstance().currentProfile.plots.Count; i++) {
			if(GameController.getInstance().currentProfile.plots[i].plotObject == plotObj) {
				GameController.getInstance().currentProfile.plots[i].owned = true;
				GameController.getInstance().currentProfile.plots[i].finishedBuilding = true;
			}
		}

		GameController.getInstance().currentConsructions.Remove(this);
		// If this plot was selected, navigation stops and the first remaining construction is
		// selected, or none.
		if(GameController.getInstance().currentSelectedConsruction == this) {
			MapNavigation.GetInstance().StopNavigation();
			if(GameController.getInstance().currentConsructions.Count > 0) {
				GameController.getInstance().SelectConstruction(GameController.getInstance().currentConsructions[0]);
			} else {
				GameController.getInstance().SelectConstruction(null);
			}			
		}
		if(building != null) {
			Destroy(building.gameObject);
		}
		return true;
	}

	protected override void OnEnable() {
		base.OnEnable();
		if(spawnBuildingInStart) {
			// The counter is post-incremented. With constructionsStarted at 5 this plot gets id 5
			// and the counter becomes 6.
			Init(project, GameController.getInstance().currentProfile.profileData.constructionsStarted++, false);
		}
	}

	/// <summary>
	/// The culling group and the AI-spawn disabling run before the early return for an existing
	/// building. Props and removeAfterConstruction objects are hidden even when proj is null. A
	/// Building already among the children is reused instead of being instantiated.
	/// ProjectInitialized fires at the end.
	/// </summary>
	public void Init(BuildingProject proj, int constructionId, bool isPreview = false) {
		CreateCulligGroup();
		DisableAISpawn();
		if(building != null) {
			return;
		}

		if(finishedBuildingModel != null) {
			Destroy(finishedBuildingModel);
			finishedBuildingModel = null;
		}

		SetPropsActive(false);

		for(int i = 0; i < removeAfterConstruction.Count; i++) {
			if(removeAfterConstruction[i] != null)
				removeAfterConstruction[i].SetActive(false);
		}

		if(proj == null) {
			return;
		}
		project = proj;
		prefab = project.GetPrefab();
		if(prefab != null && GetComponentInChildren<Building>() == null) {
			GameObject go = Instantiate(prefab, transform.position, transform.rotation) as GameObject;
			building = go.GetComponent<Building>();

			go.transform.parent = transform;
		} else {
			building = GetComponentInChildren<Building>();
		}


		if(building != null && plotObj != null && project != null) {
			building.Init(plotObj.parcelType, project, constructionId, isPreview);
			building.loaded = true;
		}
		finished = false;

		MgEvents<MgEventPlot>.instance["ProjectInitialized"].Run(this);
	}
		

	public override PlotData SaveData() {		
		PlotData pd = base.SaveData();

		if(building != null) {
			if(bsd == null) {
				bsd = GetComponentInChildren<BuildingSaveData>();
			}
			// Building state is written into pd through the child BuildingSaveData.
			bsd.PackData(ref pd);
		}

		pd.plotObject = plotObj;
		pd.project = project;
		pd.owned = owned;
		// finishedBuilding is set only when true, so otherwise the value from base.SaveData stays.
		if(finished) {
			pd.finishedBuilding = finished;
		}

		return pd;
	}

	/// <summary>
	/// When loading it uses GetSecondModel, otherwise GetModel. The construction Building is
	/// destroyed before the model is placed.
	/// </summary>
	public override void SpawnFinishedBuilding(bool loading = false) {
		DespawnContener();
		if(project == null) {
			return;
		}

		if(building != null) {
			building.UnchangeLayers();
			Destroy(building.gameObject);
		}

		GameObject go = null;
		if(loading) {
			go = project.GetSecondModel();
		} else {
			go = project.GetModel();
		}


		if(go != null) {
			
			finishedBuildingModel = Instantiate(go, transform.position, transform.rotation) as GameObject;
			finishedBuildingModel.transform.parent = transform;
			// Adds the prefab's own rotation on top of the plot rotation used at Instantiate.
			finishedBuildingModel.transform.Rotate(go.transform.rotation.eulerAngles);
		}
		SetPropsActive(true);

        DespawnStaticVehicle();
		base.SpawnFinishedBuilding(loading);
		ClearPlotSite();
		AchievementsManager.GetInstance().CheckAchievement("plot", 1);
		project.isAchievementDone = true;

		// allplots is checked only when every project in buildingProjectsList has
		// isAchievementDone.
		bool all = true;
		foreach(BuildingProject bp in GameController.getInstance().buildingProjectsList.list) {
			if(!bp.isAchievementDone) {
				all = false;
			}
		}
		if(all) {
			AchievementsManager.GetInstance().CheckAchievement("allplots", 1);
		}
	}

	/// <summary>
	/// A finished plot goes straight to the finished model. Otherwise Init must leave building set,
	/// because building.LoadData runs right after it.
	/// </summary>
	public override void LoadData(PlotData pd) {
		base.LoadData(pd);
		owned = pd.owned;
		project = pd.project;

		if(pd.finishedBuilding) {
			SpawnFinishedBuilding(true);
		} else if(project != null) {
			Init(pd.project, pd.constructionID, false);
			building.LoadData(pd);
		}
	}

	/// <summary>
	/// Removes the building without the vehicle, product and profile work that ClearPlotSite does.
	/// </summary>
	public void ClearPlot() {
		if(building != null) {
			Destroy(building.gameObject);
		}
		SetPropsActive(true);
		finished = false;
	}

}
