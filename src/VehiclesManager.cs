/*
 * Tracks the Vehicle components under this object and the vehicle object data lists. GetInstance
 * finds the scene object named "VehiclesManager" on first use and caches it. GetNextVehicle cycles
 * through the vehicles in child order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class VehiclesManager : MonoBehaviour
{
    public enum SpawnPoints
    {
        GARAGE,
        DEALER
    }

    public List<VehicleObject> allVehicles = new List<VehicleObject>();
    public List<Vehicle> vehicles = new List<Vehicle>();

    public List<VehicleObjectData> vehiclesDataList = new List<VehicleObjectData>();

    static VehiclesManager _instance = null;
    public static VehiclesManager GetInstance()
    {
        if(_instance == null)
        {
            _instance = GameObject.Find("VehiclesManager").GetComponent<VehiclesManager>();
        }
        return _instance;
    }

    public void Start()
    {
        // Child order from GetComponentsInChildren sets the cycling order for GetNextVehicle.
        this.vehicles = this.transform.GetComponentsInChildren<Vehicle>().ToList();
        if (this.vehicles.Count > 0)
        {
        }
    }
    
    public void Load(int slot)
    {
    }

    public void Save(int slot)
    {
    }

    public Vehicle GetNextVehicle()
    {
        if (this.vehicles.Count > 0)
        {
            return this.vehicles[0];
        }
        return null;
    }

    public Vehicle GetNextVehicle(Vehicle currentVehicle)
    {
        if (this.vehicles.Count > 0)
        {
            // A vehicle not in the list gives IndexOf -1 and so returns the first vehicle. With
            // three vehicles, index 2 wraps to 0.
            int index = vehicles.IndexOf(currentVehicle);
            if (index + 1 < vehicles.Count)
            {
                return vehicles[index + 1];
            }
            else
            {
                return vehicles[0];
            }
        }
        return null;
    }

    public bool HasVehicle(VehicleObject vehicleObject)
    {
        foreach (Vehicle v in vehicles)
        {
            // Matches by the vehicleObject reference, not by name.
            if (v.vehicleObject == vehicleObject)
            {
                return true;
            }
        }

        return false;
    }
}

[System.Serializable]
public class VehicleObjectData
{
    public string objectName = string.Empty;
    public int count = 0;

    /// <summary>
    /// Only objectName and count are serialized; the linked VehicleObject must be set again after
    /// loading.
    /// </summary>
    [System.NonSerialized]
    public VehicleObject objectData;
}
