/*
 * Lists the stores from storesList as toggles and fills a second list with the selected store's
 * items. OnEnable rebuilds the panel and subscribes DisplayStoreData to the "StoreSelectItem"
 * event, so choosing a store rebuilds the product list, and OnDisable unsubscribes. A store
 * flagged userProducts lists the current profile's own products, and any other store lists its
 * catalogue products. Each row gets a reference to this panel, and public methods open the
 * delivery panel or rebuild the last list.
 */
using UnityEngine;
using UnityEngine.UI;
using HedgehogTeam.EasyTouch;
using I2.Loc;
using Facebook.Unity;

public class UIStore : UIPanel {

    [Header ("Data")]
    public StoresList storesList;
    public RectTransform storeItem;
    public RectTransform productItem;
    public RectTransform userProductItem;

    [Header ("Fields")]
    public RectTransform storesListContainer;
    public RectTransform productsViewPort;
    public RectTransform productsListContainer;
    public UIDeliveryPlace deliveryPlace;

    /// <summary>
    /// Position in storesList.allStores of the store that BuildPanel turns on and displays.
    /// </summary>
    int selectedStoreIndex;
    /// <summary>
    /// Store last passed to DisplayStoreData, which both refresh methods rebuild from.
    /// </summary>
    ProductsStore lastSelectedStore;

    MgEventStoreObject storeSelectItemInstance;

    void OnEnable () {
        BuildPanel ();
        // BuildPanel runs before the subscription, so the first display comes from its direct call
        // rather than from the event.
        storeSelectItemInstance = MgEvents<MgEventStoreObject>.instance["StoreSelectItem"];
        storeSelectItemInstance += DisplayStoreData;
    }

    void OnDisable () {
        // Skips the unsubscribe when no event object was stored.
        if (storeSelectItemInstance) {
            storeSelectItemInstance -= DisplayStoreData;
        }
    }

    void Start () {

    }

    public void DisplayStoreData (ProductsStore selectedStoreObject) {
        // Takes the child count once and destroys from the last child to the first. Destroy only
        // takes effect at the end of the frame.
        int count = productsListContainer.childCount;
        for (int i = count - 1; i >= 0; i--) {
            Destroy (productsListContainer.GetChild (i).gameObject);
        }

        // The profile path needs a store flagged userProducts and a loaded profile product list.
        // Otherwise a non-null store shows its catalogue, and a null store only clears the list.
        if(selectedStoreObject != null && selectedStoreObject.userProducts && GameController.getInstance().currentProfile != null && GameController.getInstance().currentProfile.products != null){

            // Refreshes the profile's product data before it is read for the rows.
            GameController.getInstance().UpdateProfilesProductData();

            foreach (ProductData productData in GameController.getInstance().currentProfile.products) {
                if(productData == null){
                    continue;
                }
                // A profile product gets a row when it has stock in the shop or the warehouse, or
                // when it is on the map and flagged inStore.
                if((productData.location == ProductData.ProductLocation.SHOP && productData.amount > 0) || (productData.location == ProductData.ProductLocation.WAREHOUSE && productData.amount >0) || (productData.location == ProductData.ProductLocation.ON_MAP && productData.inStore== true)){
                    RectTransform newProductItem = Instantiate (userProductItem) as RectTransform;
                    newProductItem.SetParent (productsListContainer);
                    newProductItem.GetComponent<RectTransform>().localScale = Vector3.one;
                    newProductItem.GetComponent<RectTransform>().localPosition = Vector3.one;
                    

                    UIUserProductItem uiUserProduct = newProductItem.GetComponent<UIUserProductItem> ();
                    // Each row is given the product, the store and this panel before its Build
                    // call.
                    uiUserProduct.productData = productData;
                    uiUserProduct.store = selectedStoreObject;
                    uiUserProduct.uiStore = this;
                    uiUserProduct.Build ();
                }
            }
        }else if(selectedStoreObject != null){
            foreach (Product product in selectedStoreObject.products) {
                if (product == null) {
                    continue;
                }

                RectTransform newProductItem = Instantiate (productItem) as RectTransform;
                newProductItem.SetParent (productsListContainer);
                
                newProductItem.GetComponent<RectTransform>().localScale = Vector3.one;
                newProductItem.GetComponent<RectTransform>().localPosition = Vector3.zero;

                UIProductItem uiProduct = newProductItem.GetComponent<UIProductItem> ();
                uiProduct.product = product;
                uiProduct.store = selectedStoreObject;
                uiProduct.uiStore = this;
                uiProduct.Build ();
            }
        }
        // Stored even when null.
        lastSelectedStore = selectedStoreObject;
    }

    public void BuildPanel () {

        var count = storesListContainer.childCount;
        for (var i = count - 1; i >= 0; i--) {
            Destroy (storesListContainer.GetChild (i).gameObject);
        }
        int storeCounter = 0;
        foreach (ProductsStore store in storesList.allStores) {
            RectTransform newStoreItem = Instantiate (storeItem) as RectTransform;
            newStoreItem.SetParent (storesListContainer);
            newStoreItem.GetComponent<RectTransform>().localScale = Vector3.one;
            newStoreItem.GetComponent<RectTransform>().localPosition = Vector3.zero;

            // Joins the container's ToggleGroup, so at most one store toggle is on at a time.
            newStoreItem.GetComponent<Toggle>().group = storesListContainer.GetComponent<ToggleGroup>();

            UIStoreLeftItem uiStore = newStoreItem.GetComponent<UIStoreLeftItem> ();
            uiStore.storeObject = store;

            // Only the toggle at selectedStoreIndex is switched on, and its products are displayed
            // straight away.
            if (selectedStoreIndex == storeCounter) {
                uiStore.SetStatus (true);
                DisplayStoreData (uiStore.storeObject);
            } else {
                uiStore.SetStatus (false);
            }
            uiStore.Build ();
            storeCounter++;
        }
        // A rebuild always hides the delivery panel.
        deliveryPlace.gameObject.SetActive(false);
    }

    public void ShowDeliverPanel(ProductData pd){
        // The delivery panel gets the product and this panel, then is built before it is shown.
        deliveryPlace.productData = pd;
        deliveryPlace.uiStore = this;
        deliveryPlace.Build();
        deliveryPlace.gameObject.SetActive(true);
    }

    public void RefreshYourDeliveries(){
        // Rebuilds only when the last store lists the player's own products, whereas
        // RefreshLastScreen rebuilds either kind.
        if(lastSelectedStore.userProducts){
            DisplayStoreData(lastSelectedStore);
        }
    }

    public void RefreshLastScreen(){
        DisplayStoreData(lastSelectedStore);
    }

    public override void Build () {

    }
}
