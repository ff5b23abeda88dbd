/*
 * A store location that turns the current profile's products into objects in the world.
 * StoreAmountChanged spawns this store's warehouse items one per free StoreSpawnPoint; it runs on
 * enable, on the StoreAmountChanged event, and when one of the store's products is bought. Quest
 * items are spawned separately by a coroutine that on each spawnInterval tick places as many as
 * the free SpawnPoints allow. Both paths reduce or remove the matching ProductData entries in the
 * profile's list, and Start registers the store with GameController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Place : MonoBehaviour {
    public GameController.Spawnpoints        point;
    public ProductsStore                     productsStore;
    public SpawnPoint[]                      spawnPoints;
    private StoreSpawnPoint[]                productSpawnPoints;
    public float                             spawnInterval = 1f;
    private MgEventBool                      storeAmountChanged;
    private List<ProductData>                listOfPDs;
    private bool                             runningCoroutine = false;

    private void Awake()
    {
        // Child StoreSpawnPoints are found once here; the public spawnPoints array is used only
        // for quest spawning.
        productSpawnPoints = GetComponentsInChildren<StoreSpawnPoint>();
    }


    void OnEnable() {
        if (MgEventSystem.instance != null) {
            storeAmountChanged = MgEvents<MgEventBool>.instance["StoreAmountChanged"];
            if (storeAmountChanged != null) {
                storeAmountChanged += StoreAmountChanged;
            }
        }
        EventsManager.OnProductBoughtNotificationAction += ProductBought;
        // First sync with no notifications, so stock that already exists appears as soon as the
        // store is enabled.
        StoreAmountChanged(false);
    }

    void OnDisable() {
        if (MgEventSystem.instance != null) {
            storeAmountChanged = MgEvents<MgEventBool>.instance["StoreAmountChanged"];
            if (storeAmountChanged != null) {
                storeAmountChanged -= StoreAmountChanged;
            }
        }
        EventsManager.OnProductBoughtNotificationAction -= ProductBought;
    }

    void Start() {
        GameController.getInstance().stores.Add(this);

        // Started by name; the runningCoroutine check inside makes a second start exit at once.
        StartCoroutine("SpawnQuestProductsCoroutine");
    }

    private void ProductBought(Product prod) {
        if (productsStore.products.Contains(prod)) {
            StoreAmountChanged(true);
        }
    }

    /// <summary>
    /// Each active point gets at most one product, namely the first warehouse entry in stock that
    /// the point accepts and this store sells. A successful spawn deactivates the point, decrements
    /// the amount and moves on to the next point.
    /// </summary>
    public void StoreAmountChanged(bool showNotification) {
        // This is the profile's own list, so amount changes and removals here apply directly to
        // the profile.
        List<ProductData> productList = GameController.getInstance().currentProfile.products;
        for (int i = 0; i < productSpawnPoints.Length; i++) {
            if (productSpawnPoints[i].isActive) {
                for (int j = 0; j < productList.Count; j++) {
                    if (productList[j].amount > 0 && productSpawnPoints[i].Contains(productList[j].product) && productList[j].location == ProductData.ProductLocation.WAREHOUSE && 
						productsStore.products.Contains(productList[j].product)) {
                        if (productSpawnPoints[i].SpawnProduct(productList[j], showNotification) != null) {
                            productSpawnPoints[i].isActive = false;
                            productList[j].amount--;
                            break;
                        } else {
                            // A failed spawn switches off the no-space notification for the rest
                            // of this call.
                            showNotification = false;
                            if (productList[j].amount == 0) {
                                productList.Remove(productList[j--]);
                            }
                        }
                    }
                }
            }
        }

        // Any warehouse stock of this store still left after the points are filled is reported as
        // having no space.
        if (showNotification) {
            for (int i = 0; i < productList.Count; i++) {
                if ((productList[i].amount > 0) && (productList[i].location == ProductData.ProductLocation.WAREHOUSE) && 
					productsStore.products.Contains(productList[i].product)) {
                    EventsManager.GetInstance().NoSpaceInStore(productList[i].product, productList[i].storeName);
                }
            }
        }

		// Drops every entry whose amount is zero or less, including those emptied by the spawns
		// above.
		GameController.getInstance().currentProfile.products.RemoveAll(
			delegate (ProductData n) { 
				return n.amount <= 0;
			});

    }

    /// <summary>
    /// Places one copy at each active spawn point until quantity is reached and returns how many
    /// were placed; for example, quantity 2 with three active points spawns 2, and quantity 5 with
    /// three active points spawns 3.
    /// </summary>
    public int SpawnQuestProduct(int quantity, Product prod, PlotObject plotObj) {
        int count = 0;
        for (int i = 0; i < spawnPoints.Length; i++) {
            if (spawnPoints[i].isActive) {
                GameObject go = Instantiate(prod.prefab, spawnPoints[i].transform.position, transform.rotation) as GameObject;
                count++;

                // Instantiate was given only the store's rotation, so the prefab's own rotation is
                // applied on top here.
                go.transform.Rotate(prod.prefab.transform.rotation.eulerAngles);

                DragableProduct dr = go.GetComponent<DragableProduct>();
                // Each spawned product keeps the plot object from its ProductData.
                dr.plotObj = plotObj;

                if (count == quantity) {
                    break;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the first active quest spawn point's transform, or null when none is active.
    /// </summary>
    public Transform GetSpawnPoint() {
        for (int i = 0; i < spawnPoints.Length; i++) {
            if (spawnPoints[i].isActive) {
                return spawnPoints[i].transform;
            }
        }
        return null;
    }

    /// <summary>
    /// Spawns quest products present in the CurrentProfile's products list
    /// Basically in StoreAmountChanged there is another spawning system but
    /// it does not spawn quest products
    /// </summary>
    /// <returns>The quest products coroutine.</returns>
    private IEnumerator SpawnQuestProductsCoroutine() {
        if (runningCoroutine) {
            yield break;
        }

        runningCoroutine = true;
        // One WaitForSeconds instance is reused for every tick.
        YieldInstruction yi = new WaitForSeconds(spawnInterval);
        while (true) {
            yield return yi;
            if (GameController.getInstance().currentProfile == null) {
                yield break;
            }
            listOfPDs = GameController.getInstance().currentProfile.products;
            int loops = listOfPDs.Count;
            int i = 0;

            // At most one quest entry is handled per tick, the first one this store sells; for
            // example, amount 5 with two active points leaves amount 3, which is finished on later
            // ticks.
            while (i < loops) {
                ProductData pd = listOfPDs[i];
                if (pd.location == ProductData.ProductLocation.QUEST && productsStore.products.Contains(pd.product)) {
                    int spawned = SpawnQuestProduct(pd.amount, pd.product, pd.plotObject);
                    if (pd.amount > spawned) {
                        pd.amount -= spawned;
                        GameController.getInstance().currentProfile.products[i] = pd;
                    } else {
                        GameController.getInstance().currentProfile.products.Remove(pd);
                    }

                    GameController.getInstance().UpdateProfilesProductData();
                    break;
                }
                i++;
            }
        }
    }

    /// <summary>
    /// Gets the product spawn point for a give product that should spawn from store"s
    /// spawning system.
    /// </summary>
    /// <returns>The product spawn point.</returns>
    /// <param name="prod">Prod.</param>
    /// <param name="getOnlyActive">If set to <c>true</c> get only active.</param>
    public StoreSpawnPoint GetProductSpawnPoint(Product prod, bool getOnlyActive = false) {
        // Returns the first store spawn point whose products include prod; with getOnlyActive,
        // inactive points are skipped and the search goes on.
        for (int i = 0; i < productSpawnPoints.Length; i++) {
            for (int k = 0; k < productSpawnPoints[i].products.Length; k++) {
                if (productSpawnPoints[i].products[k] == prod) {
                    if ((getOnlyActive && productSpawnPoints[i].isActive) || (!getOnlyActive)) {
                        return productSpawnPoints[i];
                    }
                }
            }
        }

        return null;
    }
}
