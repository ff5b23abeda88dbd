/*
 * Asset holding two vehicle lists. UIDealer lists and searches only dealerVehicles.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehiclesList : ScriptableObject
{
    public List<VehicleObject> allVehicles = new List<VehicleObject>();
    public List<VehicleObject> dealerVehicles = new List<VehicleObject>();
}
