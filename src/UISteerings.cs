/*
 * Shows the steering control container whose id matches the category sent by the
 * "VehicleUiCategory" event and hides all the others. Start passes the current vehicle to
 * GameController.ChangeVehicle once.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISteerings : MonoBehaviour 
{
    [System.Serializable]
    public class UIVehicleSteeringsDict
    {
        public string id;
        public GameObject container;
    }

    public List<UIVehicleSteeringsDict> steerings = new List<UIVehicleSteeringsDict>();

    private MgEventString vehicleUiCategoryInstance;
    private void OnEnable()
    {
        vehicleUiCategoryInstance = MgEvents<MgEventString>.instance["VehicleUiCategory"];
        vehicleUiCategoryInstance += ChangeSteering;
    }

    private void OnDisable()
    {
        // The null check covers the case where the event lookup in OnEnable returned nothing.
        if(vehicleUiCategoryInstance != null)
            vehicleUiCategoryInstance -= ChangeSteering;
    }

    void Start ()
    {
        GameController.getInstance().ChangeVehicle(GameController.getInstance().currentVehicle);
    }

    void ChangeSteering(string category)
    {
        foreach (UIVehicleSteeringsDict container in steerings)
        {
            // Every entry with a matching id is shown. If no id matches, all containers are
            // hidden.
            if (container.id == category) 
                container.container.SetActive(true);
            else
                container.container.SetActive(false);
        }
    }
}
