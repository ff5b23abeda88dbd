/*
 * Asset describing a mission: its construction phases, the vehicle types a profile must own to
 * take it, and the products and amounts to be delivered.
 */
using UnityEngine;
using System.Collections.Generic;

public class Mission : ScriptableObject {

    [HideInInspector]
    public ConstructionPhase[] phases;
    public string missionName = "";

    [EnumFlags]
    public Vehicle.VehicleType requiredVehicleTypes;

    public List<RequiredProducts> deliveryProducts;

    [System.Serializable]
    public struct RequiredProducts
    {
        [Tooltip("Tylko element wizualny. Nie zmienia dzialania skryptu")]
        public string id;
        public Product prod;
        public int amount;
    }
    /// <summary>
    /// Delegates to Profile.HasVehicles with the requiredVehicleTypes flags.
    /// </summary>
    public bool CanTeake(Profile p)
    {
        return p.HasVehicles(requiredVehicleTypes);
    }

    /// <summary>
    /// Linear search returning the first matching entry's amount, so later duplicates are never
    /// read; a product that isn't listed needs 0.
    /// </summary>
    public int GetProductRequiredAmount(Product prod)
    {
        for (int i = 0; i < deliveryProducts.Count; i++)
        {
            if (deliveryProducts[i].prod == prod)
            {
                return deliveryProducts[i].amount;
            }
        }

        return 0;
    }
}
