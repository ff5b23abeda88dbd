using System;
using System.Collections.Generic;
using System.Text;
using EVP;
using UnityEngine;

// Token: 0x02000907 RID: 2311
public class CargoVehicle : Vehicle, IResourceContainer
{
	// Token: 0x17000249 RID: 585
	// (get) Token: 0x060039D8 RID: 14808 RVA: 0x0020BE88 File Offset: 0x0020A088
	// (set) Token: 0x060039D9 RID: 14809 RVA: 0x0020BE90 File Offset: 0x0020A090
	public float cargo
	{
		get
		{
			return this._cargo;
		}
		set
		{
			// A change is accepted when there is room left in weight, amount and fill ratio, or
			// whenever the value decreases. Otherwise the value is dropped and CargoVehicleIsFull
			// fires. The room test uses the current state, so one large add is only limited by the
			// clamp.
			if ((this.maxCargoWeight > this._rigidbody.mass - this.startMass && this.maxCargo > this._cargo && this.fillPercentage < this.maxFillRatio) || value < this._cargo)
			{
				// Setup is repeated here because the setter can run before Start, for example from
				// LoadVariables.
				if (this.maxPrefabWeight == -1f)
				{
					this.maxPrefabWeight = this.maxCargoWeight;
				}
				if (this.startMass < 1f)
				{
					this.startMass = this._rigidbody.mass;
				}
				// For example, maxCargo 10 and maxFillRatio 0.6 allow at most 6.
				this._cargo = Mathf.Clamp(value, 0f, this.maxCargo * this.maxFillRatio);
				// Fill is measured against maxCargo, not the fill ratio, so it tops out at
				// maxFillRatio.
				this.fillPercentage = Mathf.Clamp01(this.cargo / this.maxCargo);
				// Example: startMass 1000, cargo 5, cargoWeight 2, maxCargoWeight 20,
				// maxPrefabWeight 20 gives 1000 + 5*2/20*20 = 1010.
				this._rigidbody.mass = this.startMass + this._cargo * this.cargoWeight / this.maxCargoWeight * this.maxPrefabWeight;
				// Centre of mass moves between the empty and full markers. It is converted to
				// local space because centerOfMass is local.
				this._rigidbody.centerOfMass = base.transform.InverseTransformPoint(Vector3.Lerp(this.CoM.position, this.CoMWithFullCargo.position, this.fillPercentage));
				this.WeightChange();
				// Grip falls from the friction captured in SetUp toward minTireFriction as the
				// vehicle fills, and is capped at 2.
				this.controller.tireFriction = Mathf.Clamp(Mathf.Lerp(this.maxTireFriction, this.minTireFriction, this.fillPercentage), this.minTireFriction, 2f);
				if (this.cargoQuantityChanged != null)
				{
					this.cargoQuantityChanged.Run(this, this.GetCargoPercentage());
				}
				// The empty notice is sent only for a vehicle the player is not driving.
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

	// Token: 0x060039DA RID: 14810 RVA: 0x0020C0F6 File Offset: 0x0020A2F6
	public override void Start()
	{
		base.Start();
		if (this.maxPrefabWeight == -1f)
		{
			this.maxPrefabWeight = this.maxCargoWeight;
		}
		if (this.startMass < 1f)
		{
			this.startMass = this._rigidbody.mass;
		}
	}

	// Token: 0x060039DB RID: 14811 RVA: 0x0020C130 File Offset: 0x0020A330
	public bool ChangeCurrentProduct(Product prod)
	{
		// A product switch needs the new type to be allowed and the vehicle to be at most 1% full.
		if (this.currentProductType != prod && this.availableProducts.Contains(prod) && (double)this.fillPercentage <= 0.01)
		{
			// This goes through the setter as a decrease, so mass, centre of mass and grip reset.
			// It also always passes the room test.
			this.cargo -= this.cargo;
			this.productLocations.Clear();
			this.currentProductType = prod;
			this.cargoWeight = this.currentProductType.productWeightPerUnit;
			return true;
		}
		return false;
	}

	// Token: 0x060039DC RID: 14812 RVA: 0x0020C199 File Offset: 0x0020A399
	protected virtual void WeightChange()
	{
		// Wakes the body so a sleeping rigidbody reacts to the new mass.
		this._rigidbody.WakeUp();
	}

	// Token: 0x060039DD RID: 14813 RVA: 0x0020C1A8 File Offset: 0x0020A3A8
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
			this.cargoMesh.quantity = this.fillPercentage / this.maxFillRatio;
		}
		if (this.unloadingParticleSystem != null)
		{
			this.startParticleSize = this.unloadingParticleSystem.startSize;
		}
		// Grip is read from the controller once here, and later cargo changes interpolate from it.
		this.maxTireFriction = this.controller.tireFriction;
	}

	// Token: 0x060039DE RID: 14814 RVA: 0x0020C2CC File Offset: 0x0020A4CC
	public virtual float ReceiveLoad(float load)
	{
		// An untyped load always goes in as the first listed product, so availableProducts must
		// not be empty.
		if (this.currentProductType != this.availableProducts[0])
		{
			this.ChangeCurrentProduct(this.availableProducts[0]);
		}
		float num = this.cargo;
		this.cargo += load;
		// Returns the amount actually taken, which is less than load when clamped and 0 when full.
		return this.cargo - num;
	}

	// Token: 0x060039DF RID: 14815 RVA: 0x0020C318 File Offset: 0x0020A518
	public float ReceiveLoad(float load, Product prod, int building = -1)
	{
		// Returns 0 when the vehicle cannot switch to prod.
		if (prod != this.currentProductType && !this.ChangeCurrentProduct(prod))
		{
			return 0f;
		}
		float num = this.cargo;
		this.cargo += load;
		num = this.cargo - num;
		// Accepted cargo is tallied per building id. A value of -1 means the load is not tracked.
		if (building != -1)
		{
			if (this.productLocations.ContainsKey(building))
			{
				this.productLocations[building] += num;
			}
			else
			{
				this.productLocations.Add(building, num);
			}
		}
		return num;
	}

	// Token: 0x060039E0 RID: 14816 RVA: 0x0020C394 File Offset: 0x0020A594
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
			// Cargo is restored through ReceiveLoad so the physics are recomputed. A "products"
			// entry must exist whenever "cargo" does.
			this.ReceiveLoad(float.Parse(variables["cargo"]));
			string text = variables["products"];
			string[] array = text.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			this.productLocations = new Dictionary<int, float>();
			foreach (string text2 in array)
			{
				if (text2.Length > 1)
				{
					// Entries have the form "id amount;", for example "3 2.5;7 1;". A repeated id
					// throws on Add.
					this.productLocations.Add(int.Parse(text2.Split(" ".ToCharArray())[0]), float.Parse(text2.Split(" ".ToCharArray())[1]));
				}
			}
		}
	}

	// Token: 0x060039E1 RID: 14817 RVA: 0x0020C49C File Offset: 0x0020A69C
	public override Dictionary<string, string> SaveVariables()
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add("cargo", this.cargo.ToString());
		StringBuilder stringBuilder = new StringBuilder();
		foreach (int num in this.productLocations.Keys)
		{
			// Writes the "id amount;" format that LoadVariables reads back.
			stringBuilder.Append(string.Concat(new object[]
			{
				num,
				" ",
				this.productLocations[num],
				";"
			}));
		}
		dictionary.Add("products", stringBuilder.ToString());
		return dictionary;
	}

	// Token: 0x060039E2 RID: 14818 RVA: 0x0020C58F File Offset: 0x0020A78F
	public virtual void StartUnloadingCargo()
	{
		if (this.cargoSource != null)
		{
			this.cargoSource.Play();
		}
	}

	// Token: 0x060039E3 RID: 14819 RVA: 0x0020C5A8 File Offset: 0x0020A7A8
	public virtual void StopUnloadingCargo()
	{
		if (this.cargoSource != null)
		{
			this.cargoSource.Stop();
		}
	}

	// Token: 0x060039E4 RID: 14820 RVA: 0x0020C5C1 File Offset: 0x0020A7C1
	public override float GetCargoPercentage()
	{
		// Tops out at maxFillRatio, not 1.
		return this.cargo / this.maxCargo;
	}

	// Token: 0x0400341D RID: 13341
	[Header("Vehicle Cargo")]
	public List<Product> availableProducts;

	// Token: 0x0400341E RID: 13342
	public Product currentProductType;

	// Token: 0x0400341F RID: 13343
	public float maxCargo;

	// Token: 0x04003420 RID: 13344
	public float maxCargoWeight;

	// Token: 0x04003421 RID: 13345
	public Dictionary<int, float> productLocations;

	// Token: 0x04003422 RID: 13346
	[SerializeField]
	protected float _cargo;

	// Token: 0x04003423 RID: 13347
	public float fillPercentage;

	// Token: 0x04003424 RID: 13348
	protected float maxTireFriction;

	// Token: 0x04003425 RID: 13349
	[Tooltip("Betoniarki napełnia sie tylko do ok 50-60%")]
	[Range(0f, 1f)]
	public float maxFillRatio = 1f;

	// Token: 0x04003426 RID: 13350
	[Tooltip("Ile co klatke ma wysypywac z cargo")]
	public float unloadingSpeed = 1f;

	// Token: 0x04003427 RID: 13351
	[Tooltip("Ile maksymalnie co klatke ma się wysypywac z cargo")]
	public float maxUnloadingSpeed = 1f;

	// Token: 0x04003428 RID: 13352
	public bool unloading;

	// Token: 0x04003429 RID: 13353
	[Range(0f, 1f)]
	public float minTireFriction = 0.65f;

	// Token: 0x0400342A RID: 13354
	[Header("Cargo physics")]
	[Tooltip("Powoduje, ze pojazd osiada pod naporem cargo")]
	protected float cargoWeight;

	// Token: 0x0400342B RID: 13355
	public Transform CoM;

	// Token: 0x0400342C RID: 13356
	public Transform CoMWithFullCargo;

	// Token: 0x0400342D RID: 13357
	public float startMass = -1f;

	// Token: 0x0400342E RID: 13358
	public float maxPrefabWeight = -1f;

	// Token: 0x0400342F RID: 13359
	[Header("Sound")]
	public AudioSource cargoSource;

	// Token: 0x04003430 RID: 13360
	[Header("Other")]
	public MeshMixer cargoMesh;

	// Token: 0x04003431 RID: 13361
	public float startParticleSize;

	// Token: 0x04003432 RID: 13362
	public ParticleSystem unloadingParticleSystem;

	// Token: 0x04003433 RID: 13363
	public Animator anim;

	// Token: 0x04003434 RID: 13364
	protected float particlesStartEmmisionRate;

	// Token: 0x04003435 RID: 13365
	private MgEventVehicleFloat cargoQuantityChanged;
}
