/*
 * Lists where a static crane can be delivered: a warehouse entry, plus one entry for each map area
 * that has both a building and a static vehicle position. All entries share one ToggleGroup.
 * Toggled keeps currentActive in step with the selection and shows its price in deliveryCost.
 * Confirming passes currentActive's plot to spawnVehButton.SpawnVehicle and closes the panel, so
 * spawnVehButton must be set before then.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDeliveryCrane : MonoBehaviour
{
    [Header("Data")]
    public VehicleObject vehicleObject;
    public RectTransform deliveryPlaceItem;
    public RectTransform deliveryPlaceWarehouse;

    [Header("Fields")]
    public Text vehicleName;
    public RectTransform deliveryPlacesList;
    public Button confirmButton;
    public UIDeliveryPlaceTooltip deliveryTooltip;
    UIDeliveryCraneItem uiDeliveryCraneBase;
    private List<OnMapArea> plots;

    [HideInInspector]
    public ToggleGroup toggleGroup;

    public UIDeliveryCraneItem currentActive;

    public ScrollRect scrollRect;
    public Text deliveryCost;

    public SpawnStaticVehicle spawnVehButton;

    void OnEnable()
    {
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(() => { this.ConfirmDelivery(); });
    }

    /// <summary>
    /// This runs on every value change, both on and off. An entry switching off while no other entry
    /// is on hands the selection back to the warehouse entry.
    /// </summary>
    public void Toggled(UIDeliveryCraneItem item)
    {
        if (!item.toggleButton.isOn && !toggleGroup.AnyTogglesOn())
        {
            // Example: switching off the selected area entry leaves no toggle on. NotifyToggleOn
            // turns the warehouse entry on in the group, and deliveryCost then shows the warehouse
            // price of 0.
            toggleGroup.NotifyToggleOn(uiDeliveryCraneBase.toggleButton);
            currentActive = uiDeliveryCraneBase;
        } else if (item.toggleButton.isOn)
        {
            currentActive = item;
        }

        // When cost button is assigned:
        if (deliveryCost != null)
        {
            if (currentActive != null)
                deliveryCost.text = currentActive.GetPrice().ToString();
            else
                deliveryCost.text = "0";
        }
    }

    public void Build()
    {
        if (scrollRect)
            scrollRect.normalizedPosition = new Vector2(0.0F, 1.0F);

        currentActive = null;

        // The list is rebuilt from scratch on each call. Old entries are destroyed, then the
        // warehouse entry is created first so it heads the list.
        plots = GameController.getInstance().onMapAreaList;

        var childrenCount = deliveryPlacesList.childCount;
        for (int i = childrenCount - 1; i >= 0; i--)
        {
            Destroy(deliveryPlacesList.GetChild(i).gameObject);
        }

        var warehouseInstance = Instantiate(deliveryPlaceWarehouse);
        warehouseInstance.SetParent(deliveryPlacesList);
        warehouseInstance.GetComponent<RectTransform>().localScale = Vector3.one;
        warehouseInstance.GetComponent<RectTransform>().localPosition = Vector3.one;

        uiDeliveryCraneBase = warehouseInstance.GetComponent<UIDeliveryCraneItem>();
        uiDeliveryCraneBase.uiDelCrane = this;
        uiDeliveryCraneBase.Build();
        toggleGroup.RegisterToggle(uiDeliveryCraneBase.toggleButton);

        foreach (var plot in plots)
        {
            // Areas without a building or without a static vehicle position get no entry.
            if (plot.building != null && plot.staticVehiclePosition != null)
            {
                var newDeliveryPlaceItem = Instantiate(deliveryPlaceItem);
                newDeliveryPlaceItem.SetParent(deliveryPlacesList);
                newDeliveryPlaceItem.GetComponent<RectTransform>().localScale = Vector3.one;
                newDeliveryPlaceItem.GetComponent<RectTransform>().localPosition = Vector3.one;
                var newDeliveryPlaceItemScript = newDeliveryPlaceItem.GetComponent<UIDeliveryCraneItem>();
                newDeliveryPlaceItemScript.plot = plot;
                newDeliveryPlaceItemScript.uiDelCrane = this;
                newDeliveryPlaceItemScript.Build();

                toggleGroup.RegisterToggle(newDeliveryPlaceItemScript.toggleButton);
            }
        }

        uiDeliveryCraneBase.toggleButton.isOn = true;
        // Toggle is also called directly because setting isOn to the value it already has raises
        // no change event. currentActive must point at the warehouse entry either way.
        uiDeliveryCraneBase.Toggle(true);
        currentActive = uiDeliveryCraneBase;
        confirmButton.GetComponent<UIBuyButton>().Build();
    }

    private void ConfirmDelivery()
    {
        // For the warehouse entry plot is null, so SpawnVehicle takes its despawn path.
        spawnVehButton.SpawnVehicle(currentActive.plot);
        gameObject.SetActive(false);
    }

    private void PurchaseSuccessful()
    {
        spawnVehButton.SpawnVehicle(currentActive.plot);
    }

    private void PurchaseFailed()
    {

    }
}
