/*
 * Counts deliveries of products into a box-trigger zone for a building task. products,
 * requiredAmount and deliveredAmount are parallel, indexed through GetProductIndex. Entering
 * products go into allProducts. Products of a wanted type are counted by AddProduct once they are
 * released, either right away or through AddingCoroutine; the rest go to notWantedProducts. A
 * counted product that leaves undoes its count. Each count change sends GetProgress to
 * build.DeliveryProgress. SetSpawnpoints lays out a grid that SpawnObjects and GetSpawnPoint fill,
 * and spawned units beyond the requirement go to the warehouse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class ProductDeliveryTask : BuildingTask {

	public List<Product> products;

	public ProductsStore store;

	[HideInInspector]
	public ConstructionDeliveryTask scriptableObject;

	public int [] requiredAmount;

	public int [] deliveredAmount;

	[HideInInspector]
	public int [] usedAmount;

	/// <summary>
	/// Holds the products counted in deliveredAmount, both delivered by hand and spawned.
	/// </summary>
	public List<DragableProduct> setOfProducts;

	public List<Vector3> setOfSpawnPoints;

	/// <summary>
	/// Products in the zone whose type is not wanted, or whose type's requirement was already met.
	/// </summary>
	public List<DragableProduct> notWantedProducts;
	public List<DragableProduct> allProducts;

	public bool spawnInStore;
	public bool isActive = true;
	public bool started = false;

	/// <summary>
	/// Products whose AddingCoroutine is waiting. It stops a second coroutine from starting for the
	/// same product.
	/// </summary>
	private HashSet<DragableProduct> pendingProducts;

	/// <summary>
	/// The started flag lets Init run this setup early and makes a later call return after the
	/// products check. monotask must be found here, since its scriptableObject is read right away.
	/// </summary>
	private void Awake() {
		if(products == null) {
			products = new List<Product>();
		}
		if(started) {
			return;
		}
		started = true;
		GetComponent<BoxCollider>().isTrigger = true;
		if(setOfSpawnPoints == null) {
			setOfSpawnPoints = new List<Vector3>();
		}
		setOfProducts = new List<DragableProduct>();

		if(build == null)
			build = GetComponentInParent<Building>();
		if(monotask == null)
			monotask = GetComponentInParent<MonoTask>();
		scriptableObject = monotask.scriptableObject as ConstructionDeliveryTask;
		allProducts = new List<DragableProduct>();
		notWantedProducts = new List<DragableProduct>();
		pendingProducts = new HashSet<DragableProduct>();
	}

	public void CheckForProducts() {
		// Finds products already inside the zone, skipping those still attached to a vehicle, and
		// counts them through AddProduct.
		BoxCollider bCol = GetComponentInChildren<BoxCollider>();
		if(bCol != null) {
			Collider[] colliders = null;
			colliders = GameController.getInstance().OverlapBox(bCol.transform.position, bCol);
			if(colliders != null) {
				for(int i = 0; i < colliders.Length; i++) {
					if(colliders[i] != null) {
						DragableProduct dp = colliders[i].GetComponentInParent<DragableProduct>();
						if(dp != null && dp.connectedVehicle == null) {
							AddProduct(dp);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds a serpentine of 2 * sum(requiredAmount) points. With a sum of 3 there are 6 points.
	/// Each column holds 3 points spaced size.z / 3 along forward, starting at x = -3/8 of size.x.
	/// When k passes the box edge, the path shifts right by half the width, reverses h and steps
	/// back, so the second column runs the other way. A sum of 0 yields no points.
	/// </summary>
	public void SetSpawnpoints() {
		BoxCollider bCol = GetComponentInChildren<BoxCollider>();
		Bounds bounds = bCol.bounds;

		float w = bCol.size.x / 4f;
		float h = 0.0f;

		int totalAmount = 0;
		for(int i = 0; i < requiredAmount.Length; i++) {
			totalAmount += requiredAmount[i];
		}
		totalAmount *= 2;

		// The integer division keeps only the sum here: (2n + 1) / 2 = n.
		h = bCol.size.z / ((totalAmount + 1) / 2);

		setOfSpawnPoints = new List<Vector3>();
		float k = -bCol.size.z / 2 + Mathf.Abs(h / 2);
		float j = -bCol.size.x / 2 + Mathf.Abs(w / 2);

		// k and j are tracked in local box space, while tmp is in world space.
		Vector3 tmp = transform.TransformPoint(new Vector3(j, 0, k) + bCol.center);
		for(int i = 0; i < totalAmount; i += 1) {
			Debug.DrawRay(tmp, Vector3.up*5, Color.red, 50f);
			setOfSpawnPoints.Add(tmp);
			tmp += transform.forward*h;
			k += h;
			if(Mathf.Abs(k) > bCol.size.z / 2) {
				tmp += transform.right * w * 2;
				h *= -1;
				tmp += transform.forward*h;
				k += h;
			}
		}


	}

	private void OnTriggerEnter(Collider col) {
		DragableProduct dProduct = col.GetComponentInParent<DragableProduct>();
		if(dProduct != null) {
			if(!allProducts.Contains(dProduct)) {
				allProducts.Add(dProduct);
			}
			if(products.Contains(dProduct.product)) {
				int index = GetProductIndex(dProduct.product);
				if(requiredAmount[index] > deliveredAmount[index]) {
					// Counting waits in a coroutine until the product is released, so one still
					// being carried is not counted yet.
					StartCoroutine("AddingCoroutine", dProduct);
				} else {
					if(!notWantedProducts.Contains(dProduct)) {
						notWantedProducts.Add(dProduct);
					}
				}
			} else {
				if(!notWantedProducts.Contains(dProduct)) {
					notWantedProducts.Add(dProduct);
				}
			}
		}
	}

	/// <summary>
	/// Counts a product once, and only while its type is still short. Outside quest areas only
	/// products without a plotObj count. In a QuestArea only products with a plotObj count. The
	/// used flag keeps it from being counted twice.
	/// </summary>
	public void AddProduct(DragableProduct prod) {
		if(prod != null) {
			if(!allProducts.Contains(prod)) {
				allProducts.Add(prod);
			}
			if(products.Contains(prod.product)) {
				int index = GetProductIndex(prod.product);
				if(deliveredAmount[index] < requiredAmount[index]) {
					if(!prod.used && !setOfProducts.Contains(prod)) {
						if((prod.plotObj == null && (build.area == null || !((build.area) is QuestArea)))
						|| (build.area != null && build.area is QuestArea && prod.plotObj != null)) {
							prod.used = true;
							setOfProducts.Add(prod);
							deliveredAmount[index]++;
							build.DeliveryProgress(scriptableObject, prod.product, GetProgress());
						}
					}
				} else {
					if(!notWantedProducts.Contains(prod)) {
						notWantedProducts.Add(prod);
					}
				}
			} else {
				if(!notWantedProducts.Contains(prod)) {
					notWantedProducts.Add(prod);
				}
			}
		}
	}


	/// <summary>
	/// Sums over products.Count, so both arrays need at least that many entries. Delivered {2,1}
	/// against required {3,2} gives 3 / 5 = 0.6. A total requirement of 0 returns 0.
	/// </summary>
	public float GetProgress() {
		float val = 0;
		float maxVal = 0;
		for(int i = 0; i < products.Count; i++) {
			val += deliveredAmount[i];
			maxVal += requiredAmount[i];
		}
		if(maxVal == 0) {
			return 0;
		}
		return val / maxVal;
	}

	private IEnumerator AddingCoroutine(DragableProduct dp) {
		if(pendingProducts.Contains(dp)) {
			yield break;
		}
		pendingProducts.Add(dp);
		// Waits while the product is still held, through rc, or attached to a vehicle.
		while(dp.rc != null || dp.connectedVehicle != null) {
			yield return new WaitForEndOfFrame();
		}
		pendingProducts.Remove(dp);
		// A product released after it has left the zone is not counted.
		if(allProducts.Contains(dp)) {
			AddProduct(dp);
		}
	}

	/// <summary>
	/// A counted product leaving is uncounted and freed for reuse. The clamp keeps the count from
	/// going below 0. Unwanted-type products are just dropped from notWantedProducts.
	/// </summary>
	private void OnTriggerExit(Collider col) {
		DragableProduct dProduct = col.GetComponentInParent<DragableProduct>();
		if(dProduct != null) {
			allProducts.Remove(dProduct);
			if(products.Contains(dProduct.product)) {
				if(setOfProducts.Contains(dProduct)) {
					int index = GetProductIndex(dProduct.product);
					dProduct.used = false;
					setOfProducts.Remove(dProduct);
					deliveredAmount[index] = Mathf.Clamp(deliveredAmount[index] - 1, 0, int.MaxValue);
					build.DeliveryProgress(scriptableObject, dProduct.product, GetProgress());
				}
			} else {
				notWantedProducts.Remove(dProduct);
			}
		}
	}

	/// <summary>
	/// Fills the spawn points in passes and raises each pass by loops units. Example: amount 5 with
	/// 3 free points puts 3 at ground level and 2 one unit higher. A point is skipped if a sphere
	/// with the packing Y size as radius hits vehiclesMask. Once the requirement is met, the
	/// remaining units go to the warehouse.
	/// </summary>
	public void SpawnObjects(Product product, int amount) {
		int index = GetProductIndex(product);
		int done = 0;
		int loops = 0;
		while(done < amount) {
			foreach(Vector3 psp in setOfSpawnPoints) {
				if(done == amount) {
					break;
				}
				if(deliveredAmount[index] >= requiredAmount[index]) {
					GameController.getInstance().AddProductToWarehouse(product, amount - done);
					done = amount;
					break;
				}
				GameObject prodGamO = product.prefab;
				DragableObject prodDragable = prodGamO.GetComponentInChildren<DragableObject>();
				Vector3 prodExtents = new Vector3(prodDragable.GetPackingSizeX(), 4, prodDragable.GetPackingSizeY());
				if(Physics.CheckSphere(psp + Vector3.up*loops, prodExtents.z, GameController.getInstance().vehiclesMask)) {
					continue;
				}
				GameObject go = Instantiate(product.prefab, psp + Vector3.up * loops, transform.rotation) as GameObject;
				DragableProduct tmpDraP = go.GetComponentInChildren<DragableProduct>();
				setOfProducts.Add(tmpDraP);
				if(!allProducts.Contains(tmpDraP)) {
					allProducts.Add(tmpDraP);
				}
				deliveredAmount[index]++;
				done++;
				build.DeliveryProgress(scriptableObject, product, GetProgress());
				go.transform.Rotate(product.prefab.transform.rotation.eulerAngles);
			}
			loops++;
		}
	}

	/// <summary>
	/// Works like SpawnObjects, but first fades the screen and waits 0.9 s, then yields a frame
	/// after each placement and each pass.
	/// </summary>
	IEnumerator SpawnProducts(Product product, int amount) {
		EventsManager.GetInstance().FadeOutInScreen(1);
		yield return new WaitForSeconds(0.9f);
		int index = GetProductIndex(product);
		int done = 0;
		int loops = 0;
		while(done < amount) {
			foreach(Vector3 psp in setOfSpawnPoints) {
				if(done == amount) {
					break;
				}
				if(deliveredAmount[index] >= requiredAmount[index]) {
					GameController.getInstance().AddProductToWarehouse(product, amount - done);
					done = amount;
					break;
				}
				GameObject prodGamO = product.prefab;
				DragableObject prodDragable = prodGamO.GetComponentInChildren<DragableObject>();
				Vector3 prodExtents = new Vector3(prodDragable.GetPackingSizeX(), 4, prodDragable.GetPackingSizeY());
				if(Physics.CheckSphere(psp + Vector3.up*loops, prodExtents.z, GameController.getInstance().vehiclesMask)) {
					continue;
				}
				GameObject go = Instantiate(product.prefab, psp + Vector3.up * loops, transform.rotation) as GameObject;
				DragableProduct tmpDraP = go.GetComponentInChildren<DragableProduct>();
				setOfProducts.Add(tmpDraP);
				if(!allProducts.Contains(tmpDraP)) {
					allProducts.Add(tmpDraP);
				}
				deliveredAmount[index]++;
				done++;
				build.DeliveryProgress(scriptableObject, product, GetProgress());
				go.transform.Rotate(product.prefab.transform.rotation.eulerAngles);
				yield return new WaitForEndOfFrame();
			}
			loops++;
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Tries up to 10 heights of one unit each over all points and returns the first free one. If
	/// none is free it returns Vector3.zero.
	/// </summary>
	public Vector3 GetSpawnPoint(DragableProduct prodDragable) {
		Vector3 prodExtents = new Vector3(prodDragable.GetPackingSizeX(), 4, prodDragable.GetPackingSizeY());
		for(int i = 0; i < 10; i++) {
			foreach(Vector3 psp in setOfSpawnPoints) {
				if(Physics.CheckSphere(psp + Vector3.up*i, prodExtents.z, GameController.getInstance().vehiclesMask)) {
					continue;
				}
				return psp + Vector3.up*i;
			}
		}
		return new Vector3();
	}

	/// <summary>
	/// Works the same way, but takes the packing size from the product prefab's DragableObject.
	/// </summary>
	public Vector3 GetSpawnPoint(Product prod) {
		GameObject prodGamO = prod.prefab;
		DragableObject prodDragable = prodGamO.GetComponentInChildren<DragableObject>();
		Vector3 prodExtents = new Vector3(prodDragable.GetPackingSizeX(), 4, prodDragable.GetPackingSizeY());
		for(int i = 0; i < 10; i++) {
			foreach(Vector3 psp in setOfSpawnPoints) {
				if(Physics.CheckSphere(psp + Vector3.up*i, prodExtents.z, GameController.getInstance().vehiclesMask)) {
					continue;
				}

				return psp + Vector3.up*i;
			}
		}

		return new Vector3();
	}

	/// <summary>
	/// Each pass takes the first counted instance of the product, then removes the gathered
	/// instances from both lists and destroys their objects. deliveredAmount is not changed here.
	/// </summary>
	public void DestroyProduct(Product prodToDestroy, int amount) {
		DragableProduct[] prods = new DragableProduct[amount];
		for(int i = 0; i < amount; i++) {
			for(int j = 0; j < setOfProducts.Count; j++) {
				if(setOfProducts[j].product == prodToDestroy) {
					prods[i] = setOfProducts[j];
					break;
				}
			}

			foreach(DragableProduct p in prods) {
				setOfProducts.Remove(p);
				allProducts.Remove(p);
				if(p != null) {
					Destroy(p.gameObject);
				}
			}
		}
	}

	/// <summary>
	/// Runs Awake's setup if it has not run yet, then picks up products already lying in the zone.
	/// </summary>
	public override void Init() {
		if(!started) {
			Awake();
		}
		base.Init();
		CheckForProducts();
	}

	/// <summary>
	/// Removes only the first profile product record tied to the quest area's plot.
	/// </summary>
	public override void QuestEnd() {
		if(build.area != null && build.area is QuestArea) {
			for(int i = 0, count = GameController.getInstance().currentProfile.products.Count; i < count; i++) {
				if(GameController.getInstance().currentProfile.products[i].plotObject == build.area.plotObj) {
					GameController.getInstance().currentProfile.products.RemoveAt(i);
					break;
				}
			}
		}
	}

	/// <summary>
	/// For store-spawned products, unless a loaded QuestArea is in play, each product gets a QUEST
	/// record holding its requiredAmount. found stays true only when no QUEST record exists for
	/// that product and plot, so records are not added twice.
	/// </summary>
	public override void AddRequiredProducts() {
		base.AddRequiredProducts();
		bool found = true;
		for(int i = 0; i < products.Count; i++) {
			found = true;
			if(spawnInStore && !(build.area is QuestArea && (build.area as QuestArea).loadedData)) {
				PlotObject po = null;
				if(build.area != null) {
					po = build.area.plotObj;
				}
				for(int j = 0, count = GameController.getInstance().currentProfile.products.Count; j < count; j++) {
					ProductData pd = GameController.getInstance().currentProfile.products[j];
					if(products[i] == pd.product && pd.location == ProductData.ProductLocation.QUEST
						&& pd.plotObject == po) {
						found = false;
						break;
					}
				}
				if(found) {
					ProductData pData = new ProductData();
					pData.product = products[i];
					pData.amount = requiredAmount[i];
					pData.location = ProductData.ProductLocation.QUEST;
					pData.plotObject = po;
					GameController.getInstance().currentProfile.products.Add(pData);
				}
			}
		}
	}

	/// <summary>
	/// The first Connecting or Cargo vehicle that is not the current one becomes the target. A
	/// current connecting vehicle that is empty points to the store, and one carrying a wanted
	/// product points to the building. A current cargo vehicle of a wanted type points to the
	/// store. Otherwise the search goes on and ends at base.
	/// </summary>
	public override Transform GetQuestTarget() {
		Transform target = transform;
		ConnectingVehicle connVeh = null;
		CargoVehicle cargo = null;
		for(int i = 0; i < GameController.getInstance().vehiclesList.Count; i++) {
			if(GameController.getInstance().vehiclesList[i] is ConnectingVehicle) {
				connVeh = (GameController.getInstance().vehiclesList[i] as ConnectingVehicle);
				if(connVeh == GameController.getInstance().currentVehicle) {
					if(connVeh.connectedObjects.Count > 0) {
						for(int j = 0; j < connVeh.connectedObjects.Count; j++) {
							if(connVeh.connectedObjects[j] is DragableProduct
								&& products.Contains((connVeh.connectedObjects[j] as DragableProduct).product)) {

								return build.transform;
							}
						}
					} else {
						return GetStoreTransform();
					}
				} else {
					return connVeh.transform;
				}
			}

			if(GameController.getInstance().vehiclesList[i] is CargoVehicle) {
				cargo = (GameController.getInstance().vehiclesList[i] as CargoVehicle);
				if(cargo == GameController.getInstance().currentVehicle) {
					if(products.Contains(cargo.currentProductType)) {
						return GetStoreTransform();
					}
				} else {
					return cargo.transform;
				}
			}
		}
		return base.GetQuestTarget();
	}

	/// <summary>
	/// Falls back to this task's own transform when no store matches.
	/// </summary>
	private Transform GetStoreTransform() {
		for(int i = 0; i < GameController.getInstance().stores.Count; i++) {
			if(GameController.getInstance().stores[i].productsStore == store) {
				return GameController.getInstance().stores[i].transform;
			}
		}
		return transform;
	}

	/// <summary>
	/// Returns -1 when the product is absent. The trigger and AddProduct paths call it only after
	/// products.Contains, so the index they get is valid.
	/// </summary>
	public int GetProductIndex(Product prod) {
		for(int i = 0; i < products.Count; i++) {
			if(prod == products[i]) {
				return i;
			}
		}
		return -1;
	}


	/// <summary>
	/// Resets the counts and lists. The used flags on products and pendingProducts are left
	/// unchanged.
	/// </summary>
	public void Clear() {
		for(int i = 0; i < deliveredAmount.Length; i++) {
			deliveredAmount[i] = 0;
		}
		allProducts.Clear();
		notWantedProducts.Clear();
		setOfProducts.Clear();
	}

	/// <summary>
	/// When the task is skipped, the building's unwanted products are sent to the warehouse before
	/// base.Finish.
	/// </summary>
	public override void Finish(bool skipped = false) {
		if(skipped && build != null) {
			List<DragableProduct> list = build.GetUnwantedProductsList();
			if(list != null) {
				for(int i = 0; i < list.Count; i++)
				{
					if(list[i] != null)
					{
						GameController.getInstance().AddProductToWarehouse(list[i]);
					}
				}
			}
		}

		base.Finish(skipped);
	}
}
