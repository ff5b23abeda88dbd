/*
 * Drives one vehicle's spawn toggle for a static crane. Update shows the button only while that
 * vehicle is the selected one, and flips the on/off icons from the crane's unpacked state.
 * Pressing the button hands vehObj and this component to the delivery-crane panel and opens it.
 * The panel later calls SpawnVehicle with the chosen area, or with null for the warehouse entry.
 * The crane is looked up through GameController and cached in crane once found.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnStaticVehicle : MonoBehaviour
{
    public VehicleObject vehObj;
    Button toggle;
    public Image isOn;
    public Image isOff;
    public UIDeliveryCrane delCrane;
    StaticCrane crane;
    
    void Awake()
    {        
        // The true argument also searches inactive children, so a button hidden in the prefab is
        // still found. It starts hidden until Update decides.
        toggle = GetComponentInChildren<Button>(true);
        toggle.onClick.RemoveAllListeners();
        toggle.onClick.AddListener(SpawnButtonAction);
        toggle.gameObject.SetActive(false);
    }

    void EnableButton(bool status)
    {
        toggle.gameObject.SetActive(status);
    }

    void Update()
    {
        if (Crane != null)
        {
            // Runs every frame: isOn shows while the crane is packed (isUnpacked false), and isOff
            // shows while it is unpacked.
            SetActive(!Crane.isUnpacked);
        }

        if (GameController.getInstance().currentVehicle.vehicleObject == vehObj)
        {
            EnableButton(true);
        } else
        {
            EnableButton(false);
        }
    }

    void SpawnButtonAction()
    {
        delCrane.vehicleObject = vehObj;
        delCrane.spawnVehButton = this;
        delCrane.Build();
        delCrane.gameObject.SetActive(true);
    }

    public void SpawnVehicle(OnMapArea area)
    {
        // A null or destroyed area converts to false here. The warehouse choice passes a null
        // plot, so it takes the despawn branch instead.
        if (area)
        {
            area.SpawnStaticVehicle(vehObj, true);
            GameController.getInstance().SelectConstruction(area);
        }
        else if (Crane != null && Crane.currentArea)
        {
            GetVehicle().currentArea.DespawnStaticVehicle();
        }
    }

    private StaticCrane Crane
    {
        get
        {
            if (crane == null)
            {
                crane = GetVehicle();
            }

            return crane;
        }
    }

    private StaticCrane GetVehicle()
    {
        if (crane != null)
            return crane;

        // Tries the selected vehicle first. If that is not a StaticCrane for vehObj, it scans
        // vehiclesList and overwrites crane on each match, so the last matching entry is kept.
        crane = GameController.getInstance().currentVehicle as StaticCrane;
        if (crane == null || crane.vehicleObject != vehObj)
        {
            for (int i = 0; i < GameController.getInstance().vehiclesList.Count; i++)
            {
                if (GameController.getInstance().vehiclesList[i].vehicleObject == vehObj)
                {
                    crane = (GameController.getInstance().vehiclesList[i] as StaticCrane);
                }
            }
        }

        return crane;
    }

    public void SetActive(bool newState)
    {
        isOn.enabled = newState;
        isOff.enabled = !newState;
    }
}
