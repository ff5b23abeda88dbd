/*
 * Splits a stored product between the warehouse and the construction sites that still need it.
 * Build creates a warehouse row holding the amount in sell units. It also creates one row for each
 * building whose required amount is above zero, linked to the warehouse row with that amount as
 * maxValue. ConfirmDelivery charges coins through the payment system. PurchaseSuccessful adds the
 * warehouse share to the profile, sends each site its share, lowers productData.amount and
 * refreshes the store.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDeliveryPlace : MonoBehaviour
{
    [Header("Data")]
    public ProductData productData;
    public RectTransform deliveryPlaceItem;
    public RectTransform deliveryPlaceWarehouse;

    [Header("Fields")]
    public Text productName;
    public Image productIcon;
    public RectTransform deliveryPlacesList;
    public Text totalAmount;
    public Button confirmButton;
    public UIDeliveryPlaceTooltip deliveryTooltip;
    UIDeliveryPlaceWarehouse uiDeliveryPlaceWarehouse;
    private List<OnMapArea> plots;

    [HideInInspector]
    public UIStore uiStore;

    void OnEnable()
    {
        confirmButton.onClick.RemoveAllListeners();
        confirmButton.onClick.AddListener(() => { this.ConfirmDelivery(); });
    }

    public void Build()
    {
        productName.text = productData.product.productName;
        productIcon.sprite = SpritesAtlas.GetInstance().GetSprite(productData.product.iconAtlasName, productData.product.iconName);
        totalAmount.text = productData.amount.ToString();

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

        uiDeliveryPlaceWarehouse = warehouseInstance.GetComponent<UIDeliveryPlaceWarehouse>();
        // Both counts start at amount divided by storeSellUnit; for example, an amount of 12 with
        // a sell unit of 4 gives 3.
        uiDeliveryPlaceWarehouse.productAmount = uiDeliveryPlaceWarehouse.availableAmount = (productData.amount / productData.product.storeSellUnit);

        uiDeliveryPlaceWarehouse.deliveryPlaceMap.mapTooltip = deliveryTooltip;
        uiDeliveryPlaceWarehouse.Build();

        

        foreach (var plot in plots)
        {
            if (plot.building != null)
            {
                var requiredAmount = plot.building.GetProductRequiredAmount(productData.product);

                if (requiredAmount > 0)
                {
                    var newDeliveryPlaceItem = Instantiate(deliveryPlaceItem);                    
                    newDeliveryPlaceItem.SetParent(deliveryPlacesList);                    
                    newDeliveryPlaceItem.GetComponent<RectTransform>().localScale = Vector3.one;
                    newDeliveryPlaceItem.GetComponent<RectTransform>().localPosition = Vector3.one;
                    var newDeliveryPlaceItemScript = newDeliveryPlaceItem.GetComponent<UIDeliveryPlaceItem>();
                    newDeliveryPlaceItemScript.plot = plot;
                    newDeliveryPlaceItemScript.deliveryPlaceWarehouse = uiDeliveryPlaceWarehouse;
                    newDeliveryPlaceItemScript.maxValue = requiredAmount;
                    newDeliveryPlaceItemScript.deliveryPlaceMap.mapTooltip = deliveryTooltip;
                    newDeliveryPlaceItemScript.Build();
                    // The warehouse row keeps the list of site rows, which PurchaseSuccessful
                    // later reads for each site's amount.
                    uiDeliveryPlaceWarehouse.deliveryPlaces.Add(newDeliveryPlaceItemScript);
                }
            }
        }

        confirmButton.GetComponent<UIBuyButton>().Build();
    }

    private void ConfirmDelivery()
    {
        
        Inapp newInapp = new Inapp();
        newInapp.inappType = Inapp.Type.PRODUCT;
        // The price is the product's per-unit delivery price times the number of sell units, plus
        // this entry's own deliveryPrice. With 5 per unit, an amount of 12, a sell unit of 4 and
        // an entry price of 10, that is 5 × 3 + 10 = 25 coins.
        newInapp.coinPrice = (productData.product.deliveryPrice * (int)(productData.amount / productData.product.storeSellUnit)) + productData.deliveryPrice;
        MGPaymentSystem.GetInstance().BuyItem(newInapp, 1, gameObject, ref GameController.getInstance().currentProfile.profileData.coins);
    }

    private void PurchaseSuccessful()
    {
        ProductData soldProduct = null;
        bool allDeliveriesConfirmed = true;

        // Finds the profile's warehouse entry for this product; the first match is used.
        foreach(var product in GameController.getInstance().currentProfile.products)
        {
            if (product.product == productData.product && product.location == ProductData.ProductLocation.WAREHOUSE)
            {
                soldProduct = product;
                break;
            }
        }

        //Product not created yet - we need to add him to the profile
        if (soldProduct == null)
        {
            soldProduct = new ProductData();
            soldProduct.location = ProductData.ProductLocation.WAREHOUSE;
            soldProduct.product = productData.product;
            GameController.getInstance().currentProfile.products.Add(soldProduct);
        }

        DragableProduct productToMove = null;

        // For a product lying on the map inside the store, the matching physical product nearest
        // to productData.position is picked as the object to move.
        if (productData.inStore && productData.location == ProductData.ProductLocation.ON_MAP)
        {
            float distance = float.MaxValue;
            float currDistance = 0.0F;
            for (int i = 0; i < GameController.getInstance().productsList.Count; i++)
            {
                if (GameController.getInstance().productsList[i].isInStoreBorders
                    && productData.product == GameController.getInstance().productsList[i].product)
                {
                    currDistance = Vector3.Distance(productData.position, GameController.getInstance().productsList[i].transform.position);
                    if (currDistance < distance)
                    {
                        productToMove = GameController.getInstance().productsList[i];
                        distance = currDistance;
                    }
                }
            }
        }

        // When availableAmount equals productData.amount, the physical product is lifted, removed
        // from productsList and destroyed after 0.2 seconds. If none was found, the method returns
        // here, before any amount is added or subtracted.
        if (productData.inStore && productData.location == ProductData.ProductLocation.ON_MAP && uiDeliveryPlaceWarehouse.availableAmount == productData.amount)
        {
            if (productToMove != null)
            {
                productToMove._rigidbody.MovePosition(productToMove._rigidbody.position + Vector3.up * 5.0F);
                if (GameController.getInstance() != null)
                    GameController.getInstance().productsList.Remove(productToMove);

                Destroy(productToMove.gameObject, 0.2F);
            } else
            {
                return;
            }
        }

        // The warehouse share is added to the profile entry before the site rows are processed, so
        // it is kept even if every delivery fails.
        soldProduct.amount += uiDeliveryPlaceWarehouse.availableAmount;

        int realDeliveryCount = 0;

        foreach (var deliveryPlace in uiDeliveryPlaceWarehouse.deliveryPlaces)
        {
            // Rows with amount 0 are skipped. An on-map product is handed to each site through
            // DeliverToConstr; if there is no object or the site refuses, a notification is sent
            // and the row adds nothing to stats or realDeliveryCount. Other products are spawned
            // at the building directly.
            if (deliveryPlace.amount > 0)
            {
                if (productData.inStore && productData.location == ProductData.ProductLocation.ON_MAP)
                {
                    if (productToMove != null)
                    {
                        if (productToMove.DeliverToConstr(deliveryPlace.plot.building))
                        {
                        } else
                        {
                            allDeliveriesConfirmed = false;
                            MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CANT_DELIVER_PRODUCT_TO_CONSTR_SITE, null, null);
                            continue;
                        }
                    } else
                    {
                        allDeliveriesConfirmed = false;
                        MGNotifications2.GetInstance().SendNotification(MGNotifications2.NotificationTypes.CANT_DELIVER_PRODUCT_TO_CONSTR_SITE, null, null);
                        continue;
                    }

                } else
                {
                    deliveryPlace.plot.building.SpawnProducts(productData.product, deliveryPlace.amount);
                }

                // Spent-money stats use the per-unit delivery price times the row amount; for
                // example, 5 × 2 = 10 for two units.
                deliveryPlace.plot.building.AddMoneySpentToStats(productData.product.productName, productData.product.deliveryPrice * deliveryPlace.amount);

                realDeliveryCount += deliveryPlace.amount;
            }
        }

        // 0 is also possible
        productData.amount -= realDeliveryCount;
        // Example: an amount of 12, site rows delivering 2 and 1, and an availableAmount of 0
        // leave 12 − 3 − 0 = 9.
        productData.amount -= uiDeliveryPlaceWarehouse.availableAmount;
        // The "StoreAmountChanged" event is raised with false. Then the panel closes and the store
        // refreshes its last screen and its deliveries list, so uiStore must be set by this point.
        MgEvents<MgEventBool>.instance["StoreAmountChanged"].Run(false);
        gameObject.SetActive(false);
        uiStore.RefreshLastScreen();
        uiStore.RefreshYourDeliveries();
    }

    private void PurchaseFailed()
    {

    }
}
