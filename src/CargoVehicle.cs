/*
 * Keeps a vehicle's cargo amount and its physics in step. Every change to cargo goes through the
 * cargo setter, which clamps the amount, recomputes rigidbody mass, centre of mass and tire
 * friction, and raises the quantity event. ReceiveLoad, ChangeCurrentProduct and LoadVariables all
 * change cargo only through that setter. startMass and maxPrefabWeight are filled in lazily by the
 * same sentinel checks in Start, SetUp, LoadVariables and the setter, so whichever runs first sets
 * them. productLocations records how much cargo came from each building id; it is written out as
 * "id amount;" pairs and parsed back on load.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EVP;
using UnityEngine;

public class CargoVehicle : Vehicle, IResourceContainer
{
	public float cargo
	{
		get
		{
			return this._cargo;
		}
		set
		{
			// A change is accepted when the vehicle still has room by weight, amount and fill
			// ratio, or when the new value is lower. Otherwise the value is dropped and the full
			// event fires. The room test looks at the current state, not the new value, so one
			// large increase still gets in and is clamped to maxCargo * maxFillRatio below.
			if ((this.maxCargoWeight > this._rigidbody.mass - this.startMass && this.maxCargo > this._cargo && this.fillPercentage < this.maxFillRatio) || value < this._cargo)
			{
				if (this.maxPrefabWeight == -1f)
				{
					this.maxPrefabWeight = this.maxCargoWeight;
				}
				if (this.startMass < 1f)
				{
					this.startMass = this._rigidbody.mass;
				}
				this._cargo = Mathf.Clamp(value, 0f, this.maxCargo * this.maxFillRatio);
				this.fillPercentage = Mathf.Clamp01(this.cargo / this.maxCargo);
				// Example: startMass 1000, cargo 5, cargoWeight 2, maxCargoWeight 10 and
				// maxPrefabWeight 10 give 1000 + 5*2/10*10 = 1010. When maxPrefabWeight keeps its
				// default (equal to maxCargoWeight), the added mass is simply cargo * cargoWeight.
				this._rigidbody.mass = this.startMass + this._cargo * this.cargoWeight / this.maxCargoWeight * this.maxPrefabWeight;
				// The point is blended between the empty and the full-cargo markers by fill and
				// then turned into local space, because centerOfMass is local to the body.
				this._rigidbody.centerOfMass = base.transform.InverseTransformPoint(Vector3.Lerp(this.CoM.position, this.CoMWithFullCargo.position, this.fillPercentage));
				this.WeightChange();
				// Friction falls from the unloaded value captured in SetUp toward minTireFriction
				// as fill goes from 0 to 1, and the result is held between minTireFriction and 2.
				this.controller.tireFriction = Mathf.Clamp(Mathf.Lerp(this.maxTireFriction, this.minTireFriction, this.fillPercentage), this.minTireFriction, 2f);
				if (this.cargoQuantityChanged != null)
				{
					this.cargoQuantityChanged.Run(this, this.GetCargoPercentage());
				}
				// The notice goes out only when a vehicle that is not the current one is emptied
				// while it has a product set.
				if (this._cargo == 0f && this != GameController.getInstance().currentVehicle && this.currentProductType != null)
				{
					MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.NO_PRODUCT_IN_NOT_CURRENT_VEHICLE, new object[]
					{
						this.vehicleObject.vehicleName,
						this.currentProductType.productName
					}, null);
				}
			}
			else if (MgEventSystem.instance != null && MgEvents<MgEventVehicleObject>.instance["CargoVehicleIsFull"] != null)
			{
				MgEvents<MgEventVehicleObject>.instance["CargoVehicleIsFull"].Run(this.vehicleObject);
			}
		}
	}

	public override void Start()
	{
		base.Start();
		// -1 marks maxPrefabWeight as unset; the fallback is maxCargoWeight.
		if (this.maxPrefabWeight == -1f)
		{
			this.maxPrefabWeight = this.maxCargoWeight;
		}
		// Any startMass below 1, including the default -1, is taken as unset and replaced by the
		// body's present mass.
		if (this.startMass < 1f)
		{
			this.startMass = this._rigidbody.mass;
		}
	}

	/// <summary>
	/// Succeeds only for a different product that is in availableProducts, and only while fill is
	/// at most 1%. Leftover cargo is emptied through the setter, where a decrease is always
	/// accepted, so mass and friction reset. Per-building records are dropped and the new per-unit
	/// weight is adopted. If any condition fails it returns false and changes nothing.
	/// </summary>
	public bool ChangeCurrentProduct(Product prod)
	{
		if (this.currentProductType != prod && this.availableProducts.Contains(prod) && (double)this.fillPercentage <= 0.01)
		{
			this.cargo -= this.cargo;
			this.productLocations.Clear();
			this.currentProductType = prod;
			this.cargoWeight = this.currentProductType.productWeightPerUnit;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Wakes the body so a sleeping rigidbody reacts at once to the new mass and centre of mass.
	/// </summary>
	protected virtual void WeightChange()
	{
		this._rigidbody.WakeUp();
	}

	protected override void SetUp()
	{
		base.SetUp();
		if (MgEventSystem.instance != null)
		{
			this.cargoQuantityChanged = MgEvents<MgEventVehicleFloat>.instance["ChangedCargoQuantity"];
		}
		this._rigidbody = base.GetComponent<Rigidbody>();
		if (this.maxPrefabWeight == -1f)
		{
			this.maxPrefabWeight = this.maxCargoWeight;
		}
		if (this.startMass < 1f)
		{
			this.startMass = this._rigidbody.mass;
		}
		// The record starts empty here; it gains entries only through the building-aware
		// ReceiveLoad or LoadVariables.
		this.productLocations = new Dictionary<int, float>();
		if (this.currentProductType != null)
		{
			this.cargoWeight = this.currentProductType.productWeightPerUnit;
		}
		if (this.anim == null)
		{
			this.anim = base.GetComponentInChildren<Animator>();
		}
		this.fillPercentage = Mathf.Clamp01(this.cargo / this.maxCargo);
		if (this.cargoMesh != null)
		{
			// The mesh level is scaled by maxFillRatio so a vehicle capped at half full shows a
			// full mesh at its cap: 0.5 / 0.5 = 1.
			this.cargoMesh.quantity = this.fillPercentage / this.maxFillRatio;
		}
		if (this.unloadingParticleSystem != null)
		{
			this.startParticleSize = this.unloadingParticleSystem.startSize;
		}
		// Read before any cargo is applied, so this is the unloaded friction that the setter lerps
		// away from.
		this.maxTireFriction = this.controller.tireFriction;
	}

	/// <summary>
	/// availableProducts needs at least one entry. If the switch to the first product is refused
	/// because cargo is above 1%, the load is still added to the current product. The return value
	/// is the actual change, so it is less than load when capacity clamps and 0 when the vehicle is
	/// full.
	/// </summary>
	public virtual float ReceiveLoad(float load)
	{
		if (this.currentProductType != this.availableProducts[0])
		{
			this.ChangeCurrentProduct(this.availableProducts[0]);
		}
		float oldCargo = this.cargo;
		this.cargo += load;
		return this.cargo - oldCargo;
	}

	/// <summary>
	/// Returns 0 when the product switch is refused. Otherwise the accepted amount is credited to
	/// the building. Example: cargo 8, maxCargo 10, load 5 gives cargo 10 and taken 2, so
	/// productLocations[building] grows by 2. A building of -1 means the load is not tracked.
	/// </summary>
	public float ReceiveLoad(float load, Product prod, int building = -1)
	{
		if (prod != this.currentProductType && !this.ChangeCurrentProduct(prod))
		{
			return 0f;
		}
		float taken = this.cargo;
		this.cargo += load;
		taken = this.cargo - taken;
		if (building != -1)
		{
			if (this.productLocations.ContainsKey(building))
			{
				this.productLocations[building] += taken;
			}
			else
			{
				this.productLocations.Add(building, taken);
			}
		}
		return taken;
	}

	public override void LoadVariables(Dictionary<string, string> variables)
	{
		if (this.maxPrefabWeight == -1f)
		{
			this.maxPrefabWeight = this.maxCargoWeight;
		}
		if (this.startMass < 1f)
		{
			this.startMass = this._rigidbody.mass;
		}
		if (variables.ContainsKey("cargo"))
		{
			// Cargo is restored through ReceiveLoad so the physics are recomputed, as the saved
			// "product" if there is one. A "products" entry must exist whenever "cargo" does.
			if (variables.ContainsKey("product"))
				this.ReceiveLoad(float.Parse(variables["cargo"]), Resources.Load<Product>("Products/" + variables["product"]));
			else
				this.ReceiveLoad(float.Parse(variables["cargo"]));
			string text = variables["products"];
			// Entries are split on ';' and each entry on a space into building id and amount.
			// Entries of one character or fewer are skipped.
			string[] array = text.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			// Replaces the record outright, so only the saved per-building amounts remain after
			// loading.
			this.productLocations = new Dictionary<int, float>();
			foreach (string text2 in array)
			{
				if (text2.Length > 1)
				{
					this.productLocations.Add(int.Parse(text2.Split(" ".ToCharArray())[0]), float.Parse(text2.Split(" ".ToCharArray())[1]));
				}
			}
		}
	}

	public override Dictionary<string, string> SaveVariables()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("cargo", this.cargo.ToString());
		if (this.currentProductType != null)
			dictionary.Add("product", this.currentProductType.name);
		StringBuilder stringBuilder = new StringBuilder();
		// Each building is written as "id amount;". For example, building 3 holding 2.5 gives "3
		// 2.5;", which is the format LoadVariables parses.
		foreach (int building in this.productLocations.Keys)
		{
			stringBuilder.Append(string.Concat(new object[]
			{
				building,
				" ",
				this.productLocations[building],
				";"
			}));
		}
		dictionary.Add("products", stringBuilder.ToString());
		return dictionary;
	}

	public virtual void StartUnloadingCargo()
	{
		if (this.cargoSource != null)
		{
			this.cargoSource.Play();
		}
	}

	public virtual void StopUnloadingCargo()
	{
		if (this.cargoSource != null)
		{
			this.cargoSource.Stop();
		}
	}

	/// <summary>
	/// This is the raw ratio without clamping, so it never goes above maxFillRatio through the
	/// setter. For example, 5 of 10 gives 0.5.
	/// </summary>
	public override float GetCargoPercentage()
	{
		return this.cargo / this.maxCargo;
	}

	[Header("Vehicle Cargo")]
	public List<Product> availableProducts;

	public Product currentProductType;

	public float maxCargo;

	public float maxCargoWeight;

	/// <summary>
	/// Building id mapped to the amount of the current cargo loaded from that building.
	/// </summary>
	public Dictionary<int, float> productLocations;

	[SerializeField]
	protected float _cargo;

	/// <summary>
	/// cargo / maxCargo clamped to 0..1; it drives centre of mass, friction and the switch rule in
	/// ChangeCurrentProduct.
	/// </summary>
	public float fillPercentage;

	protected float maxTireFriction;

	[Tooltip("Betoniarki napełnia sie tylko do ok 50-60%")]
	[Range(0f, 1f)]
	public float maxFillRatio = 1f;

	[Tooltip("Ile co klatke ma wysypywac z cargo")]
	public float unloadingSpeed = 1f;

	[Tooltip("Ile maksymalnie co klatke ma się wysypywac z cargo")]
	public float maxUnloadingSpeed = 1f;

	public bool unloading;

	[Range(0f, 1f)]
	public float minTireFriction = 0.65f;

	[Header("Cargo physics")]
	[Tooltip("Powoduje, ze pojazd osiada pod naporem cargo")]
	protected float cargoWeight;

	public Transform CoM;

	public Transform CoMWithFullCargo;

	/// <summary>
	/// Mass of the empty vehicle; -1 until first captured.
	/// </summary>
	public float startMass = -1f;

	public float maxPrefabWeight = -1f;

	[Header("Sound")]
	public AudioSource cargoSource;

	[Header("Other")]
	public MeshMixer cargoMesh;

	public float startParticleSize;

	public ParticleSystem unloadingParticleSystem;

	public Animator anim;

	protected float particlesStartEmmisionRate;

	private MgEventVehicleFloat cargoQuantityChanged;
}
