/*
 * Pickup vehicle that names its UI category on start and repacks its cargo container after every
 * MoveToPosition, ignoring any exception thrown by packing.
 */
using UnityEngine;

public class Pickup : ConnectingVehicle
{
    public CargoContainer cargoContainer;

    override protected void StartVehicle()
    {
        MgEvents<MgEventString>.instance["VehicleUiCategory"].Run("Pickup");
    }

    public override void MoveToPosition(Vector3 pos, Quaternion rotation)
    {
        base.MoveToPosition(pos, rotation);
        try
        {
            cargoContainer.PackCargo(true);
        }
        catch (System.Exception e) { }
    }
}
