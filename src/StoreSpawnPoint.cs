using System;
using System.Collections;
using UnityEngine;

// Token: 0x020008B5 RID: 2229
public class StoreSpawnPoint : SpawnPoint
{
	// Token: 0x06003794 RID: 14228 RVA: 0x002005C6 File Offset: 0x001FE7C6
	private void Awake()
	{
		this.place = base.GetComponentInParent<Place>();
	}

	// Token: 0x06003795 RID: 14229 RVA: 0x002005D4 File Offset: 0x001FE7D4
	public virtual GameObject SpawnProduct(ProductData productData, bool showNotification = false)
	{
		// Nothing is spawned or recorded before the game has loaded.
		if (!GameController.getInstance().isGameLoaded)
		{
			return null;
		}
		GameObject prefab = productData.product.prefab;
		if (prefab != null)
		{
			// Combines the point's rotation with the prefab's own rotation.
			Quaternion rotation = base.transform.rotation * prefab.transform.rotation;
			this.spawnedProduct = (GameObject)UnityEngine.Object.Instantiate(prefab, base.gameObject.transform.position, rotation);
			// Marks the point as occupied until EmptyTrigger runs.
			this.isActive = false;
			ProductData productData2 = new ProductData();
			productData2.location = ProductData.ProductLocation.ON_MAP;
			productData2.product = productData.product;
			productData2.position = this.spawnedProduct.transform.position;
			productData2.rotation = this.spawnedProduct.transform.rotation;
			// Each store piece is recorded as amount 1, whatever its storeSellUnit.
			productData2.amount = 1;
			GameController.getInstance().currentProfile.products.Add(productData2);
		}
		if (showNotification)
		{
			EventsManager.GetInstance().ProductSpawned(productData.product, productData.storeName);
		}
		return this.spawnedProduct;
	}

	// Token: 0x06003796 RID: 14230 RVA: 0x002006D8 File Offset: 0x001FE8D8
	protected override void EmptyTrigger()
	{
		base.EmptyTrigger();
		// Once the point is emptied, the place refreshes store stock after a 5 second delay.
		base.StartCoroutine("NextProductShowDelay");
	}

	// Token: 0x06003797 RID: 14231 RVA: 0x002006F0 File Offset: 0x001FE8F0
	private IEnumerator NextProductShowDelay()
	{
		yield return new WaitForSeconds(5f);
		this.place.StoreAmountChanged(false);
		yield break;
	}

	// Token: 0x06003798 RID: 14232 RVA: 0x00200704 File Offset: 0x001FE904
	public bool Contains(Product prod)
	{
		for (int i = 0; i < this.products.Length; i++)
		{
			// The first matching entry wins, and an empty array returns false.
			if (this.products[i] == prod)
			{
				return true;
			}
		}
		return false;
	}

	// Token: 0x04003132 RID: 12594
	public Product[] products;

	// Token: 0x04003133 RID: 12595
	private GameObject spawnedProduct;

	// Token: 0x04003134 RID: 12596
	public Place place;

	// Token: 0x04003135 RID: 12597
	private MgEventBool storeAmountChanged;
}
