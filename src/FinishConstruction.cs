using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Token: 0x020008F7 RID: 2295
public class FinishConstruction : BuildingTask
{
	// Token: 0x06003942 RID: 14658 RVA: 0x0020840B File Offset: 0x0020660B
	private void Awake()
	{
		this.vehicles = new List<Collider>();
		this.products = new List<DragableProduct>();
		if (this.finalMesh != null)
		{
			// The finished mesh stays hidden until FinishCoroutine shows it.
			this.finalMesh.SetActive(false);
		}
	}

	// Token: 0x06003943 RID: 14659 RVA: 0x0020843A File Offset: 0x0020663A
	private void OnTriggerEnter(Collider col)
	{
		Vehicle vehicle = col.GetComponentInParent<Vehicle>();
		if (vehicle != null && !this.vehicles.Contains(col))
		{
			// Colliders are tracked, not vehicles, so a vehicle leaves the area only when all its
			// colliders have exited.
			this.vehicles.Add(col);
		}
		DragableProduct product = col.GetComponentInParent<DragableProduct>();
		if (product != null)
		{
			// No duplicate check is made, so a product with several colliders is listed once per
			// collider.
			this.products.Add(product);
		}
		if (vehicle != null || product != null)
		{
			// Progress drops to 0 while vehicles and products are both present. It is reported
			// only after Init.
			if (this._reportState && this.vehicles.Count > 0 && this.products.Count > 0)
			{
				base.JobProgress(0f);
			}
		}
	}

	// Token: 0x06003944 RID: 14660 RVA: 0x00208474 File Offset: 0x00206674
	private void OnTriggerExit(Collider col)
	{
		Vehicle vehicle = col.GetComponentInParent<Vehicle>();
		if (vehicle != null)
		{
			this.vehicles.Remove(col);
		}
		DragableProduct product = col.GetComponentInParent<DragableProduct>();
		if (product != null)
		{
			this.products.Remove(product);
		}
		if (vehicle != null || product != null)
		{
			// Progress is reported as complete once the area holds neither vehicles nor products.
			if (this._reportState && this.vehicles.Count == 0 && this.products.Count == 0)
			{
				base.JobProgress(1f);
			}
		}
	}

	// Token: 0x06003945 RID: 14661 RVA: 0x002084B4 File Offset: 0x002066B4
	public override void Init()
	{
		this.build = base.GetComponentInParent<Building>();
		this._reportState = true;
		if (this.products == null)
		{
			this.products = new List<DragableProduct>();
		}
		// Pieces with a plotObj survive, but the list is emptied regardless.
		this.RemoveAllProducts();
		if (this.vehicles == null)
		{
			this.vehicles = new List<Collider>();
		}
		MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.END_BUILDING_REMOVE_VEHICLE, null, null);
		base.StartCoroutine("CheckForProgress");
	}

	// Token: 0x06003946 RID: 14662 RVA: 0x00208523 File Offset: 0x00206723
	private IEnumerator CheckForProgress()
	{
		// Polls every 0.1 s. On every eleventh tick, about 1.1 s, it drops colliders of
		// unconnected tools and of disabled or inactive objects, which would otherwise keep the
		// list non-empty.
		int loops = 0;
		do
		{
			do
			{
				yield return new WaitForSeconds(0.1f);
				loops++;
				if (loops > 10 && this.vehicles != null)
				{
					for (int i = 0; i < this.vehicles.Count; i++)
					{
						if (this.vehicles[i] != null)
						{
							Tool component = this.vehicles[i].GetComponentInParent<Tool>();
							if (component != null && !component.connected)
							{
								this.vehicles.RemoveAt(i);
								i--;
							}
						}
					}
					this.vehicles.RemoveAll((Collider n) => n == null || !n.gameObject.activeInHierarchy || !n.enabled);
					loops = 0;
				}
			}
			while (this.vehicles != null && this.vehicles.Count > 0);
		}
		while (this.products.Count > 0);
		// The task completes only when both lists are empty.
		base.JobProgress(1f);
		yield break;
	}

	// Token: 0x06003947 RID: 14663 RVA: 0x00208534 File Offset: 0x00206734
	public void RemoveAllProducts()
	{
		for (int i = 0; i < this.products.Count; i++)
		{
			if (this.products[i] != null && this.products[i] != null && this.products[i].plotObj == null)
			{
				UnityEngine.Object.Destroy(this.products[i].gameObject);
			}
		}
		this.products.Clear();
	}

	// Token: 0x06003948 RID: 14664 RVA: 0x002085A6 File Offset: 0x002067A6
	public override void Finish(bool skippded = false)
	{
		base.StartCoroutine("FinishCoroutine");
	}

	// Token: 0x06003949 RID: 14665 RVA: 0x002085B4 File Offset: 0x002067B4
	private IEnumerator FinishCoroutine()
	{
		do
		{
			yield return new WaitForSeconds(0.1f);
		}
		while (this.countV > 0 && this.countP > 0);
		// Building meshes are hidden before the digging ground is reset and the final mesh is
		// shown.
		foreach (GameObject gameObject in this.buildingMesh)
		{
			if (gameObject != null)
			{
				gameObject.SetActive(false);
			}
		}
		TutorialManager.GetInstance().TriggerTutorial(34, false, false);
		TutorialManager.GetInstance().TriggerTutorial(23, false, false);
		TutorialManager.GetInstance().TriggerTutorial(22, false, true);
		if (this.digingGround != null)
		{
			this.digingGround.ResetTask(null);
		}
		if (this.finalMesh != null)
		{
			this.finalMesh.SetActive(true);
		}
		yield break;
	}

	// Token: 0x0600394A RID: 14666 RVA: 0x002085C7 File Offset: 0x002067C7
	public override void ResetTask(Building build = null)
	{
		if (this.finalMesh != null)
		{
			this.finalMesh.SetActive(false);
		}
	}

	// Token: 0x0600394B RID: 14667 RVA: 0x002085E6 File Offset: 0x002067E6
	public override void Preview()
	{
		base.Preview();
		// The preview plays the full finish sequence.
		this.Finish(false);
	}

	// Token: 0x040033E1 RID: 13281
	private List<Collider> vehicles;

	// Token: 0x040033E2 RID: 13282
	private List<DragableProduct> products;

	// Token: 0x040033E3 RID: 13283
	private bool _reportState;

	// Token: 0x040033E4 RID: 13284
	public GameObject finalMesh;

	// Token: 0x040033E5 RID: 13285
	public GameObject[] buildingMesh;

	// Token: 0x040033E6 RID: 13286
	public int countV;

	// Token: 0x040033E7 RID: 13287
	public int countP;

	// Token: 0x040033E8 RID: 13288
	public BuildingGround digingGround;
}
