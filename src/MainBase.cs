using System;
using System.Collections.Generic;
using UnityEngine;

// Token: 0x0200080F RID: 2063
public class MainBase : MonoBehaviour
{
	// Token: 0x1700019C RID: 412
	// (get) Token: 0x06003346 RID: 13126 RVA: 0x00191298 File Offset: 0x0018F498
	// (set) Token: 0x06003347 RID: 13127 RVA: 0x001912A9 File Offset: 0x0018F4A9
	public Product currentProduct
	{
		// Reading returns the stored field; the setter below is the path that clears the spawn
		// pads.
		get
		{
			return this._currentProduct;
		}
		// ChangeProduct must run before the field is assigned. It compares against the old
		// product, and once the field holds the new value it always returns early.
		set
		{
			this.ChangeProduct(value);
			this._currentProduct = value;
		}
	}

	// Token: 0x06003348 RID: 13128 RVA: 0x001912B9 File Offset: 0x0018F4B9
	private void Awake()
	{
		// The field is set directly so that nothing on the pads is cleared at startup.
		GameController.getInstance().mainBase = this;
		this._currentProduct = this.bricks;
		if (this.vsp == null)
		{
			this.vsp = base.GetComponent<VehicleSpawnpoints>();
		}
	}

	// Token: 0x06003349 RID: 13129 RVA: 0x001912EA File Offset: 0x0018F4EA
	public Transform GetVehicleSpawnPoint()
	{
		return this.vsp.GetPosition();
	}

	// Token: 0x0600334A RID: 13130 RVA: 0x001912F9 File Offset: 0x0018F4F9
	public void ResetVehiclesOnParkingSpots()
	{
		this.vsp.ResetVehicles();
	}

	// Token: 0x0600334B RID: 13131 RVA: 0x00191308 File Offset: 0x0018F508
	public Transform GetProductSpawnPoint()
	{
		int num = 0;
		while (num < this.productsSpawnPoints.Length)
		{
			// A pad counts as free when no vehicle-layer collider is within 1 unit of it. Triggers
			// are ignored, the first free pad wins, and the result is null when every pad is
			// occupied.
			if (!Physics.CheckSphere(this.productsSpawnPoints[num].transform.position, 1f, GameController.getInstance().vehiclesMask, QueryTriggerInteraction.Ignore))
			{
				return this.productsSpawnPoints[num].transform;
			}
			num++;
		}
		return null;
	}

	// Token: 0x0600334C RID: 13132 RVA: 0x00191370 File Offset: 0x0018F570
	public Transform GetToolSpawnPoint()
	{
		// A null or empty array gives null, the same as all points being occupied.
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

	// Token: 0x0600334D RID: 13133 RVA: 0x001913D8 File Offset: 0x0018F5D8
	public bool SpawnProduct(Product prod, int amount = 1)
	{
		int num = 0;
		int num2 = 0;
		// Switching through the property sends anything left on the pads back to the warehouse
		// before the new spawn.
		this.availableProducts = GameController.getInstance().currentProfile.products;
		if (prod != this.currentProduct)
		{
			this.currentProduct = prod;
		}
		GameController.getInstance().UpdateProfilesProductData();
		// This is the profile's own list, so the amount edits below change the saved stock
		// directly.
		this.availableProducts = GameController.getInstance().currentProfile.products;
		if (amount > 0)
		{
			for (int i = 0; i < this.availableProducts.Count; i++)
			{
				// Only the first warehouse entry of this product that has stock is used.
				if (this.availableProducts[i].product == prod && this.availableProducts[i].location == ProductData.ProductLocation.WAREHOUSE && this.availableProducts[i].amount > 0)
				{
					// The number of spawn attempts is capped by the whole pieces the stock covers.
					// For example, amount 5 with stock 30 and storeSellUnit 10 gives 3 attempts.
					int num3 = (prod.storeSellUnit > 0) ? (this.availableProducts[i].amount / prod.storeSellUnit) : this.availableProducts[i].amount;
					if (amount > num3)
					{
						num = num3;
					}
					else
					{
						num = amount;
					}
					for (int j = 0; j < num; j++)
					{
						Transform productSpawnPoint = this.GetProductSpawnPoint();
						if (productSpawnPoint == null)
						{
							// Stops when every pad is taken. The method still returns true, even
							// if nothing was spawned.
							break;
						}
						GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(prod.prefab, productSpawnPoint.position, productSpawnPoint.rotation) as GameObject;
						// Adds the prefab's own rotation on top of the pad rotation.
						gameObject.transform.Rotate(prod.prefab.transform.rotation.eulerAngles);
						num2 += prod.storeSellUnit;
						ProductData productData = new ProductData();
						productData.location = ProductData.ProductLocation.ON_MAP;
						productData.position = gameObject.transform.position;
						productData.rotation = gameObject.transform.rotation;
						productData.product = prod;
						productData.amount = prod.storeSellUnit;
						GameController.getInstance().currentProfile.products.Add(productData);
					}
					// Stock drops by storeSellUnit for each piece actually spawned. For example, 2
					// pieces with storeSellUnit 10 take 20.
					this.availableProducts[i].amount -= num2;
					return true;
				}
			}
		}
		// Returns false when amount is 0 or less, or when no warehouse entry of this product has
		// stock.
		return false;
	}

	// Token: 0x0600334E RID: 13134 RVA: 0x00191660 File Offset: 0x0018F860
	private void ChangeProduct(Product newProduct)
	{
		if (this._currentProduct == newProduct)
		{
			return;
		}
		Dictionary<Product, int> dictionary = new Dictionary<Product, int>();
		HashSet<DragableProduct> hashSet = new HashSet<DragableProduct>();
		// Each pad's box is half its localScale and tests every layer. This way the pad object's
		// scale sets the area that gets cleared.
		for (int i = 0; i < this.productsSpawnPoints.Length; i++)
		{
			Collider[] array = Physics.OverlapBox(this.productsSpawnPoints[i].transform.position, this.productsSpawnPoints[i].transform.localScale / 2f, this.productsSpawnPoints[i].transform.rotation, int.MaxValue, QueryTriggerInteraction.Ignore);
			for (int j = 0; j < array.Length; j++)
			{
				DragableProduct componentInParent = array[j].gameObject.GetComponentInParent<DragableProduct>();
				if (!(componentInParent == null))
				{
					// A product with several colliders is counted once, adding one storeSellUnit.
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
								// Every warehouse entry of the product gets the full returned sum.
								if (this.availableProducts[k].location == ProductData.ProductLocation.WAREHOUSE)
								{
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
			// Pieces are destroyed only after their stock has been credited.
			foreach (DragableProduct dragableProduct in hashSet)
			{
				UnityEngine.Object.Destroy(dragableProduct.gameObject);
			}
		}
		hashSet.Clear();
	}

	// Token: 0x04002D33 RID: 11571
	public GameObject[] productsSpawnPoints;

	// Token: 0x04002D34 RID: 11572
	public VehicleSpawnpoints vsp;

	// Token: 0x04002D35 RID: 11573
	public Transform prefabsSpawnPoint;

	// Token: 0x04002D36 RID: 11574
	public Transform[] toolsSpawnPoints;

	// Token: 0x04002D37 RID: 11575
	private Product _currentProduct;

	// Token: 0x04002D38 RID: 11576
	public Product bricks;

	// Token: 0x04002D39 RID: 11577
	public Product notBricks;

	// Token: 0x04002D3A RID: 11578
	private RaycastHit hr;

	// Token: 0x04002D3B RID: 11579
	private List<ProductData> availableProducts;
}
