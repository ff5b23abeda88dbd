/*
 * Shows one vehicle type a project needs and whether the current profile owns one of that type at
 * the required level or higher. An owned vehicle gets possessColor and hides the store icon; a
 * missing one shows it. OpenDealer acts only when the vehicle is not owned: it switches to the
 * given panel and calls EventsManager.DealerSelectVehicle with the type and level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRequiredTechnology : MonoBehaviour {
    
    [Header("Data")]
    public VehicleType vehicleType;
    public int vehicleLevel;

    [Header("Fields")]
    public Text vehicleCategoryName;
    public GameObject[] dots;
    public Image icon;

    public GameObject storeIcon;

    public bool possess = false;

    public Color possessColor = new Color( 255f / 255f, 205f / 255f, 6f / 255f ,255f / 255f);
    public Color notPossessColor = new Color( 255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);

    public void Build()
    {
        // possess is reset so a rebuild never carries over an earlier result.
        possess = false;
        foreach(GameObject dot in dots)
        {
            dot.SetActive(false);  
        }
        // Levels above 1 put a prefix string before the category name.
        vehicleCategoryName.text = ((vehicleLevel > 1 ? "大" : string.Empty) + vehicleType.categoryName);
        icon.sprite = SpritesAtlas.GetInstance().GetSprite(vehicleType.iconAtlasName, vehicleType.iconName);

        foreach(VehicleData vehicle in GameController.getInstance().currentProfile.vehicles)
        {
            // Example: a required level of 2 matches owned vehicles of the same type at level 2 or
            // 3, but not level 1.
            if(vehicle.vehicleObject.vehicleType == vehicleType && (int)vehicle.vehicleObject.vehicleLevel >= vehicleLevel)
            {
                possess = true;
                break;
            }
        }
        if(possess) //player already have that vehicle
        {
            icon.color = possessColor;
            storeIcon.SetActive(false);
        }
        else //player doesn't have that vehicle
        {
            icon.color = notPossessColor;
            storeIcon.SetActive(true);
        }
    }

    public void OpenDealer(string panelId)
    {
        if(!possess)
        {
            ScreenManager.GetInstance().CloseAndOpenPanelWithId(panelId);
            EventsManager.GetInstance().DealerSelectVehicle(vehicleType, vehicleLevel);
        }
    }
}
