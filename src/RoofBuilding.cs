/*
 * Roof task that counts delivered products against required amounts and finishes by swapping in
 * the completed roof. Awake hides renderers and colliders until Init enables them and spreads
 * active snap triggers over the roof. DeliverProduct counts a required product, reports progress
 * and snaps one trigger. Finish starts a coroutine that waits for vehicles to leave, destroys the
 * delivered products and shows completeRoof, while LoadVariables replays saved counts onto the
 * triggers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoofBuilding : BuildingTask{
	[System.Serializable]
	public struct RequiredProducts{
		public Product product;
		public int amount;
	}
	public RequiredProducts[] requiredProducts;
	/// <summary>
	/// Delivered count for each requiredProducts entry, at the same index; sized in Awake.
	/// </summary>
	public int[] deliveredProductsAmounts;
	public HashSet<DragableProduct> products;
	/// <summary>
	/// Colliders of vehicles currently inside the trigger; FinishCoroutine waits until this set is
	/// empty.
	/// </summary>
	public HashSet<Collider> vehicles;
	public bool finished;
	public GameObject[] completeRoof;
	public bool canFinish;
	private BuildingBricksTrigger[] productTriggers;
	/// <summary>
	/// Set by Init; when it is already true, Awake leaves renderers and triggers as they are.
	/// </summary>
	private bool initiated;
	private bool isRunning;

	/// <summary>
	/// Hides the roof and disables its colliders until Init; triggers stay inactive unless loading
	/// has already happened.
	/// </summary>
	void Awake(){
		productTriggers = GetComponentsInChildren<BuildingBricksTrigger>();
		if(!initiated){
			Renderer[] rr = GetComponentsInChildren<Renderer>();
			foreach (Renderer r in rr){
				r.enabled = false;
			}
			if(!loaded) {
				for(int i = 0; i< productTriggers.Length; i++) {
					productTriggers[i].gameObject.SetActive(false);
				}
			}
		}
        vehicles = new HashSet<Collider>();
		build = GetComponentInParent<Building>();
		deliveredProductsAmounts = new int[requiredProducts.Length];
		products = new HashSet<DragableProduct>();

		foreach(GameObject go in completeRoof)
			go.SetActive(false);

		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach(Collider c in colliders)
			c.enabled = false;
    }

	public override void Init ()
	{
		initiated = true;
		base.Init();

		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach(Collider c in colliders)
			c.enabled = true;

		Renderer[] rr = GetComponentsInChildren<Renderer>();
		foreach(Renderer r in rr)
		{
			r.enabled = true;
		}

		for(int i = 0; i < requiredProducts.Length; i++)
		{
			build.ShowProducts(requiredProducts[i].product,requiredProducts[i].amount);
		}

		TriggersSetActive(true);
	}

	/// <summary>
	/// Activates every spread-th trigger so the number of active triggers tracks the total required
	/// amount: 12 triggers and 4 products give spread 3, which enables indices 0, 3, 6 and 9.
	/// </summary>
	private void TriggersSetActive(bool status = true){
		int amount = 0;
		for (int i = 0; i < requiredProducts.Length; i++) {
			amount += requiredProducts [i].amount;
		}

		int spread = (int)Mathf.Ceil ((float)productTriggers.Length / (float)amount);
		for (int i = 0; i < productTriggers.Length; i++) {
			if (i % spread == 0) {
				productTriggers [i].gameObject.SetActive (status);
			} else {
				productTriggers [i].gameObject.SetActive (false);
			}
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		if(vehicles == null)
			vehicles = new HashSet<Collider>();

		Vehicle v = col.gameObject.GetComponentInParent<Vehicle>();
		if(v!= null && !vehicles.Contains(col))
			vehicles.Add(col);
	}

	/// <summary>
	/// Counts the product against the first matching required entry and snaps the first trigger
	/// that can snap; returns false for a product that is not required.
	/// </summary>
	public bool DeliverProduct(DragableProduct prod)
	{
		for(int i= 0; i < requiredProducts.Length; i++) {
			if(requiredProducts[i].product == prod.product) {
				deliveredProductsAmounts[i]++;
				products.Add(prod);
				RaportProgress();

				for(int j = 0; j < productTriggers.Length; j++) {
					if(productTriggers[j].state == BuildingBricksTrigger.ProductSnappState.canSnapp) {
						productTriggers[j].SnappAndDisable();
						break;
					}
				}

				return true;
			}
		}


		return false;
	}



	private void OnTriggerExit(Collider col)
	{
		Vehicle v = col.gameObject.GetComponentInParent<Vehicle>();
		if(v!= null)
			vehicles.Remove(col);
	}

	/// <summary>
	/// Reports delivered over required totals, so 3 of 8 gives 0.375; does nothing once finished.
	/// </summary>
	private void RaportProgress()
	{
		if(finished)
			return;

		int all = 0;
		int delivered = 0;
		for(int i = 0; i < requiredProducts.Length; i++)
		{
			all += requiredProducts[i].amount;
			delivered += deliveredProductsAmounts[i];
		}
		JobProgress((float)delivered/(all));
	}

	public override void Finish (bool skippded = false)
	{
		// The finished flag makes repeated calls do nothing.
		if(finished)
			return;

		finished = true;
		base.Finish(skippded);
		StartCoroutine("FinishCoroutine");
	}

	private IEnumerator FinishCoroutine(){

		if(isRunning)
			yield break;

		isRunning = true;
		// Copies products first because the set is changed in the destroy loop below; each
		// product's rc is also disconnected here.
		DragableProduct[] productTemp = new DragableProduct[products.Count];

		int i = 0;
		foreach(DragableProduct prod in products){
			productTemp[i++]=prod;
			if (prod != null && prod.rc != null)
				prod.rc.DisconnectAll ();
		}

		// Waits one frame at a time until all vehicles have left before destroying the products.
		if (vehicles.Count > 0)
			MGNotifications2.GetInstance ().SendNotification (MGNotifications2.NotificationTypes.MOVE_VEHICLES);
		while(vehicles.Count != 0){
			yield return new WaitForEndOfFrame();
		}

		// On a loaded building, waits one second before the swap.
		if(build.loaded) {
			if(!finished) {
				JobProgress(1);
			}
			yield return new WaitForSeconds(1f);
		} 

		
		foreach(DragableProduct prod in productTemp){
			if(prod!=null){
				products.Remove(prod);
				Destroy(prod.gameObject);
			}
		}
		foreach(GameObject go in completeRoof)
			go.SetActive(true);
		isRunning = false;
	}

	public override void Preview ()
	{
		foreach(GameObject go in completeRoof)
			go.SetActive(true);
	}

	public override void ResetTask (Building build = null)
	{
		foreach(GameObject go in completeRoof)
			go.SetActive(false);
	}

	/// <summary>
	/// Restores saved counts, then snaps the first wholeDelivered triggers with product models in
	/// order, with toMany as the product index in use. Example: saved counts [2,1] give triggers 0
	/// and 1 the first product, then currentProduct resets and trigger 2 gets the second. This is
	/// skipped when deliveries exceed the trigger count.
	/// </summary>
	public override void LoadVariables (PlotData pd)
	{
		int wholeDelivered = 0;
		int currentProduct = 0;
		int toMany = -1;
		if(pd.productsDeliveredToRoof != null){
			for(int i = 0; i < pd.productsDeliveredToRoof.Length; i++){
				deliveredProductsAmounts[i] = pd.productsDeliveredToRoof[i];
				wholeDelivered += deliveredProductsAmounts[i];
				if(toMany == -1 && deliveredProductsAmounts[i] > 0)
					toMany = i;
			}
			if(wholeDelivered <= productTriggers.Length){
				for(int i = 0; i < wholeDelivered; i++){
					productTriggers[i].Init();
					if(productTriggers[i].enabled == true){
						currentProduct++;
						productTriggers[i].ChangeModel(requiredProducts[toMany].product);
						productTriggers[i].SnappAndDisable();
						while(deliveredProductsAmounts[toMany] == currentProduct){
							currentProduct = 0;
							toMany++;
							if(toMany >= deliveredProductsAmounts.Length){
								toMany++;
								break;
							}
						}
					}
				}
			}
		}
		base.LoadVariables (pd);
		loaded = true;

	}
}
