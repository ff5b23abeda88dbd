/*
 * Dealer panel that lists vehiclesList.dealerVehicles as UIDealerItem rows, rebuilt from scratch
 * by Build. While enabled it listens to EventsManager.OnDealerSelectVehicle and scrolls to the
 * matching vehicle. Validate reports whether the main base has a vehicle spawn point.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDealer : UIPanel, IValidator
{
    [Header("Data")]
    public VehiclesList vehiclesList;
    public RectTransform vehicleItem;

    [Header("Fields")]
    public RectTransform vehiclesListContainer;
    public ScrollRect scroll;
    
    public override void Build()
    {
        int childCount = vehiclesListContainer.childCount;
        for (int i = childCount - 1; i >= 0; i--)
        {
            Destroy(vehiclesListContainer.GetChild(i).gameObject);
        }

        foreach(VehicleObject vehicle in vehiclesList.dealerVehicles)
        {
            RectTransform item = Instantiate(vehicleItem);
            item.SetParent(vehiclesListContainer);
            item.GetComponent<RectTransform>().localScale = Vector3.one;
            item.GetComponent<RectTransform>().localPosition = Vector3.zero;
            UIDealerItem script = item.GetComponent<UIDealerItem>();
            script.vehicleObject = vehicle;
            script.Build();
        }
    }

    public bool Validate()
    {
        if(GameController.getInstance().mainBase.GetVehicleSpawnPoint() != null)
            return true;

        return false;
    }
    
    private void OnEnable()
    {
        EventsManager.OnDealerSelectVehicle += SelectVehicle;
    }

    private void OnDisable()
    {
        EventsManager.OnDealerSelectVehicle -= SelectVehicle;
    }

    void SelectVehicle(VehicleType type, int level)
    {
        int index = 0;
        for(int i = 0; i < vehiclesList.dealerVehicles.Count; i++)
        {
            VehicleObject vehicle = vehiclesList.dealerVehicles[i];
            if(vehicle.vehicleType == type && (int)vehicle.vehicleLevel == (int)level)
            {
                // The index is counted from the end of the list because a vertical normalized
                // position of 1 is the top of the scroll. With no match, index stays 0, which is
                // the bottom.
                index = (vehiclesList.dealerVehicles.Count - i) - 1;
                break;
            }
        }
        
        // Example: 6 vehicles with a match at i = 1 give index 4, and 4 / (6 - 2) = 1, the top.
        // Results are clamped to 0..1.
        scroll.verticalNormalizedPosition = Mathf.Clamp01(((float)index / ((float)(vehiclesList.dealerVehicles.Count -2))));
    }
}
