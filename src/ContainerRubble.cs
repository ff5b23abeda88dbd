/*
 * Holds a vehicle's bulk cargo of one product at a time and keeps its fill level, cargo mesh and
 * per-building amounts in step. Loads arrive through the two ReceiveLoad overloads. The
 * product-aware overload may switch product only while the container is nearly empty, records how
 * much came from each building, and reruns SetUp while keeping the building map across the call.
 * SetUp recomputes fillPercentage from cargo and maxCargo and drives the cargo mesh from it.
 * SaveVariables and LoadVariables round-trip the cargo, the product name and the building map as
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class ContainerRubble : MonoBehaviour, IResourceContainer
{
    [Header("Vehicle Cargo")]
    public List<Product> availableProducts;
    [Range(0, 1)]
    [Tooltip("Betoniarki napełnia sie tylko do ok 50-60%")]
    public float maxFillRatio = 1;
    public Product currentProductType;
    public float maxCargo;
    public float maxCargoWeight;
    /// <summary>
    /// Maps a building id to the amount received from it. The three-argument ReceiveLoad fills it,
    /// and it is saved as the "products" entry.
    /// </summary>
    public Dictionary<int, float> productLocations;
    [SerializeField]
    public float cargo;
    public float fillPercentage;
    protected float maxTireFriction;
    protected bool unloading;


    [Tooltip("Ile co klatke ma wysypywac z cargo")]
    public float unloadingSpeed = 1;

    [Tooltip("Ile maksymalnie co klatke ma się wysypywac z cargo")]
    public float maxUnloadingSpeed = 1;

    [Range(0,1)]
    public float minTireFriction = 0.65f;

    [Header("Cargo physics")]
    [Tooltip("Powoduje, ze pojazd osiada pod naporem cargo")]
    protected float cargoWeight;
    public float startMass;

    [Header("Sound")]
    public AudioSource cargoSource;

    [Header("Other")]
    public MeshMixer cargoMesh;
    public float startParticleSize;
    public ParticleSystem unloadingParticleSystem;
    public Animator anim;
    protected float particlesStartEmmisionRate;

    private MgEventVehicleFloat cargoQuantityChanged;

    public bool ChangeCurrentProduct(Product prod)
    {
        // A switch is refused when the product is already current, is not in availableProducts, or
        // the fill is above 1%. An accepted switch empties the cargo and the building map, so the
        // old product is discarded.
        if (currentProductType != prod && availableProducts.Contains(prod) && fillPercentage <= 0.01)
        {
            cargo -= cargo;
            productLocations.Clear();
            currentProductType = prod;
            cargoWeight = currentProductType.productWeightPerUnit;
            return true;
        }
        else return false;
    }

    // Use this for initialization
    void Start()
    {
        var rigidbody = GetComponent<Rigidbody>();
        if (rigidbody != null)
        {
            // Caps the speed at which the physics engine pushes overlapping colliders apart at 1
            // unit per second.
            rigidbody.maxDepenetrationVelocity = 1;
        }
    }

    public void OnEnable()
    {
        SetUp();
    }

    public void SetUp()
    {
        if (MgEventSystem.instance != null)
        {
            cargoQuantityChanged = MgEvents<MgEventVehicleFloat>.instance["ChangedCargoQuantity"];
        }

        // Every SetUp call starts with a new empty per-building map; the three-argument
        // ReceiveLoad puts its own map back after the call.
        productLocations = new Dictionary<int, float>();

        if (currentProductType != null)
        {
            cargoWeight = currentProductType.productWeightPerUnit;
        }

        anim = GetComponentInChildren<Animator>();

        // For example, cargo 5 of maxCargo 10 gives 0.5. Once the clamp reaches 1, the mesh is
        // left as it is.
        fillPercentage = Mathf.Clamp01(cargo / maxCargo);
        if (cargoMesh != null && fillPercentage < 1)
        {
            cargoMesh.quantity = fillPercentage / maxFillRatio;
        }
        if (unloadingParticleSystem != null)
        {
            startParticleSize = unloadingParticleSystem.startSize;
        }
    }

    public float ReceiveLoad(float load)
    {
        // This overload always loads the first available product, so availableProducts needs at
        // least one entry. If the switch is refused because cargo remains, the load still goes in
        // under the current product.
        if (currentProductType != availableProducts[0])
        {
            ChangeCurrentProduct(availableProducts[0]);
        }
        float oldCargo = cargo;
        // Cargo is not capped at maxCargo; only fillPercentage is clamped. This overload does not
        // touch the building map.
        cargo += load;
        fillPercentage = Mathf.Clamp01(cargo / maxCargo);
        if (cargoMesh != null && fillPercentage < 1)
        {
            cargoMesh.quantity = fillPercentage / maxFillRatio;
        }
        return cargo - oldCargo;
    }

    public float ReceiveLoad(float load, Product prod, int building = -1)
    {
        // If the product differs and cannot be switched to, the whole load is rejected with 0.
        if (prod != currentProductType)
            if (!ChangeCurrentProduct(prod))
            {
                return 0;
            }


        float oldCargo = cargo;

        cargo += load;

        // The amount actually added is the difference in cargo. That amount is credited to the
        // building and returned.
        load = cargo - oldCargo;

        // A building id of -1 means no source building. A negative load lowers that building's
        // entry in the same way.
        if (building != -1)
        {
            if (productLocations.ContainsKey(building))
            {
                productLocations[building] += load;
            }
            else
            {
                productLocations.Add(building, load);
            }
        }

        // SetUp replaces productLocations with an empty map, so the current map is held aside and
        // restored to keep the per-building amounts.
        var locations = productLocations;
        SetUp();
        productLocations = locations;
        return load;
    }

    /// <summary>
    /// Expects "products" whenever "cargo" is present, in the SaveVariables format. Entries of one
    /// character or fewer are skipped. A saved "product" (its asset name) takes the cargo; without
    /// it the cargo goes in as the first available product.
    /// </summary>
    public void LoadVariables(Dictionary<string, string> variables)
    {
        if(!variables.ContainsKey("cargo")){
            return;
        }
        if (variables.ContainsKey("product"))
            this.ReceiveLoad(float.Parse(variables["cargo"]), Resources.Load<Product>("Products/" + variables["product"]));
        else
            this.ReceiveLoad(float.Parse(variables["cargo"]));
        string products = variables["products"];

        // Each entry is "id amount", as written by SaveVariables. RemoveEmptyEntries drops the
        // empty piece after the trailing semicolon.
        string[] buildingLoadTable = products.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

        // The map is rebuilt only from the saved entries, replacing the current one.
        this.productLocations = new Dictionary<int, float>();

        foreach (string build in buildingLoadTable)
        {
            if (build.Length > 1)
            {
                // A duplicate building id makes Add throw. Both values are parsed with the current
                // culture, matching the ToString calls in SaveVariables.
                this.productLocations.Add(int.Parse(build.Split(" ".ToCharArray(), StringSplitOptions.None)[0]), float.Parse(build.Split(" ".ToCharArray(), StringSplitOptions.None)[1]));
            }
        }
    }

    public Dictionary<string, string> SaveVariables()
    {
        var variables = new Dictionary<string, string>();
        variables.Add("cargo", cargo.ToString());
        if (currentProductType != null)
            variables.Add("product", currentProductType.name);
        var cargoList = new StringBuilder();
        foreach (var key in productLocations.Keys)
        {
            // For example, buildings 3 and 7 holding 12.5 and 4 give "3 12.5;7 4;".
            cargoList.Append(key + " " + productLocations[key] + ";");
        }
        variables.Add("products", cargoList.ToString());
        return variables;
    }

    public void StartUnloadingCargo()
    {
        if (cargoSource != null)
            cargoSource.Play();
    }

    public void StopUnloadingCargo()
    {
        if (cargoSource != null)
            cargoSource.Stop();
    }

    public float GetCargoPercentage()
    {
        // Unlike fillPercentage, this ratio is not clamped, so it exceeds 1 when cargo is over
        // maxCargo.
        return cargo / maxCargo;
    }
}
