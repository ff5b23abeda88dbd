/*
 * Shows one vehicle in the dealer list and runs its purchase. Build fills the icon, texts and spec
 * rows from vehicleObject, then either marks the vehicle owned or wires the buy button. BuyVehicle
 * passes the vehicle to the payment system with this GameObject and the profile's coins.
 * PurchaseSuccessful spawns the vehicle, registers it with GameController and raises the
 * "DelaerVehicleBought" event. Each enabled item listens for that event through OnEnable, so all
 * entries rebuild their owned state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDealerItem : MonoBehaviour
{
    [Header("Data")]
    public VehicleObject vehicleObject;
    public UIDealer uiDelaer;
    public RectTransform specsItem;

    [Header("Fields")]
    public Image vehicleIcon;
    public Text vehicleName;
    public Text vehicleShortDescription;
    public Text vehicleDescription;
    public RectTransform specsContainer;
    public Button buyButton;
    public Text price;
    public GameObject possess;

    private MgEventVoid delaerVehicleBoughtInstance;
    public ModalWindowUI modalWindow;
    ModalWindowUI.ButtonData buttonData;

    void Awake()
    {
        // Takes the first UIDealer in the scene and the ModalWindowUI beneath it. buttonData is
        // cached only when that window has at least one button.
        var dealer = FindObjectOfType(typeof(UIDealer)) as UIDealer;
        modalWindow = dealer.transform.GetComponentInChildren<ModalWindowUI>();
        if (modalWindow != null && modalWindow.buttons.Count > 0)
        {
            buttonData = modalWindow.buttons[0];
        }
    }

    void OnEnable()
    {
        // The handler is subscribed on enable and removed on disable, so hidden items are not
        // rebuilt when another vehicle is bought.
        delaerVehicleBoughtInstance = MgEvents<MgEventVoid>.instance["DelaerVehicleBought"];
        delaerVehicleBoughtInstance += VehicleBought;
    }

    void OnDisable()
    {
        if (delaerVehicleBoughtInstance)
        {
            delaerVehicleBoughtInstance -= VehicleBought;
        }
    }

    void VehicleBought()
    {
        Build();
    }

    public void Build()
    {
        vehicleIcon.sprite = SpritesAtlas.GetInstance().GetSprite(vehicleObject.iconAtlasName, vehicleObject.iconName);
        vehicleName.text = vehicleObject.vehicleName;
        vehicleShortDescription.text = vehicleObject.vehicleShortDescription;
        vehicleDescription.text = vehicleObject.vehicleDescription;

        var childrenCount = specsContainer.childCount;
        // childCount is read once and children are destroyed from the last index down. Destroy
        // takes effect at frame end, so the spec rows created below fall outside this range.
        for (int i = childrenCount - 1; i >= 0; i--)
        {
            Destroy(specsContainer.GetChild(i).gameObject);
        }

        foreach (var specsData in vehicleObject.specs)
        {
            var newSpecsItem = Instantiate(specsItem);
            newSpecsItem.SetParent(specsContainer);
            // Scale and position are reset after SetParent so the row sits at the container's
            // origin at unit scale.
            newSpecsItem.GetComponent<RectTransform>().localScale = Vector3.one;
            newSpecsItem.GetComponent<RectTransform>().localPosition = Vector3.zero;
            var specsItemScript = newSpecsItem.GetComponent<UISpecsItem>();
            specsItemScript.specs = specsData;
            specsItemScript.Build();
        }

        // Owned vehicles show the possess marker and hide the price and buy button. Otherwise the
        // listener is cleared before one is added, so repeated Build calls leave exactly one
        // BuyVehicle handler.
        if (GameController.getInstance().HasVehicle(vehicleObject))
        {
            possess.SetActive(true);
            price.gameObject.SetActive(false);
            buyButton.gameObject.SetActive(false);
        } else
        {
            possess.SetActive(false);
            price.text = vehicleObject.coinPriceText;
            buyButton.GetComponent<Button>().onClick.RemoveAllListeners();
            buyButton.GetComponent<Button>().onClick.AddListener(() => { this.BuyVehicle(); });
        }
    }

    bool CanBuyVehicle(VehicleObject selectedVehicleObject)
    {
        // Both limits are inclusive. With 500 coins, a price of 500, 10 exp and a requiredExp of
        // 12, the coin test passes but the exp test fails, so the result is false.
        return (GameController.getInstance().currentProfile.profileData.coins >= selectedVehicleObject.coinPrice
            && GameController.getInstance().currentProfile.GetExp() >= selectedVehicleObject.requiredExp);
    }

    public void BuyVehicle()
    {
        // We need to reset all the vehicles on parking spots, because they can be already deactivated,
        // while user can buy other vehicle - and then our current vehicle would be deactivated as well
        if (GameController.getInstance().mainBase != null)
            GameController.getInstance().mainBase.ResetVehiclesOnParkingSpots();

        // The purchase starts only for a vehicle not yet owned and only while the buy button
        // accepts clicks. Coins are passed by ref so the payment system can change the profile's
        // value in place.
        if (!GameController.getInstance().HasVehicle(vehicleObject) && buyButton.GetComponent<Button>().IsInteractable())
        {
            MGPaymentSystem.GetInstance().BuyItem(vehicleObject, gameObject, ref GameController.getInstance().currentProfile.profileData.coins);
        }
    }

    private void PurchaseSuccessful()
    {
        VehicleData vehicle = new VehicleData();
        vehicle.vehicleObject = vehicleObject;
        GameObject vehicleObj = null;
        Transform startTransform = null;
        bool startedOnRoad = false;

        // The start point is chosen in this order: the main base's spawn point, then the road node
        // closest to the base, then the closest node of the first vehicle in vehiclesList that has
        // one. Starts on a road node set startedOnRoad, so the vehicle is snapped to the road
        // after it is placed.
        if (GameController.getInstance().mainBase != null)
        {
            startTransform = GameController.getInstance().mainBase.GetVehicleSpawnPoint();
            if (startTransform == null)
            {
                MGNode closestNode = null;
                if (MGRoadManager.GetInstance() != null)
                {
                    closestNode = MGRoadManager.GetInstance().GetClosestNode(GameController.getInstance().mainBase.transform.position);
                    if (closestNode != null)
                    {
                        startTransform = closestNode.transform;
                        startedOnRoad = true;
                    }
                    else if (GameController.getInstance().vehiclesList != null)
                    {
                        for (int i = 0; i < GameController.getInstance().vehiclesList.Count; i++)
                        {
                            closestNode = MGRoadManager.GetInstance().GetClosestNode(GameController.getInstance().vehiclesList[i].transform.position);
                            if (closestNode != null)
                            {
                                startTransform = closestNode.transform;
                                startedOnRoad = true;
                                break;
                            }
                        }
                    }
                }
            }
        }

        GameObject prefab = vehicleObject.GetPrefab();
        Vehicle vehScript = null;
        if (prefab != null)
        {
            if (startTransform != null)
            {
                vehicleObj = Instantiate(prefab, startTransform.position, startTransform.rotation) as GameObject;
                vehScript = vehicleObj.GetComponentInChildren<Vehicle>();
                if (vehScript != null)
                {
                    vehScript.MoveToPosition(startTransform);
                    if (startedOnRoad)
                    {
                        vehScript.ResetVehicleToNearestRoadPoint();
                    }
                }
            }
            else
            {
                // When no start point is found, the prefab is created at a fixed world position
                // and then moved to the origin with no rotation.
                vehicleObj = Instantiate(prefab, new Vector3(4357.40F, 57.00F, 2517.5F), Quaternion.identity) as GameObject;
                vehScript = vehicleObj.GetComponentInChildren<Vehicle>();
                if (vehScript != null)
                {
                    vehScript.MoveToPosition(Vector3.zero, Quaternion.identity);
                }
            }
        }

        // vehScript stays null when the prefab or its Vehicle component is missing, and it is
        // passed on as it is.
        GameController.getInstance().AddNewVehicle(vehScript);
        // Raising this event rebuilds every subscribed dealer item, so this entry switches to the
        // owned layout.
        MgEvents<MgEventVoid>.instance["DelaerVehicleBought"].Run();

        MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CAR_PLUS, null, null);
        TutorialManager.GetInstance().TriggerTutorial(TutorialManager.TutorialTrigger.DEALER_BUY_VEHICLE, false, true);
        TutorialManager.GetInstance().TriggerTutorial(TutorialManager.TutorialTrigger.DEALER_BUY_VEHICLE_ACHIEVEMENT, false, false);
        if(vehicleObject == AchievementsManager.GetInstance().staticCrane)
        {
            AchievementsManager.GetInstance().CheckAchievement("buy_crane", 1);
        }
    }

    private void PurchaseFailed()
    {

    }
}
