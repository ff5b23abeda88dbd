/*
 * Map list entry for a store. Build fills the header, description and icon from the icon point's
 * store and hides the amount row. The button closes the map panel, switches to the Store panel and
 * raises a store selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapItemStore : MapItem
{
	public RectTransform storeProductPrefab;

	public RectTransform itemsList;

	public GameObject productsHeader;

	public Button goToStoreButton;

	public GameObject amountContainer;

	public Text productsAmount;

	public ProductsStore store;

	protected override void Awake()
	{
		base.Awake();
		// Any listener already on the button is removed first, so a click runs only OpenStore.
		goToStoreButton.onClick.RemoveAllListeners();
		goToStoreButton.onClick.AddListener(delegate
		{
			OpenStore();
		});
	}

	public override void Build()
	{
		base.Build();
		headerText.text = base.iconPoint.store.productsStore.storeName;
		descriptionText.text = base.iconPoint.store.productsStore.descriptionText;
		icon.sprite = SpritesAtlas.GetInstance().GetSprite(base.iconPoint.store.productsStore.storeIconAtlas, base.iconPoint.store.productsStore.storeIcon);
		amountContainer.SetActive(value: false);
	}

	private void OpenStore()
	{
		base.transform.root.GetComponentInChildren<UIMap>().ClosePanel();
		ScreenManager.GetInstance().CloseAndOpenPanelWithId("Store");
		// The selection event fires only when both the event system and the StoreSelectItem event
		// exist. It passes the store field, not the icon point's store.
		if (MgEventSystem.instance != null && MgEvents<MgEventStoreObject>.instance["StoreSelectItem"] != null)
		{
			MgEvents<MgEventStoreObject>.instance["StoreSelectItem"].Run(store);
		}
	}
}
