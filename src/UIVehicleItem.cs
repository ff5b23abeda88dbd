/*
 * Shop list row whose Refresh copies the vehicle's name and count from dataObject into its two
 * Text fields. dataObject must be set before Refresh is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIVehicleItem : MonoBehaviour {

    public VehicleObjectData dataObject;
    public Text vehicleName;
    public Text VehicleCount;

    public void Refresh()
    {
        vehicleName.text = dataObject.objectData.name;
        VehicleCount.text = dataObject.count.ToString();
        
    }

}
