/*
 * Main base: in Awake it registers itself on GameController and picks its vehicle spawnpoints. It
 * finds free spawn points for products and tools by sphere checks against the vehicles mask, and
 * turns warehouse stock into on-map products. Setting currentProduct first runs ChangeProduct,
 * which gathers the products sitting on the spawn points, credits their units back to warehouse
 * stock and destroys them. Because SpawnProduct sets currentProduct, asking for a different
 * product clears the spawn area first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MainBase : MonoBehaviour
{
	public Product currentProduct
	{
		get
		{
			return this._currentProduct;
		}
		set
		{
			this.ChangeProduct(value);
			// ChangeProduct compares against the old _currentProduct, so it must run before the
			// field is overwritten.
			this._currentProduct = value;
		}
	}

	private void Awake()
	{
		GameController.getInstance().mainBase = this;
		// Sets the field directly so no clearing pass runs at startup.
		this._currentProduct = this.bricks;
		if (this.vsp == null)
		{
			this.vsp = base.GetComponent<VehicleSpawnpoints>();
		}
	}

	public Transform GetVehicleSpawnPoint()
	{
		return this.vsp.GetPosition();
	}

	public void ResetVehiclesOnParkingSpots()
	{
		this.vsp.ResetVehicles();
	}

	public Transform GetProductSpawnPoint()
	{
		int i = 0;
		while (i < this.productsSpawnPoints.Length)
		{
			// Returns the first point with no vehicles-mask collider within 1 unit, ignoring
			// triggers, or null once every point is blocked.
			if (!Physics.CheckSphere(this.productsSpawnPoints[i].transform.position, 1f, GameController.getInstance().vehiclesMask, QueryTriggerInteraction.Ignore))
			{
				return this.productsSpawnPoints[i].transform;
			}
			i++;
		}
		return null;
	}

	public Transform GetToolSpawnPoint()
	{
		if (this.toolsSpawnPoints != null && this.toolsSpawnPoints.Length > 0)
		{
			for (int i = 0; i < this.toolsSpawnPoints.Length; i++)
			{
				if (!Physics.CheckSphere(this.toolsSpawnPoints[i].position, 1f, GameController.getInstance().vehiclesMask, QueryTriggerInteraction.Ignore))
				{
					return this.toolsSpawnPoints[i];
				}
			}
		}
		return null;
	}

	public bool SpawnProduct(Product prod, int amount = 1)
	{
		int attempts = 0;
		int spawnedUnits = 0;
		// Read before the currentProduct setter so ChangeProduct has a stock list to credit
		// returned products to.
		this.availableProducts = GameController.getInstance().currentProfile.products;
		if (prod != this.currentProduct)
		{
			this.currentProduct = prod;
		}
		GameController.getInstance().UpdateProfilesProductData();
		// Read again after UpdateProfilesProductData.
		this.availableProducts = GameController.getInstance().currentProfile.products;
		if (amount > 0)
		{
			for (int i = 0; i < this.availableProducts.Count; i++)
			{
				if (this.availableProducts[i].product == prod && this.availableProducts[i].location == ProductData.ProductLocation.WAREHOUSE && this.availableProducts[i].amount > 0)
				{
					// The number of spawn attempts is capped by the whole pieces the stock covers.
					// For example, amount 5 with stock 30 and storeSellUnit 10 gives 3 attempts.
					int wholePieces = (prod.storeSellUnit > 0) ? (this.availableProducts[i].amount / prod.storeSellUnit) : this.availableProducts[i].amount;
					if (amount > wholePieces)
					{
						attempts = wholePieces;
					}
					else
					{
						attempts = amount;
					}
					// Spawning stops early when no spawn point is free. Each piece adds one ON_MAP
					// record holding storeSellUnit units.
					for (int j = 0; j < attempts; j++)
					{
						Transform productSpawnPoint = this.GetProductSpawnPoint();
						if (productSpawnPoint == null)
						{
							break;
						}
						GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(prod.prefab, productSpawnPoint.position, productSpawnPoint.rotation) as GameObject;
						gameObject.transform.Rotate(prod.prefab.transform.rotation.eulerAngles);
						spawnedUnits += prod.storeSellUnit;
						ProductData productData = new ProductData();
						productData.location = ProductData.ProductLocation.ON_MAP;
						productData.position = gameObject.transform.position;
						productData.rotation = gameObject.transform.rotation;
						productData.product = prod;
						productData.amount = prod.storeSellUnit;
						GameController.getInstance().currentProfile.products.Add(productData);
					}
					// Units are taken from stock only for pieces actually spawned. True is
					// returned once a matching warehouse entry with stock is found, even if
					// nothing was spawned.
					this.availableProducts[i].amount -= spawnedUnits;
					return true;
				}
			}
		}
		return false;
	}

	private void ChangeProduct(Product newProduct)
	{
		if (this._currentProduct == newProduct)
		{
			return;
		}
		Dictionary<Product, int> dictionary = new Dictionary<Product, int>();
		// The set makes sure a product touching several colliders or boxes is counted and
		// destroyed only once.
		HashSet<DragableProduct> hashSet = new HashSet<DragableProduct>();
		for (int i = 0; i < this.productsSpawnPoints.Length; i++)
		{
			// Each box uses half of its spawn point's scale as extents and checks all layers.
			Collider[] array = Physics.OverlapBox(this.productsSpawnPoints[i].transform.position, this.productsSpawnPoints[i].transform.localScale / 2f, this.productsSpawnPoints[i].transform.rotation, int.MaxValue, QueryTriggerInteraction.Ignore);
			for (int j = 0; j < array.Length; j++)
			{
				DragableProduct componentInParent = array[j].gameObject.GetComponentInParent<DragableProduct>();
				if (!(componentInParent == null))
				{
					if (!hashSet.Contains(componentInParent))
					{
						hashSet.Add(componentInParent);
						if (dictionary.ContainsKey(componentInParent.product))
						{
							dictionary[componentInParent.product] += componentInParent.product.storeSellUnit;
						}
						else
						{
							dictionary.Add(componentInParent.product, componentInParent.product.storeSellUnit);
						}
					}
				}
			}
		}
		if (this.availableProducts != null && dictionary != null)
		{
			foreach (Product product in dictionary.Keys)
			{
				if (product != null)
				{
					for (int k = 0; k < this.availableProducts.Count; k++)
					{
						if (this.availableProducts[k] != null)
						{
							if (this.availableProducts[k].product == product)
							{
								if (this.availableProducts[k].location == ProductData.ProductLocation.WAREHOUSE)
								{
									// Returned units go to every warehouse entry for that product.
									this.availableProducts[k].amount += dictionary[product];
								}
							}
						}
					}
				}
			}
		}
		if (hashSet != null)
		{
			foreach (DragableProduct dragableProduct in hashSet)
			{
				UnityEngine.Object.Destroy(dragableProduct.gameObject);
			}
		}
		hashSet.Clear();
	}

	public GameObject[] productsSpawnPoints;

	public VehicleSpawnpoints vsp;

	public Transform prefabsSpawnPoint;

	public Transform[] toolsSpawnPoints;

	private Product _currentProduct;

	public Product bricks;

	public Product notBricks;

	private RaycastHit hr;

	private List<ProductData> availableProducts;
}
