/*
 * Store spawn point: it places one instance of a product's prefab, records it in the profile as an
 * ON_MAP entry with amount 1, and marks the point inactive. When the point empties, it waits 5
 * seconds and then tells its parent Place that store stock changed.
 */
using System;
using System.Collections;
using UnityEngine;

public class StoreSpawnPoint : SpawnPoint
{
	private void Awake()
	{
		this.place = base.GetComponentInParent<Place>();
	}

	public virtual GameObject SpawnProduct(ProductData productData, bool showNotification = false)
	{
		if (!GameController.getInstance().isGameLoaded)
		{
			// Nothing is spawned before the game has loaded.
			return null;
		}
		GameObject prefab = productData.product.prefab;
		if (prefab != null)
		{
			// The point's rotation is applied on top of the prefab's own rotation.
			Quaternion rotation = base.transform.rotation * prefab.transform.rotation;
			this.spawnedProduct = (GameObject)UnityEngine.Object.Instantiate(prefab, base.gameObject.transform.position, rotation);
			this.isActive = false;
			ProductData productData2 = new ProductData();
			productData2.location = ProductData.ProductLocation.ON_MAP;
			productData2.product = productData.product;
			productData2.position = this.spawnedProduct.transform.position;
			productData2.rotation = this.spawnedProduct.transform.rotation;
			productData2.amount = 1;
			GameController.getInstance().currentProfile.products.Add(productData2);
		}
		if (showNotification)
		{
			EventsManager.GetInstance().ProductSpawned(productData.product, productData.storeName);
		}
		// When the prefab is null, the previously spawned object, which may be null, is returned.
		return this.spawnedProduct;
	}

	protected override void EmptyTrigger()
	{
		base.EmptyTrigger();
		base.StartCoroutine("NextProductShowDelay");
	}

	private IEnumerator NextProductShowDelay()
	{
		yield return new WaitForSeconds(5f);
		this.place.StoreAmountChanged(false);
		yield break;
	}

	public bool Contains(Product prod)
	{
		for (int i = 0; i < this.products.Length; i++)
		{
			if (this.products[i] == prod)
			{
				return true;
			}
		}
		return false;
	}

	public Product[] products;

	private GameObject spawnedProduct;

	public Place place;

	private MgEventBool storeAmountChanged;
}
