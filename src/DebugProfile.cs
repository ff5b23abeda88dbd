/*
 * Sets up a temporary test profile for play sessions. When activate is set, Awake loads or creates
 * the profile named tmpProfile and registers it with the GameController. When newProfile and
 * activate are both set, Start also spawns two vehicle prefabs and registers them with the
 * GameController.
 */
using UnityEngine;

public class DebugProfile : MonoBehaviour
{
    /// <summary>
    /// Serves both as the profile's user name and as the key it is loaded and saved under.
    /// </summary>
    private const string name = "tmpProfile";
    public Profile prof;
    public bool activate;
    public GameObject prefab;
    public GameObject prefab2;
    public bool newProfile = true;

        void Start()
    {
        if (newProfile)
        {
            if (activate)
            {
                var v = Instantiate(prefab, Vector3.zero, Quaternion.identity);
                var veh = v.GetComponent<Vehicle>();
                GameController.getInstance().AddNewVehicle(veh);

                // The second vehicle spawns 10 units along this object's forward direction and 1
                // unit up, so the two vehicles do not overlap.
                v = Instantiate(prefab2, Vector3.zero + transform.forward * 10 + Vector3.up, Quaternion.identity);
                veh = v.GetComponent<Vehicle>();
                GameController.getInstance().AddNewVehicle(veh);
            }

        }
    }

    // Use this for initialization
    void Awake()
    {
        if (activate && enabled)
            LoadTempProfile();
    }

    /// <summary>
    /// A new profile is created and made current right away. Otherwise the profile is loaded by
    /// name, then searched for in the profile list, and created only as a last resort. In that path
    /// it is made current only when loading fails. A profile without vehicles gets the scene's
    /// vehicles and is then saved.
    /// </summary>
    void LoadTempProfile()
    {
        if (newProfile)
        {
            prof = CreateTempProfile();
            GameController.getInstance().currentProfile = prof;
            AssignVehicles();
        }
        else
        {
            prof = Profiles.GetInstance().LoadProfile(name);
            if (prof == null)
            {
                prof = Profiles.GetInstance().GetProfilesList().Find(n => n.userName == name);
                if (prof == null)
                    prof = CreateTempProfile();
                GameController.getInstance().currentProfile = prof;
            }
        }

        if (prof.vehicles.Count == 0)
        {
            AssignVehicles();
            Profiles.GetInstance().SaveProfile(prof);
        }
    }

    public Profile CreateTempProfile()
    {
        return new Profile()
        {
            userName = name,
            profileData =
            {
                coins = GameController.getInstance().environmentConfiguration.startCoinsValue
            }
        };
    }


    /// <summary>
    /// Replaces the vehicle list with an empty one, then registers every Vehicle in the scene with
    /// the GameController.
    /// </summary>
    private void AssignVehicles()
    {
        prof.vehicles = new System.Collections.Generic.List<VehicleData>();

        var vehs = FindObjectsOfType<Vehicle>();
        foreach (var veh in vehs)
        {
            GameController.getInstance().AddNewVehicle(veh);
        }
    }

    private void DeactivateVehicles()
    {
        var vehs = FindObjectsOfType<Vehicle>();
        foreach (var veh in vehs)
        {
            Destroy(veh);
        }
    }
}
