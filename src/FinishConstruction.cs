/*
 * Runs the last step of a building job. Init destroys leftover loose products, asks the player to
 * remove vehicles, and polls until no vehicle colliders and no products remain in the trigger; it
 * then reports progress 1. Trigger enter and exit keep those two lists and, once Init has set
 * _reportState, report progress 0 while both kinds are present and 1 once both are gone. Finish
 * waits in a loop and then hides buildingMesh, fires tutorials, resets digingGround and shows
 * finalMesh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FinishConstruction : BuildingTask
{
	private void Awake()
	{
		this.vehicles = new List<Collider>();
		this.products = new List<DragableProduct>();
		if (this.finalMesh != null)
		{
			this.finalMesh.SetActive(false);
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		Vehicle vehicle = col.GetComponentInParent<Vehicle>();
		// Vehicle colliders are stored once each. Products are added once per entering collider,
		// and each exit removes one occurrence.
		if (vehicle != null && !this.vehicles.Contains(col))
		{
			this.vehicles.Add(col);
		}
		DragableProduct product = col.GetComponentInParent<DragableProduct>();
		if (product != null)
		{
			this.products.Add(product);
		}
		if (vehicle != null || product != null)
		{
			if (this._reportState && this.vehicles.Count > 0 && this.products.Count > 0)
			{
				base.JobProgress(0f);
			}
		}
	}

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
			if (this._reportState && this.vehicles.Count == 0 && this.products.Count == 0)
			{
				base.JobProgress(1f);
			}
		}
	}

	public override void Init()
	{
		this.build = base.GetComponentInParent<Building>();
		this._reportState = true;
		if (this.products == null)
		{
			this.products = new List<DragableProduct>();
		}
		this.RemoveAllProducts();
		if (this.vehicles == null)
		{
			this.vehicles = new List<Collider>();
		}
		MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.END_BUILDING_REMOVE_VEHICLE, null, null);
		base.StartCoroutine("CheckForProgress");
	}

	private IEnumerator CheckForProgress()
	{
		int loops = 0;
		do
		{
			do
			{
				yield return new WaitForSeconds(0.1f);
				loops++;
				// Roughly every second (10 ticks of 0.1 s) the vehicle list is pruned. Tools whose
				// connected flag is false are dropped, with i-- keeping the index on the element
				// that shifted down. Destroyed, inactive or disabled colliders are dropped too.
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
		base.JobProgress(1f);
		yield break;
	}

	public void RemoveAllProducts()
	{
		for (int i = 0; i < this.products.Count; i++)
		{
			// Only products with no plotObj are destroyed; the list is cleared either way.
			if (this.products[i] != null && this.products[i] != null && this.products[i].plotObj == null)
			{
				UnityEngine.Object.Destroy(this.products[i].gameObject);
			}
		}
		this.products.Clear();
	}

	public override void Finish(bool skippded = false)
	{
		base.StartCoroutine("FinishCoroutine");
	}

	private IEnumerator FinishCoroutine()
	{
		do
		{
			yield return new WaitForSeconds(0.1f);
		}
		while (this.countV > 0 && this.countP > 0);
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

	/// <summary>
	/// Only hides the finished mesh; buildingMesh is left as it is.
	/// </summary>
	public override void ResetTask(Building build = null)
	{
		if (this.finalMesh != null)
		{
			this.finalMesh.SetActive(false);
		}
	}

	public override void Preview()
	{
		base.Preview();
		this.Finish(false);
	}

	private List<Collider> vehicles;

	private List<DragableProduct> products;

	private bool _reportState;

	public GameObject finalMesh;

	public GameObject[] buildingMesh;

	public int countV;

	public int countP;

	public BuildingGround digingGround;
}
